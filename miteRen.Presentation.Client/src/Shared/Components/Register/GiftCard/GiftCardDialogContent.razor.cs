/*
 * Looks up a gift card, either by a typed card number or by a chosen legal person, by sending
 * GetGiftCardQuery through MediatR. It maps the match into a GiftCardSaleDto stamped with the
 * current cashier and POS premise, and exposes it through GetComponentData and IsValid. Each
 * lookup first clears the network flag. NoInternetAccessException is shown as a network message,
 * while any other failure, an empty result or an invalid card sets Error. When Sale is false, the
 * amount taken from the card is capped by the caller's PurchaseAmount.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register.GiftCard;

using AutoMapper;
using Core.Application.Client.Features.GiftCard.Queries;
using Infrastructure.Client;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.CodeTableSearch;
using System;
using System.Linq;
using System.Threading.Tasks;

public partial class GiftCardDialogContent : IComponentDataProvider, IComponentDataValidator
{
    [Inject] IPosAppContext PosContext { get; set; }
    [Inject] IPosDialogService DialogService { get; set; }
    [Inject] IRegisterLoginService LoginService { get; set; }
    [Inject] IMapper Mapper { get; set; }
    [Inject] IMediator Mediator { get; set; }
    [Inject] ClientLocalizer Loc { get; set; }

    [Parameter] public string Currency { get; set; } = "€";
    [Parameter] public bool Sale { get; set; } = true;
    /// <summary>
    /// Used only when Sale is false, as the upper bound on the amount drawn from the card.
    /// </summary>
    [Parameter] public decimal PurchaseAmount { get; set; } = 0.0m;

    private bool Error { get; set; } = false;
    private bool NetworkError { get; set; } = false;
    private string NetworkErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Stays null until the search component is bound, which is why the sync call in
    /// OnCardNumberSet is null-conditional.
    /// </summary>
    private SCodeTableSearch<Core.Domain.Client.Entities.LegalPerson, LegalPersonDto> LegalPersonSearch { get; set; } = null;

    private GiftCardSaleDto GiftCard { get; set; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (!Sale)
        {
            // Runs before any card is loaded, so the cap uses the CurrentAmount of the freshly
            // created DTO.
            GiftCard.PurchaseAmount = Math.Min(GiftCard.CurrentAmount, PurchaseAmount);
        }
    }

    private async Task OnCardNumberSet(string cardNumber)
    {
        // These checks sit outside the try block, so a missing cashier or device reaches the
        // caller instead of becoming Error.
        if (LoginService.CurrentCashier == null)
        {
            throw new InvalidOperationException("Current cashier is not set.");
        }

        if (PosContext.CurrentPosDevice == null)
        {
            throw new InvalidOperationException("Current POS device is not set.");
        }

        NetworkError = false;
        // Stored before the query, so the typed number stays on the DTO when the lookup fails or
        // finds nothing.
        GiftCard.Id = cardNumber;

        try
        {
            var query = new GetGiftCardQuery()
            {
                CardNumber = cardNumber
            };

            var result = await Mediator.Send(query);

            if ((result != null))
            {
                if (result.Any())
                {
                    // Replaces the whole DTO with the first match, so the cashier and premise
                    // fields must be stamped again afterwards.
                    GiftCard = Mapper.Map<GiftCardSaleDto>(result.FirstOrDefault());
                    GiftCard.CashierId = LoginService.CurrentCashier.Id;
                    GiftCard.CashierName = LoginService.CurrentCashier.Name;
                    GiftCard.BusinessPremise = PosContext.CurrentPosDevice.BusinessPremiseID;
                    // Keeps the legal person search box in step with the card that was found.
                    LegalPersonSearch?.SetValue(GiftCard.LegalPerson);
                    Error = !GiftCard.IsValid;
                    if (!Sale)
                    {
                        // Reapplied because the mapping replaced the DTO. With a balance of 20 and
                        // a PurchaseAmount of 35 this gives 20, and with a balance of 50 it gives
                        // 35.
                        GiftCard.PurchaseAmount = Math.Min(GiftCard.CurrentAmount, PurchaseAmount);
                    }
                }
                else
                {
                    Error = true;
                }
            }
        }
        catch (NoInternetAccessException ex)
        {
            NetworkError = true;
            NetworkErrorMessage = ex.Message;
        }
        catch (Exception)
        {
            Error = true;
        }
    }

    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(GiftCard);
    }

    public async Task<bool> IsValid()
    {
        // Refreshes the error flag and re-renders through InvokeAsync, because the dialog host may
        // call this outside the renderer's context.
        Error = !GiftCard.IsValid;
        await InvokeAsync(() => StateHasChanged());
        return GiftCard.IsValid;
    }

    public async Task LegalPersonChanged(LegalPersonDto SelectedLegalPerson)
    {
        if (LoginService.CurrentCashier == null)
        {
            throw new InvalidOperationException("Current cashier is not set.");
        }

        NetworkError = false;
        GiftCard.LegalPerson = SelectedLegalPerson;

        try
        {
            var query = new GetGiftCardQuery()
            {
                LegalPerson = SelectedLegalPerson?.Id ?? string.Empty
            };

            var result = await Mediator.Send(query);

            if (result != null)
            {
                // Several matching cards open a selector dialog. If it returns null, the current
                // card and Error are left unchanged.
                if (result.Count() > 1)
                {
                    var selectedGiftCard = await DialogService.GetGiftCardSelectorDialog(result);

                    if (selectedGiftCard != null)
                    {
                        GiftCard = Mapper.Map<GiftCardSaleDto>(selectedGiftCard);
                        GiftCard.CashierId = LoginService.CurrentCashier.Id;
                        GiftCard.CashierName = LoginService.CurrentCashier.Name;
                        GiftCard.BusinessPremise = PosContext.CurrentPosDevice.BusinessPremiseID;
                        Error = !GiftCard.IsValid;
                    }
                }
                else if (result.Count() == 1)
                {
                    GiftCard = Mapper.Map<GiftCardSaleDto>(result.FirstOrDefault());
                    GiftCard.CashierId = LoginService.CurrentCashier.Id;
                    GiftCard.CashierName = LoginService.CurrentCashier.Name;
                    GiftCard.BusinessPremise = PosContext.CurrentPosDevice.BusinessPremiseID;
                    Error = !GiftCard.IsValid;
                }
                else
                {
                    Error = true;
                }

                // Runs after every non-null result, including the empty case, so the cap also
                // applies to the DTO that was already there.
                if (!Sale)
                {
                    GiftCard.PurchaseAmount = Math.Min(GiftCard.CurrentAmount, PurchaseAmount);
                }
            }
        }
        catch (NoInternetAccessException ex)
        {
            NetworkError = true;
            NetworkErrorMessage = ex.Message;
        }
        catch (Exception)
        {
            Error = true;
        }
    }
}
