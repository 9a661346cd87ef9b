/*
 * Runs a register dialog that sells a gift card. It collects up to two payments, sends a sell
 * command through the mediator, books a register entry and prints a receipt. Initialization gives
 * both view models the card's purchase amount and loads payment methods when the parent passed
 * none. Payment events keep the summary rows in step with what was entered. Finishing copies the
 * non-zero payments onto the card and sends it for sale; if the sale fails, those payments are
 * removed again and the dialog goes back to the payment panel.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.GiftCard.Commands;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.Utils;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Register.GiftCard;

using PaymentMethod = miteRen.Common.Enumerations.PaymentMethod;

public partial class GiftCardSaleDialogContent : ComponentBase
{
    
    [Parameter] public GiftCardSaleDto GiftCard { get; set; } = new();
    [Parameter] public PosInputMode InputMode { get; set; }
    [Parameter] public string Currency { get; set; } = "€";
    [Parameter] public List<PaymentMethodDto> PaymentMethods { get; set; } = new();
    [Parameter] public bool EnablePOSTerminal { get; set; }
    [Parameter] public Func<decimal, bool, Task<bool>> CanAcceptCash { get; set; }
    
    private RegisterPaymentMethods RegisterPaymentMethods { get; set; }
    private RegisterInvoiceSummary PaymentSummary { get; set; }
    private PrintContainer PrintContainer { get; set; }
    private bool IsSold { get; set; }

    [Inject]
    private IDialogProxyService PrintDialogService { get; set; }
    [Inject]
    private ISDialogService DialogService { get; set; }
    [Inject]
    private ClientLocalizer Loc { get; set; }
    [Inject]
    private IMapper Mapper { get; set; }
    [Inject] 
    private IMediator Mediator { get; set; }
    
    private PaymentMethod? SelectedPaymentMethod { get; set; } = PaymentMethod.Cash;
    
    private RegisterPaymentMethodsViewModel PaymentMethodsModel { get; set; } = new();
    private RegisterInvoiceSummaryViewModel SummaryViewModel { get; set; } = new();
    
    
    /// <summary>
    /// Caps the number of entered payments that OnPaymentEntered accepts, so a sale can be split
    /// between at most two methods.
    /// </summary>
    private int MaxPaymentMethods { get; set; } = 2;
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Both the payment entry model and the summary model must work against the same total, so
        // each takes the card's purchase amount before the first render.
        PaymentMethodsModel.Price = GiftCard.PurchaseAmount;
        SummaryViewModel.Price = GiftCard.PurchaseAmount;
        
        // Payment methods are queried only when the parent supplied none; a failed or empty
        // response leaves the list empty.
        if (!PaymentMethods.Any()) 
        {
            var query = new GetPaymentMethodQuery();
            var methodsResponse = await Mediator.Send(query);
            if (methodsResponse != null && methodsResponse.Succeeded && methodsResponse.Data != null)
            {
                PaymentMethods = methodsResponse.Data.ToList();
            }
        }
    }
    
    private Task OnPaymentEntered(RegisterInvoicePayment payment)
    {
        // The cap is checked against the rows of the payment entry model, not the summary. Once it
        // holds two rows, a further payment is ignored without re-rendering.
        if (PaymentMethodsModel.Rows.Count >= MaxPaymentMethods)
        {
            return Task.CompletedTask;
        }

        // A payment is added to the summary only when no row already compares equal to it with ==.
        var existingPayment = SummaryViewModel.Rows.Where(f => f == payment).FirstOrDefault();
        
        if(existingPayment != null)
        {
        }
        else
        {
            SummaryViewModel.AddRow(payment);
        }
        
        return InvokeAsync(StateHasChanged);
        
    }
    
    private Task OnPaymentDeleted(string id)
    {
        // Rows are matched by Id here, whereas OnPaymentEntered matches the payment object itself;
        // a missing id just re-renders.
        var existingPayment = SummaryViewModel.Rows.Where(f => f.Id.Equals(id)).FirstOrDefault();
        if(existingPayment != null)
        {
            SummaryViewModel.RemoveRow(existingPayment);
        }
        
        return InvokeAsync(StateHasChanged);
    }

    private Task OnPaymentDeleted(RegisterInvoicePayment payment)
    {
        // Removal is handed to the summary component when it exists; with no component rendered,
        // nothing happens.
        return PaymentSummary?.RemovePayment(payment.Id) ?? Task.CompletedTask;
    }
    
    private async Task OnFinishInvoiceAndPrintClicked(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments)
    {
        Func<Task> onPrintingFailedCallback = () => PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
        Func<Task> onPrintingFinishedCallback = () => Task.CompletedTask;

        // Set before any await so the next render swaps the payment panel for the printing
        // message; it is reset only when the sale fails, not when the booking fails.
        IsSold = true;
        // Snapshot of the payments held before this attempt, so a failed sale can strip out only
        // the ones added below.
        var existingPayments = GiftCard.Payments.ToList();
        // Zero amounts are skipped. For example, {Cash: 20, Card: 0} adds a single 20 payment
        // tagged with the cash method's Id and object.
        foreach (var payment in payments.Where(f => f.Value.Amount != 0.0m))
        {
            GiftCard.Payments.Add(
            new GiftCardPaymentDto()
            {
                Id = GuidHelper.GetUUID(),
                Amount = payment.Value.Amount,
                PaymentMethod = payment.Key.Id,
                PaymentMethodObj = payment.Key
            }
       );
        }

        SellGiftCardCommand command = new SellGiftCardCommand() { GiftCard = GiftCard };

        var response = await Mediator.Send(command);
        // Only a response that succeeded and carries true in Data leads to booking and printing;
        // any other outcome returns the dialog to the payment panel.
        if (response != null && response.Succeeded && response.Data)
        {

                
                var bookQuery = new BookRegisterEntryCommand()
                {
                    GiftCards = new List<GiftCardSaleDto>() { GiftCard }
                };
                var bookRegisterResponse = await Mediator.Send(bookQuery);
                // A failed booking does not stop printing; the receipt is then printed without a
                // register entry number.
                if (bookRegisterResponse != null && bookRegisterResponse.Succeeded)
                {
                    // The register entry number is the third element of the booking result tuple.
                    var registerEntryNumber = bookRegisterResponse.Data.Item3;
                    GiftCard.RegisterEntryNumber = registerEntryNumber;
                }
                
            // Printing errors reach the user through the failure callback's message box. When no
            // print container exists, the step completes without printing.
            await (PrintContainer?.PrintGiftCardRecepit(GiftCard, onPrintingFinishedCallback, onPrintingFailedCallback, false) ?? Task.CompletedTask);
        }
        else
        {
            // Except compares against the snapshot, and ToList is taken first so that removing
            // items does not change the sequence being enumerated.
            foreach (var addedPayment in GiftCard.Payments.Except(existingPayments).ToList())
            {
                GiftCard.Payments.Remove(addedPayment);
            }
            IsSold = false;
            // The re-render brings the payment panel back before the error box is awaited.
            await InvokeAsync(StateHasChanged);
            await PrintDialogService.ShowMessageBox(Loc.GetGiftCardsSaleDialogTitle(), Loc.GetGiftCardsDialogError());
        }
    }

    /// <summary>
    /// Finishing the payments takes the same path as the finish-and-print button.
    /// </summary>
    Task OnPaymentsFinished(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments)
        => OnFinishInvoiceAndPrintClicked(payments);

    private Task OnInitializePosTerminalPayment(decimal value, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentsCancelledCallback)
    {
        return Task.CompletedTask;
    }
}
