/*
 * Renders an invoice summary card from the cascaded RegisterInvoiceViewModel, showing item count,
 * discount percent and amount to pay, plus an optional discount button. OnParametersSet tracks
 * which view model instance has the component's event handlers attached, and moves them when the
 * cascaded instance changes. Dispose removes them. View model events trigger a re-render through
 * InvokeAsync, so the render runs on the component's dispatcher whichever thread raises the event.
 * The discount button opens a dialog, and a confirmed numeric result is written back to the view
 * model before the items are recalculated.
 */
using System;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Shared.Components.Summary;

public class SummaryCard : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::miteRen.Common.UI.Shared.Components.Card.SMultiContentCard>(0);
        __builder.AddComponentParameter(1, "CardClass", "summary-card");
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::miteRen.Common.UI.Shared.Components.Card.SCardSection>(3);
            // The first section always draws its border to separate the counts from the payment
            // total.
            __builder2.AddComponentParameter(4, "SectionBorder", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            __builder2.AddComponentParameter(5, "Class", "summary-card-section");
            __builder2.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(7, "div");
                __builder3.AddAttribute(8, "class", "summary-card-row summary-total-items");
                __builder3.OpenElement(9, "span");
                __builder3.AddAttribute(10, "class", "summary-card-label");
                __builder3.AddContent(11, Loc.GetInvoicesInvoiceTotalItems());
                __builder3.CloseElement();
                __builder3.AddMarkupContent(12, "\r\n            ");
                __builder3.OpenElement(13, "span");
                __builder3.AddAttribute(14, "class", "summary-card-value");
                // The quantity is shown with the configured number of quantity decimals, and the
                // discount and payment values below use their own decimal settings.
                __builder3.AddContent(15, FormatQuantity(ViewModel.Document.TotalItems));
                __builder3.CloseElement();
                __builder3.CloseElement();
                __builder3.AddMarkupContent(16, "\r\n        ");
                __builder3.OpenElement(17, "div");
                __builder3.AddAttribute(18, "class", "summary-card-row  summary-discount");
                __builder3.OpenElement(19, "span");
                __builder3.AddAttribute(20, "class", "summary-card-label");
                __builder3.AddContent(21, Loc.GetLegalPersonsPartnerDiscount());
                __builder3.CloseElement();
                __builder3.AddMarkupContent(22, "\r\n            ");
                __builder3.OpenElement(23, "span");
                __builder3.AddAttribute(24, "class", "summary-card-value");
                __builder3.AddContent(25, FormatPercent(ViewModel.Document.DiscountPercent));
                __builder3.CloseElement();
                __builder3.CloseElement();
            }
            ));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(26, "\r\n    ");
            __builder2.OpenComponent<global::miteRen.Common.UI.Shared.Components.Card.SCardSection>(27);
            // The total section is bordered only when the discount button section is rendered
            // beneath it, so the border never appears as the card's last edge.
            __builder2.AddComponentParameter(28, "SectionBorder", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(AllowDiscountChange));
            __builder2.AddComponentParameter(29, "Class", "summary-card-section summary-card-total-section");
            __builder2.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(31, "div");
                __builder3.AddAttribute(32, "class", "summary-card-row summary-card-total-row summary-for-payment");
                __builder3.OpenElement(33, "span");
                __builder3.AddAttribute(34, "class", "summary-card-label");
                __builder3.AddContent(35, Loc.GetInvoicesInvoiceForPayment());
                __builder3.CloseElement();
                __builder3.AddMarkupContent(36, "\r\n            ");
                __builder3.OpenElement(37, "span");
                __builder3.AddAttribute(38, "class", "summary-card-value");
                __builder3.AddContent(39, FormatAmount(ViewModel.Document.TotalPayment));
                __builder3.CloseElement();
                __builder3.CloseElement();
            }
            ));
            __builder2.CloseComponent();
            // The button section exists only when AllowDiscountChange is true, so without it the
            // discount can be seen but not edited here.
            if (AllowDiscountChange)
            {
                __builder2.OpenComponent<global::miteRen.Common.UI.Shared.Components.Card.SCardSection>(40);
                __builder2.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<global::miteRen.Common.UI.Shared.Components.Card.SCardButton>(42);
                    // Passing this as the receiver makes the card re-render after the handler's
                    // task completes.
                    __builder3.AddComponentParameter(43, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(OnDiscountChangeClicked))));
                    __builder3.AddAttribute(44, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        // The icon path is resolved from the static content of the
                        // miteRen.Common.UI library.
                        __builder4.AddMarkupContent(45, "<img class=\"card-action-icon\" src=\"_content/miteRen.Common.UI/ico/plus.svg\">\r\n                ");
                        __builder4.AddContent(46, Loc.GetInvoicesAddDiscount());
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(47, "\r\n\r\n\r\n");
        // Every selector is keyed to summary-card classes, so these global rules only affect rows
        // rendered by this card.
        __builder.AddMarkupContent(48, "<style>\r\n    .s-card-list .s-card.summary-card .s-card-section.summary-card-section {\r\n        flex-direction: column;\r\n        align-items: stretch;\r\n        gap: 8px;\r\n    }\r\n\r\n    .summary-card-row {\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: space-between;\r\n        gap: 16px;\r\n        width: 100%;\r\n        min-width: 0;\r\n    }\r\n\r\n    .summary-card-label {\r\n        flex: 1 1 auto;\r\n        min-width: 0;\r\n        text-align: left;\r\n    }\r\n\r\n    .summary-card-value {\r\n        flex: 0 0 auto;\r\n        text-align: right;\r\n        white-space: nowrap;\r\n    }\r\n\r\n    .summary-total-items {\r\n        font-size: 16px;\r\n    }\r\n\r\n    .summary-discount {\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .summary-for-payment {\r\n        font-size: 18px;\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }
    /// <summary>
    /// BuildRenderTree reads ViewModel.Document without null checks, so a view model must be
    /// cascaded before rendering. Only Subscribe and Unsubscribe tolerate null.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel ViewModel { get; set; }
    [Inject]
    private FlexibleDialogService FlexibleDialogService { get; set; }
    [Inject]
    private ClientLocalizer Loc { get; set; }
    [Parameter]
    public bool AllowDiscountChange { get; set; }
    /// <summary>
    /// Remembers the instance the handlers were attached to, so they can be detached from that same
    /// instance after the cascaded value has been replaced.
    /// </summary>
    private RegisterInvoiceViewModel SubscribedViewModel { get; set; }
    protected override void OnParametersSet()
    {
        // This is a reference comparison. An unchanged instance makes parameter updates a no-op,
        // so handlers are never attached twice. Detaching from the old instance must happen before
        // the field is overwritten, or those handlers could no longer be removed.
        if (SubscribedViewModel != ViewModel)
        {
            Unsubscribe();
            SubscribedViewModel = ViewModel;
            Subscribe();
        }
    }
    /// <summary>
    /// Opens the discount dialog with the current discount as its initial value, using 0 when none
    /// is set. Then it updates the document discount, the header via UpdateDiscountOnHead, and
    /// every item, in that order, before re-rendering.
    /// </summary>
    private async Task OnDiscountChangeClicked()
    {
        var result = await FlexibleDialogService.Show<DiscountDialogContent>(p =>
        {
            p.Add("Discount", ViewModel.Document.DiscountPercent ?? 0);
        }, opt =>
        {
            opt.Title = Loc.GetDialogsItemDiscountTitle();
            opt.AddConfirmCancelButton();
        });
        // The != true check covers both a null result and an unconfirmed one, and either leaves
        // the document untouched.
        if (result?.HasConfirmed != true)
            return;
        // A null Data gives a null string, which TryParse rejects. Parsing uses the current
        // culture, and any value it rejects is silently ignored.
        if (decimal.TryParse(result.Data?.ToString(), out var discount))
        {
            ViewModel.Document.DiscountPercent = discount;
            await ViewModel.UpdateDiscountOnHead(discount, true);
            ViewModel.RecalculateAllInvoiceItems();
            StateHasChanged();
        }
    }
    /// <summary>
    /// OnNewDocumentInitialized shares the items-changed handler, so starting a new document also
    /// refreshes the totals.
    /// </summary>
    private void Subscribe()
    {
        if (SubscribedViewModel == null)
            return;
        SubscribedViewModel.OnDocumentItemChanged += OnDocumentItemChanged;
        SubscribedViewModel.OnDocumentItemsChanged += OnDocumentItemsChanged;
        SubscribedViewModel.OnNewDocumentInitialized += OnDocumentItemsChanged;
    }
    /// <summary>
    /// Must detach exactly the handlers Subscribe attaches, or the view model keeps calling into
    /// this component.
    /// </summary>
    private void Unsubscribe()
    {
        if (SubscribedViewModel == null)
            return;
        SubscribedViewModel.OnDocumentItemChanged -= OnDocumentItemChanged;
        SubscribedViewModel.OnDocumentItemsChanged -= OnDocumentItemsChanged;
        SubscribedViewModel.OnNewDocumentInitialized -= OnDocumentItemsChanged;
    }
    private void OnDocumentItemChanged(object sender, RegisterBaseViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> model)
    {
        // The returned task is discarded, because the handler only needs to schedule a re-render.
        _ = InvokeAsync(StateHasChanged);
    }
    private void OnDocumentItemsChanged(object sender, EventArgs e)
    {
        _ = InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// A null value counts as 0. The "n" format adds group separators in the current culture, so
    /// with 2 decimals and 1234.5 it yields "1,234.50" followed by a space and ViewModel.Currency.
    /// </summary>
    private string FormatAmount(decimal? value) => value.GetValueOrDefault().ToString($"n{ViewModel.SummaryNumberOfDecimals}") + " " + ViewModel.Currency;
    /// <summary>
    /// The decimals default to 2 when CommonParameters is null, so 12.5 renders as "12.50 %".
    /// </summary>
    private string FormatPercent(decimal? value) => value.GetValueOrDefault().ToString($"n{ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2}") + " %";
    private string FormatQuantity(decimal value) => value.ToString($"n{ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}");
    /// <summary>
    /// Detaching here stops the view model from holding and notifying a component that is gone.
    /// </summary>
    public void Dispose()
    {
        Unsubscribe();
        GC.SuppressFinalize(this);
    }
}
