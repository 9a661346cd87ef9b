/*
 * Renders the portrait register screen for a new invoice and starts its background invoice upkeep.
 * The markup is a header, then a card list with the legal person, description and summary cards.
 * Between them sits a voucher card or an items card, chosen by the register portrait state. Each
 * card callback forwards to the cascaded view model and returns its task. On initialization the
 * document may be reset while a background task refreshes unsynchronized and unfiscalized
 * invoices, resends unfiscalized ones once per view model, and shows a loading state meanwhile.
 * RunRefiskalization and that task share the _refiscalizationFailed flag.
 */
using System;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Description;
using miteRen.Presentation.Client.Shared.Components.Item;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Summary;

namespace miteRen.Presentation.Client.Shared.Components.Register.Invoice;

public class NewPortraitInvoice : ComponentBase
{
    [Inject] private ILogger Logger { get; set; } = null!;
    [CascadingParameter] public RegisterInvoiceViewModel ViewModel { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Set by RunRefiskalization when it catches an exception and read by the background task in
    /// OnInitializedAsync right after that call returns.
    /// </summary>
    private bool _refiscalizationFailed;

    /// <summary>
    /// The integer passed to each builder call is a fixed sequence number that Blazor uses to match
    /// old and new render trees. The two branches use separate ranges, so switching cards replaces
    /// the component instead of reusing it.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    __builder.OpenElement(0, "div");
    __builder.OpenElement(1, "h3");
    __builder.AddContent(2, ViewModel.HeaderViewModel.HeaderText);
    __builder.CloseElement();
    __builder.AddMarkupContent(3, "\r\n    ");
    __builder.OpenComponent<SCardList>(4);
    __builder.AddComponentParameter(5, "Class", "new-invoice-cardlist");
    __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
        __builder2.OpenComponent<LegalPersonCard>(7);
        __builder2.CloseComponent();
        __builder2.AddMarkupContent(8, "\r\n        ");
        __builder2.OpenComponent<DescriptionCard>(9);
        __builder2.CloseComponent();
        // In SellVoucher state the voucher card replaces the items card, so item editing is not
        // offered there, though both cards wire a use-voucher callback.
        if (RegisterStateViewModel.RegisterPortraitState == RegisterPortraitState.SellVoucher)
        {
            __builder2.OpenComponent<VoucherCard>(10);
            // GetDocumentItems is called on every render, so the card always gets the current item
            // list of the document.
            __builder2.AddComponentParameter(11, "Items", ViewModel.GetDocumentItems());
            __builder2.AddComponentParameter(12, "Currency", ViewModel.Currency);
            __builder2.AddComponentParameter(13, "Collapsible", false);
            __builder2.AddComponentParameter(14, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
            __builder2.AddComponentParameter(15, "OnSellVoucherClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnSellVoucherClicked));
            __builder2.AddComponentParameter(16, "OnUseVoucherClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnUseVoucherClicked));
            __builder2.CloseComponent();
        }
        else
        {
            __builder2.OpenComponent<ItemsCard>(17);
            __builder2.AddComponentParameter(18, "Items", ViewModel.GetDocumentItems());
            __builder2.AddComponentParameter(19, "Currency", ViewModel.Currency);
            __builder2.AddComponentParameter(20, "Collapsible", false);
            __builder2.AddComponentParameter(21, "EmphasizeItemsButton", true);
            __builder2.AddComponentParameter(22, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
            // The fallback of 2 decimals applies while CommonParameters is still null, for example
            // before the parameters are loaded.
            __builder2.AddComponentParameter(23, "QuantityNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
            __builder2.AddComponentParameter(24, "DiscountNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            __builder2.AddComponentParameter(25, "OnAddItemClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnAddItemClicked));
            __builder2.AddComponentParameter(26, "OnEditItemClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<InvoiceItemDto>(this, OnEditItemClicked));
            __builder2.AddComponentParameter(27, "OnRemoveItemClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<InvoiceItemDto>(this, OnRemoveItemClicked));
            __builder2.AddComponentParameter(28, "OnCopyItemsClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnCopyItemsClicked));
            __builder2.AddComponentParameter(29, "OnReturnItemsClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnReturnItemsClicked));
            __builder2.AddComponentParameter(30, "CopyItemsVisible", ViewModel.HeaderViewModel.IsMenuItemCopyItemsVisible);
            __builder2.AddComponentParameter(31, "OnUseVoucherClicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnUseVoucherClicked));
            __builder2.CloseComponent();
        }
        __builder2.OpenComponent<SummaryCard>(32);
        __builder2.CloseComponent();
    }
    ));
    __builder.CloseComponent();
    __builder.CloseElement();
    __builder.AddMarkupContent(33, "\r\n\r\n\r\n");
    // This is rendered as a plain style element, so its rules apply to any matching element on the
    // page while the component is shown, not only inside it.
    __builder.AddMarkupContent(34, "<style>\r\n    .new-invoice-cardlist {\r\n        padding-top: 16px;\r\n    }\r\n\r\n    .scard-icon {\r\n        flex: 0 1 !important;\r\n    }\r\n\r\n    .card-action-icon {\r\n        margin-right: 10px;\r\n    }\r\n</style>");
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        Task resetTask = Task.CompletedTask;
        // Resets only when this is not a technical correction and the document already holds
        // content. Otherwise resetTask stays completed and the await below returns at once.
        if (!RegisterStateViewModel.IsTechnicalCorrection && !ViewModel.Document.IsEmpty)
        {
            resetTask = ViewModel.InitializeNewDocument();
        }

        // This task is not awaited, so initialization and the first render go on without waiting
        // for the invoice refresh. It runs off the renderer's context, which is why it re-renders
        // through InvokeAsync.
        Task.Run(async () =>
        {
            RegisterPortraitNavigationContainer? portraitNavigation = ViewModel.RegisterPortraitNavigationContainer;
            if (portraitNavigation is not null)
            {
                await portraitNavigation.SetInvoiceStatusLoading(true);
            }

            try
            {
                // Started before the unfiscalized refresh is awaited, so both refreshes run at the
                // same time. It is awaited at the end so the finally block runs only after both
                // have finished.
                Task refreshUnsyncTask = ViewModel.RefreshUnsynchronizedInvoicesAsync();
                await ViewModel.RefreshUnfiscalizedInvoicesAsync();

                // IsInitialized lives on the view model, so the resend runs once per view model
                // rather than each time this component is created.
                if (!ViewModel.IsInitialized)
                {
                    await RunRefiskalization();
                    // The flag is set only when the resend succeeds. If the unregistered refresh
                    // throws first, the resend is tried again on the next opening.
                    if (!_refiscalizationFailed)
                    {
                        ViewModel.IsInitialized = true;
                    }
                }

                await refreshUnsyncTask;
            }
            finally
            {
                // Clearing the loading state in finally keeps the indicator from staying on when
                // either refresh throws.
                if (portraitNavigation is not null)
                {
                    await portraitNavigation.SetInvoiceStatusLoading(false);
                }

                await InvokeAsync(StateHasChanged);
            }
        });

        // The reset is awaited only after the background task is launched, so the reset and the
        // refresh overlap. The document number is refreshed afterwards so it reflects the reset
        // document.
        await resetTask;
        await ViewModel.HeaderViewModel.RefreshDocumentNumber();
    }

    private async Task OnAddItemClicked()
    {
        await ViewModel.GoToState(RegisterPortraitState.ItemSearch);
    }

    private Task OnSellVoucherClicked()
    {
        return ViewModel.AddSelectedVoucherRequest(null);
    }

    private Task OnUseVoucherClicked()
    {
        return ViewModel.UseVoucherRequest(null);
    }

    private Task OnCopyItemsClicked()
    {
        return ViewModel.CopyItemsRequest();
    }

    private Task OnReturnItemsClicked()
    {
        return ViewModel.ReturnItemsRequest();
    }

    private Task OnRemoveItemClicked(InvoiceItemDto item)
    {
        // The cast assumes every item the card raises is a RegisterInvoiceItem. Any other
        // InvoiceItemDto subtype would throw InvalidCastException.
        return ViewModel.RemoveItem((RegisterInvoiceItem)item);
    }

    private Task OnEditItemClicked(InvoiceItemDto item)
    {
        return ViewModel.ShowItemEditDialog((RegisterInvoiceItem)item);
    }

    /// <summary>
    /// Resends unregistered invoices, then syncs when at least one succeeded. All exceptions are
    /// logged and swallowed, so a failure here never stops the opening flow or the background refresh.
    /// </summary>
    public async Task RunRefiskalization()
    {
        // Cleared first so a failure from an earlier run does not block marking the view model
        // initialized.
        _refiscalizationFailed = false;
        try
        {
            int countInvoices = await ViewModel.GetUnfiscalizedInvoiceCount();

            if (countInvoices > 0)
            {
                Logger.AddToLog("Refiscalization", $"Found unfiscalized invoices: {countInvoices}", Common.Enumerations.LogType.Info);

                RefiscalizationResult? refiscalizationSummary = await ViewModel.RefiscalizeInvoices();
                // A null summary is handled like zero successes, so no sync is started.
                if (refiscalizationSummary is not null && refiscalizationSummary.SuccessfullCount > 0)
                {
                    ViewModel.SyncInvoices();
                }

                // Null-conditional assignment: the flag is set only when both the container and
                // its ready-to-edit state exist.
                ViewModel.RegisterNavigationContainer
                    ?.RegisterNavigationReadyToEditState
                    ?.ShouldRerender = true;

                // Discarded rather than awaited, so the method returns without waiting for the
                // render.
                _ = InvokeAsync(StateHasChanged);
            }
        }
        catch (Exception ex)
        {
            // With this flag set, the background task leaves IsInitialized false.
            _refiscalizationFailed = true;
            Logger.AddToLog("Refiscalization", ex.ToString(), Common.Enumerations.LogType.Error);
        }
    }
}
