/*
 * Renders the register's payment screen as a resizable two-pane layout. The left pane holds the
 * back button, titles, busy indicator, cashier name and the payment-methods panel; the right pane
 * shows the invoice header, a read-only legal person, the items, the payment summary, the printer
 * choice and an optional finish button. Everything works on the cascaded InvoiceModel. Payments
 * flow between the methods panel and the summary through callbacks handled here. Finishing goes
 * either to the model's regular finish-and-print or, for a technical correction, to an inline flow
 * that corrects, fiscalizes, prints, syncs and resets the register, using SyncRunning as the
 * shared busy flag.
 */
using System.Linq.Expressions;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Device.Common.Model;
using Microsoft.AspNetCore.Components.Web;
using G = GeneratedLocalization.miteRen.Common.Localization;
using CommonLocalizer = GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer;
using miteRen.Common.Utils;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Extensions;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using Telerik.Blazor.Components;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components;
using miteRen.Presentation.Client.Services;
using miteRen.Common.UI.Services;
using Telerik.Blazor;
using MediatR;
using miteRen.Core.Application.Client.Features.LoyalityCards.Queries;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Built in code rather than markup. Within each render method the sequence numbers are fixed
/// constants, so Blazor's diff can match frames between renders, and each RenderFragment has its
/// own numbering starting at 0.
/// </summary>
public class RegisterNavigationPaymentOptionsState : ComponentBase
{
    /// <summary>
    /// Injected services are filled in by the framework before initialization, which is why they
    /// are declared non-null with null!.
    /// </summary>
    [Inject] private IBluetoothPermissionsService BluetoothPermissionsService { get; set; } = null!;
    [Inject] private ILogger Logger { get; set; } = null!;
    [Inject] private ICommonParametersLoader ParameterLoader { get; set; } = null!;
    [Inject] private IFileManagerService FileManagerService { get; set; } = null!;
    [Inject] private miteRen.Core.Application.Client.Services.Email.IEmailService EmailService { get; set; } = null!;
    [Inject] private IPosPrintService PrintService { get; set; } = null!;
    [Inject] private miteRen.Presentation.Client.Services.Dialog.IPosDialogService PosDialogService { get; set; } = null!;
    /// <summary>
    /// A separate dialog service is used for print and terminal errors and the portrait download
    /// prompt; DialogService handles the plain message boxes and the landscape PDF dialog.
    /// </summary>
    [Inject] private miteRen.Presentation.Client.Services.Dialog.IDialogProxyService PrintDialogService { get; set; } = null!;
    [Inject] private miteRen.Common.UI.Services.Dialog.ISDialogService DialogService { get; set; } = null!;
    /// <summary>
    /// Holds the persisted left-pane width of this screen; the splitter reads it on every render
    /// and the two splitter handlers write it.
    /// </summary>
    [Inject] private RegisterLayoutService layoutService { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Read from the model on each access, so it follows whatever PrintContainer the model holds at
    /// that moment and may be null.
    /// </summary>
    PrintContainer PrintCont => InvoiceModel.PrintContainer;
    /// <summary>
    /// Captured by reference when the summary renders, so it is null until that first render;
    /// callers use ?. for that reason.
    /// </summary>
    RegisterInvoiceSummary? RegisterInvoiceSummary { get; set; }
    RegisterPaymentMethods? RegisterPaymentMethods { get; set; }
    [CascadingParameter]
    public miteRen.Presentation.Client.Model.Register.RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;
    public miteRen.Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout? LayoutRef { get; set; }
    public RegisterInvoiceHeader RegisterInvoiceHeaderRef { get; set; } = null!;
    public TerminalPaymentContainer TerminalContainer { get; set; } = null!;
    public miteRen.Presentation.Client.Shared.Components.LegalPerson.LegalPersonSearch LegalPersonSearch { get; set; } = null!;
    [Parameter] public EventCallback OnBackClicked { get; set; }
    [Parameter] public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Set while a terminal payment is in progress so a second request made before the first
    /// completes is ignored.
    /// </summary>
    private bool BlockTerminalInput { get; set; }
    /// <summary>
    /// Starts empty and is filled once during initialization; the printer dropdown appears only
    /// when it holds two or more entries.
    /// </summary>
    private List<PosHardwareDto> Printers { get; set; } = new List<PosHardwareDto>();
    /// <summary>
    /// Holds a printer Id, the dropdown's value field. It is seeded from the print service's
    /// default settings and passed to every print and PDF call.
    /// </summary>
    private string SelectedPrinter { get; set; } = string.Empty;
    /// <summary>
    /// Drives the back button's Enabled state in the navigation row.
    /// </summary>
    private bool PaymentsFinished { get; set; } = false;
    public bool Debug => false;

    /// <summary>
    /// Emitted as raw markup after the layout on every render, so these rules are scoped only by
    /// their class names.
    /// </summary>
    private const string ComponentStyle = """
        <style>
            .navigationTitle.redTitle {
                color: red;
            }

            .btn-back {
                height: 34px;
                width: 34px;
                background: #FCFCFC 0% 0% no-repeat padding-box;
            }

            .btn-back .k-button-icon {
                font-size: 25px;
                top: -3px;
            }

            .payment-finish-container {
                padding-left: 20px;
                display: inline-block;
            }

            .printing-label {
                margin-left: 8px;
                font-weight: 600;
                vertical-align: middle;
            }

            .btn-invoice-finish {
                margin-top: 40px;
                width: 100%;
                height: 45px;
                font-size: 18px !important;
            }

            .cb-printinvoice-finish {
                margin-top: 40px;
                width: 80%;
                height: 45px;
                font-size: 18px !important;
            }

            .PrinterSelector {
                width: 80%;
            }

            .cashier-left {
                text-align: left;
                font: normal normal 500 20px/27px Open Sans;
                letter-spacing: 0px;
                color: #818181;
                opacity: 1;
                margin-left: 50px;
            }

            .mobile .cashier-left {
                margin-left: 55px;
            }

            .register-row {
                margin-bottom: 0 !important;
            }

            .PaymentOptionsRow4 {
                max-height: unset;
                min-height: unset;
                height: 48%;
            }

            .PaymentOptionsRow5 {
                height: auto;
                padding-bottom: 20px;
            }

            .PaymentsBackground {
                background-color: #F5F5F5 !important;
            }
        </style>
        """;

    /// <summary>
    /// Three root frames: the splitter layout whose panes come from the two content fragments, a
    /// TerminalPaymentContainer outside the layout captured into TerminalContainer, and the style
    /// block.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<miteRen.Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayoutSplitter>(0);
        // Resize-end saves the width persistently, while LeftWidthChanged only updates it in
        // memory; see the two handlers below.
        builder.AddComponentParameter(1, "OnResize", EventCallback.Factory.Create<LeftRightSplitterResizeEventArgs>(this, OnLayoutSplitterResized));
        // Falls back to a two-thirds left pane when the layout service is missing or has no stored
        // width.
        builder.AddComponentParameter(2, "LeftWidth", layoutService?.SelectingPaymentOptionsLeftSideWidth ?? "66%");
        builder.AddComponentParameter(3, "LeftWidthChanged", EventCallback.Factory.Create<string>(this, OnLeftWidthChanged));
        // The splitter can be dragged only when the model allows view editing.
        builder.AddComponentParameter(4, "Locked", !InvoiceModel.AllowViewEditing);
        builder.AddAttribute(5, "LeftContent", (RenderFragment)RenderLeftContent);
        builder.AddAttribute(6, "RightContent", (RenderFragment)RenderRightContent);
        builder.CloseComponent();

        builder.OpenComponent<TerminalPaymentContainer>(7);
        builder.AddComponentReferenceCapture(8, value => TerminalContainer = (TerminalPaymentContainer)value);
        builder.CloseComponent();

        builder.AddMarkupContent(9, ComponentStyle);
    }

    /// <summary>
    /// The left layout is given the full zoom-adjusted viewport height; its first row is an empty
    /// fragment, so only rows 2 and 3 show content.
    /// </summary>
    private void RenderLeftContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterLayoutLeft>(0);
        builder.AddComponentParameter(1, "LayoutHeight", "calc(100vh / var(--zoom))");
        builder.AddComponentParameter(2, "OverrideClass", "PaymentsBackground");
        builder.AddAttribute(3, "Row1", (RenderFragment)(_ => { }));
        builder.AddAttribute(4, "Row2", (RenderFragment)RenderNavigationRow);
        builder.AddAttribute(5, "Row3", (RenderFragment)RenderPaymentMethodsRow);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds two paragraphs: the back button with the title and any status, then the current
    /// cashier's name.
    /// </summary>
    private void RenderNavigationRow(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "register-row");

        builder.OpenComponent<TelerikButton>(2);
        builder.AddComponentParameter(3, "Class", "btn-back");
        builder.AddComponentParameter(4, "Icon", (object)"oi oi-arrow-left");
        builder.AddComponentParameter(5, "FillMode", "flat");
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackButtonClicked));
        // Once a finish attempt has started, the back button is disabled so the user cannot leave
        // mid-finish.
        builder.AddComponentParameter(7, "Enabled", !PaymentsFinished);
        builder.CloseComponent();

        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "navigationTitle");
        builder.AddContent(10, Title);
        builder.CloseElement();

        // Technical correction takes precedence: when both flags are set, only the correction
        // title appears. Both branches use distinct sequence numbers so the diff never confuses
        // one span with the other.
        if (RegisterStateViewModel.IsTechnicalCorrection)
        {
            builder.OpenElement(11, "span");
            builder.AddAttribute(12, "class", "navigationTitle redTitle");
            builder.AddContent(13, Loc.GetAdminPanelServiceModuleActionsTechnicalCorrectionTitle());
            builder.CloseElement();
        }
        else if (ParameterLoader?.IsViewEditMode ?? false)
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "navigationTitle redTitle");
            builder.AddContent(16, Loc.GetAdminPanelServiceModuleActionsViewEditModeTitle());
            builder.CloseElement();
        }

        // The spinner shows for the whole sync or finish; the printing label is added inside it
        // only when the model also reports printing.
        if (InvoiceModel.SyncRunning)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "payment-finish-container");

            builder.OpenComponent<TelerikLoader>(19);
            builder.AddComponentParameter(20, "Class", "loader-indicator");
            builder.AddComponentParameter(21, "Type", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(22, "Size", "md");
            builder.AddComponentParameter(23, "ThemeColor", "info");
            builder.CloseComponent();

            if (InvoiceModel.IsPrinting)
            {
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "printing-label");
                builder.AddContent(26, Loc.GetInvoicesInvoicePrinting());
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(27, "p");
        builder.AddAttribute(28, "class", "register-row");
        builder.OpenElement(29, "span");
        builder.AddAttribute(30, "class", "cashier-left");
        // Renders nothing when the login service or the cashier is missing.
        builder.AddContent(31, InvoiceModel.LoginService?.CurrentCashier?.Name);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Each parameter falls back to a neutral value when its source on the model is missing:
    /// default input mode, no terminal, empty method list.
    /// </summary>
    private void RenderPaymentMethodsRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterPaymentMethods>(0);
        builder.AddComponentParameter(1, "Currency", InvoiceModel.Currency);
        builder.AddComponentParameter(2, "InputMode", InvoiceModel.InputService?.InputMode ?? default(PosInputMode));
        builder.AddComponentParameter(3, "ShowPOSTerminal", InvoiceModel.RegisterNavigationContainer?.ViewModel?.PosTerminalExists ?? false);
        builder.AddComponentParameter(4, "PaymentMethods", InvoiceModel.CodeTableCacheService?.PaymentMethods ?? new List<PaymentMethodDto>());
        builder.AddComponentParameter(5, "ViewModel", InvoiceModel.PaymentMethodsModel);
        builder.AddComponentParameter(6, "OnPaymentEntered", EventCallback.Factory.Create<RegisterInvoicePayment>(this, OnPaymentEntered));
        // The explicit Func cast picks the RegisterInvoicePayment overload of OnPaymentDeleted.
        // The summary below uses the string overload, so a deletion in one panel is mirrored in
        // the other.
        builder.AddComponentParameter(7, "OnPaymentDeleted", EventCallback.Factory.Create<RegisterInvoicePayment>(this, new Func<RegisterInvoicePayment, Task>(OnPaymentDeleted)));
        builder.AddComponentParameter(8, "OnFinishPayments", EventCallback.Factory.Create<Dictionary<PaymentMethodDto, InvoicePaymentDto>>(this, OnPaymentsFinished));
        // The payer counts as a legal person only when a non-empty VAT number is present.
        builder.AddComponentParameter(9, "IsLegalPerson", !string.IsNullOrEmpty(InvoiceModel.Document?.LegalPerson?.VatNumber));
        builder.AddComponentParameter(10, "CanAcceptCash", InvoiceModel.CanAcceptCash);
        // Wrapped in a plain Action, so the caller cannot await it: the call returns at the first
        // await, and completion or cancellation reaches the panel only through the two callbacks.
        builder.AddComponentParameter(11, "OnInitializePosTerminalPayment", new Action<decimal, Action<RegisterInvoicePayment>, Action>(
            async (payment, onPaymentFinishedCallback, onPaymentCancelledCallback) =>
                await OnInitializePosTerminalPayment(payment, onPaymentFinishedCallback, onPaymentCancelledCallback)));
        // Assumes the model already holds a document; the null-forgiving operator leaves no
        // fallback here.
        builder.AddComponentParameter(12, "InvoiceId", InvoiceModel.Document!.Id);
        builder.AddComponentParameter(13, "SelectedPaymentMethod", InvoiceModel.SelectedPaymentMethod);
        // Writes the panel's selection straight back to the model, so the selection survives
        // re-renders of this component.
        builder.AddComponentParameter(14, "SelectedPaymentMethodChanged", EventCallback.Factory.Create<miteRen.Common.Enumerations.PaymentMethod?>(this, value => InvoiceModel.SelectedPaymentMethod = value));
        builder.AddComponentReferenceCapture(15, value => RegisterPaymentMethods = (RegisterPaymentMethods)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The five right-hand rows are a non-breaking space as a spacer, then the header, legal
    /// person, items and summary. Rows 4 and 5 get the custom height classes from the style block.
    /// </summary>
    private void RenderRightContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterLayoutRight>(0);
        builder.AddComponentParameter(1, "BannerColor", "#007CC5");
        builder.AddComponentParameter(2, "Class4", "PaymentOptionsRow4");
        builder.AddComponentParameter(3, "Class5", "PaymentOptionsRow5");
        builder.AddAttribute(4, "Row1", (RenderFragment)(row => row.AddMarkupContent(0, "&nbsp;")));
        builder.AddAttribute(5, "Row2", (RenderFragment)RenderInvoiceHeaderRow);
        builder.AddAttribute(6, "Row3", (RenderFragment)RenderLegalPersonRow);
        builder.AddAttribute(7, "Row4", (RenderFragment)RenderInvoiceItemsRow);
        builder.AddAttribute(8, "Row5", (RenderFragment)RenderSummaryRow);
        builder.CloseComponent();
    }

    private void RenderInvoiceHeaderRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterInvoiceHeader>(0);
        // The header's resize button picks extended or stretched right content through
        // OnResizeClicked, and its gift-card action opens the gift-card dialog.
        builder.AddComponentParameter(1, "OnResizeClicked", EventCallback.Factory.Create<PresetViewMode>(this, OnResizeClicked));
        builder.AddComponentParameter(2, "OnSelectGiftCard", EventCallback.Factory.Create(this, OnGiftCardSelect));
        builder.AddComponentReferenceCapture(3, value => RegisterInvoiceHeaderRef = (RegisterInvoiceHeader)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Skipped while the last-finished-document panel is showing. In that case LegalPersonSearch is
    /// never captured, and OnAfterRender's ?. call does nothing.
    /// </summary>
    private void RenderLegalPersonRow(RenderTreeBuilder builder)
    {
        if (InvoiceModel.ShowLastFinishedDocumentPanel)
            return;

        builder.OpenComponent<miteRen.Presentation.Client.Shared.Components.LegalPerson.LegalPersonSearch>(0);
        builder.AddComponentParameter(1, "Width", "100%");
        // The search is display-only here: disabled, with no add button and no buttons.
        builder.AddComponentParameter(2, "Enabled", false);
        builder.AddComponentParameter(3, "SelectedValue", InvoiceModel.Document?.LegalPerson ?? new LegalPersonDto());
        // Marked as new only when CustomerTempId equals 1.
        builder.AddComponentParameter(4, "IsSelectedValueNew", InvoiceModel.Document!.CustomerTempId == 1);
        builder.AddComponentParameter(5, "ShowAddButton", false);
        // Clearing does not change the document; it only flags the ready-to-edit state for a
        // re-render, through SetOnClear.
        builder.AddComponentParameter(6, "OnClear", EventCallback.Factory.Create<bool>(this, () => { SetOnClear(); }));
        builder.AddComponentParameter(7, "AllowButtons", false);
        builder.AddComponentReferenceCapture(8, value => LegalPersonSearch = (miteRen.Presentation.Client.Shared.Components.LegalPerson.LegalPersonSearch)value);
        builder.CloseComponent();
    }

    private void RenderInvoiceItemsRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InvoiceItems>(0);
        // Items are always read-only on this screen; only column layout features follow
        // AllowViewEditing.
        builder.AddComponentParameter(1, "IsReadonly", true);
        builder.AddComponentParameter(2, "ColumnsSelectable", InvoiceModel.AllowViewEditing);
        builder.AddComponentParameter(3, "Reorderable", InvoiceModel.AllowViewEditing);
        builder.AddComponentParameter(4, "Resizable", InvoiceModel.AllowViewEditing);
        builder.CloseComponent();
    }

    private void RenderSummaryRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScreenCenter>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderSummaryContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// The order below is summary, then the printer dropdown, the finish button and the debug
    /// toggles, each with its own sequence range.
    /// </summary>
    private void RenderSummaryContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterInvoiceSummary>(0);
        builder.AddComponentParameter(1, "Width", "80%");
        builder.AddComponentParameter(2, "ViewModel", InvoiceModel.PaymentSummaryModel);
        // Removal from the summary lands in the string overload, which drops the matching row from
        // the methods panel's model.
        builder.AddComponentParameter(3, "OnPaymentRemoved", EventCallback.Factory.Create<string>(this, new Func<string, Task>(OnPaymentDeleted)));
        builder.AddComponentParameter(4, "Currency", InvoiceModel.Currency);
        builder.AddComponentReferenceCapture(5, value => RegisterInvoiceSummary = (RegisterInvoiceSummary)value);
        builder.CloseComponent();

        // With zero or one printer there is nothing to choose, so the default SelectedPrinter is
        // used silently.
        if (Printers.Count > 1)
        {
            builder.OpenComponent<SDropDownList<PosHardwareDto, string>>(6);
            builder.AddComponentParameter(7, "Class", "PrinterSelector");
            builder.AddComponentParameter(8, "Data", Printers);
            builder.AddComponentParameter(9, "Value", SelectedPrinter);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPrinterSelected));
            builder.AddComponentParameter(11, "ValueField", "Id");
            builder.AddComponentParameter(12, "TextField", "DeviceName");
            builder.CloseComponent();
        }

        // The finish button appears for a technical correction, when loyalty cards are enabled, or
        // when automatic finish is disabled. Otherwise no button is rendered here and finishing
        // comes only from the methods panel's OnFinishPayments.
        if (RegisterStateViewModel.IsTechnicalCorrection)
        {
            RenderFinishButton(builder, Loc.GetInvoicesInvoiceFinishCorrection());
        }
        else if ((InvoiceModel.ParameterLoader.CommonParameters?.LoyalityCardsEnabled ?? false) || InvoiceModel.ParameterLoader.DisableAutomaticPaymentFinish)
        {
            RenderFinishButton(builder, Loc.GetInvoicesInvoiceFinishPaymentAndPrint());
        }

        // Debug is a constant false, so these two checkboxes render only if it returns true. They
        // bind the model's PrintToScreen and FailFiscalization flags, which the correction flow
        // reads.
        if (Debug)
        {
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "style", "font-size:14px;color: silver;");
            builder.AddContent(15, "Tiskaj na zaslon ");
            builder.OpenComponent<TelerikCheckBox<bool>>(16);
            builder.AddComponentParameter(17, "Value", InvoiceModel.PrintToScreen);
            builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InvoiceModel.PrintToScreen = value));
            builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<bool>>)(() => InvoiceModel.PrintToScreen));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "style", "font-size:14px;color: silver;");
            builder.AddContent(22, "Fiskaliziraj neuspešno ");
            builder.OpenComponent<TelerikCheckBox<bool>>(23);
            builder.AddComponentParameter(24, "Value", InvoiceModel.FailFiscalization);
            builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => InvoiceModel.FailFiscalization = value));
            builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<bool>>)(() => InvoiceModel.FailFiscalization));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Every branch passes sequence 0 at the caller's position in the summary fragment, and only
    /// one branch runs per render, so the frame stays stable.
    /// </summary>
    private void RenderFinishButton(RenderTreeBuilder builder, string text)
    {
        builder.OpenComponent<SPrimaryButton>(0);
        // Clickable only once the summary reports the invoice as paid and no sync or finish is
        // running, which blocks a double submit.
        builder.AddComponentParameter(1, "Enabled", InvoiceModel.PaymentSummaryModel.IsPaid && !InvoiceModel.SyncRunning);
        builder.AddComponentParameter(2, "Class", "btn-invoice-finish");
        // The payments dictionary is built at click time, so it reflects the summary rows as they
        // are when the button is pressed.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPaymentsFinished(InvoiceModel.PaymentSummaryModel.CreatePaymentsDictionary())));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Besides loading printers, this handles two entry cases: an invoice with a zero total that is
    /// already paid finishes at once, and a customer with a loyalty card balance is offered points
    /// before paying.
    /// </summary>
    protected override async Task OnInitializedAsync()
    { 
        await base.OnInitializedAsync();
        // Both printer requests start before the payment checks, so they run while the loyalty
        // dialog is awaited, and their results are collected only afterwards; the zero-amount
        // finish waits for the default settings first.
        var printersTask = PrintService.GetPrinters();
        // The default settings are awaited twice in this method; awaiting an already completed
        // task again returns the same result without a second request.
        var printSettingsTask = PrintService.GetDefaultSettings();
        try
        {
            // GetInvoiceSummary is compared with 0m. For example, a total of 0 that is marked paid
            // skips the payment UI entirely and finishes with the current summary rows.
            var amount = InvoiceModel.GetInvoiceSummary();
            var isPaid = InvoiceModel.PaymentSummaryModel.IsPaid;
            if (amount == 0m && isPaid)
            {
                // The printer must be set before finishing, because the finish flow prints to
                // SelectedPrinter.
                SelectedPrinter = (await printSettingsTask).SelectedPrinter;
                await OnPaymentsFinished(InvoiceModel.PaymentSummaryModel.CreatePaymentsDictionary());
            }
            else if (InvoiceModel.ParameterLoader.CommonParameters?.LoyalityCardsEnabled == true &&
                     !string.IsNullOrEmpty(InvoiceModel.Document.CustomerId))
            {
                try
                {
                    var command = new GetLoyalityCardQuery
                    {
                        CustomerId = InvoiceModel.Document.CustomerId
                    };
                    var loyalityRes = await Mediator.Send(command);
                    if (loyalityRes != null && loyalityRes.Succeeded)
                    {
                        var customerLoyalityCard = loyalityRes.Data;
                        // The dialog is offered only for a card with a positive available amount;
                        // it receives the document's total payment.
                        if (customerLoyalityCard != null && customerLoyalityCard.AvailableAmount > 0)
                        {
                            var result = await PosDialogService.GetLoyalityPointsDialog(customerLoyalityCard, false, InvoiceModel.Document!.TotalPayment);
                            if (result != null)
                            {
                                // Adding the points changes the invoice total, so the price is
                                // recomputed and pushed to both panels. Their references may still
                                // be null if they have not rendered yet.
                                await InvoiceModel.AddLoyalityPointItems(result!.Value);
                                InvoiceModel.PaymentMethodsModel.Price = InvoiceModel.GetInvoiceSummary();
                                RegisterPaymentMethods?.ReloadPayments(InvoiceModel.PaymentMethodsModel);
                                RegisterInvoiceSummary?.ResetPrice(InvoiceModel.PaymentMethodsModel.Price);
                            }
                        }
                    }
                }
                catch (NoInternetAccessException)
                {
                }
            }
        }
        catch { }

        try
        {
            // If loading fails, Printers keeps its empty list and no dropdown is shown.
            Printers = await printersTask;
        }
        catch { }
        
        var printSettings = await printSettingsTask;
        SelectedPrinter = printSettings.SelectedPrinter;
    }

    /// <summary>
    /// Runs once after the first render, because LegalPersonSearch is captured only during
    /// rendering and cannot receive the partner earlier.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
        {
            LegalPersonInfoDto? legalPersonInfo = null;
            // An object that is already the info type is passed as is; anything else goes through
            // the model's mapper.
            if (InvoiceModel.Document.LegalPerson is LegalPersonInfoDto partner)
                legalPersonInfo = partner;
            else
                legalPersonInfo = InvoiceModel.Mapper.Map<LegalPersonInfoDto>(InvoiceModel.Document.LegalPerson);

            LegalPersonSearch?.SetPartner(legalPersonInfo, false, true);
        }
    }
    
    /// <summary>
    /// Fires when a drag ends: the width is stored and the settings saved, so the pane size
    /// persists across visits.
    /// </summary>
    protected async Task OnLayoutSplitterResized(LeftRightSplitterResizeEventArgs args)
    {
        if (layoutService is not null)
        {
            layoutService.SelectingPaymentOptionsLeftSideWidth = args.LeftSizeInPercent;
            await layoutService.SaveSettings();
        }
    }

    /// <summary>
    /// Keeps the in-memory width in step during a drag without saving on every change.
    /// </summary>
    private void OnLeftWidthChanged(string width)
    {
        if (layoutService is not null)
        {
            layoutService.SelectingPaymentOptionsLeftSideWidth = width;
        }
    }

    /// <summary>
    /// Returns whether the ready-to-edit state was found and flagged; returns false if any link in
    /// the chain is null.
    /// </summary>
    private bool SetOnClear()
    {
        if (InvoiceModel != null && InvoiceModel.RegisterNavigationContainer != null && InvoiceModel.RegisterNavigationContainer.RegisterNavigationReadyToEditState != null)
        {
            InvoiceModel.RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Payments coming from the methods panel are stamped with the current document Id when they
    /// lack one.
    /// </summary>
    private async Task OnPaymentEntered(RegisterInvoicePayment payment)
    {
        try
        {
            if (payment != null)
            {
                if (string.IsNullOrEmpty(payment.InvoiceId))
                    payment.InvoiceId = InvoiceModel.Document!.Id;

                // Compares rows with ==, so a payment already in the summary is only re-rendered,
                // not added a second time.
                var existingRow = InvoiceModel.PaymentSummaryModel.Rows.Where(f => f == payment).FirstOrDefault();
                if (existingRow == null)
                {
                    InvoiceModel.PaymentSummaryModel.AddRow(payment);
                }

                await InvokeAsync(StateHasChanged);
            }
        }
        catch (Exception e)
        {
            // Any error is shown as a message box with an empty title instead of propagating to
            // the panel.
            await DialogService.ShowMessageBox("", Loc.GetExceptionError(e.Message));
        }
    }

    /// <summary>
    /// Looks up the methods-panel row by Id; if none matches, nothing is removed but the panel is
    /// still reloaded and its maximum refreshed.
    /// </summary>
    private Task OnPaymentDeleted(string id)
    {
        var payment = InvoiceModel.PaymentMethodsModel.Rows.Where(f => f.Id.Equals(id)).FirstOrDefault();
        if (payment != null)
        {
            InvoiceModel.PaymentMethodsModel.Rows.Remove(payment);
        }

        if (RegisterPaymentMethods != null)
        {
            RegisterPaymentMethods.ReloadPayments(InvoiceModel.PaymentMethodsModel);
        }

        // Recomputes the payable maximum after the removal, so the freed amount can be entered
        // again.
        RegisterPaymentMethods?.RefreshMaxPayment();

        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns a completed task when the summary has not been captured yet.
    /// </summary>
    private Task OnPaymentDeleted(RegisterInvoicePayment payment)
    {
        return RegisterInvoiceSummary?.RemovePayment(payment.Id) ?? Task.CompletedTask;
    }

    /// <summary>
    /// Delegates the whole finish to the model, which can re-render this component through Refresh.
    /// On failure the register returns to the invoice list; on success it goes to the finish state
    /// when LogoutAfterIssuing is set, otherwise to a new sale.
    /// </summary>
    private async Task OnFinishInvoiceAndPrintClicked(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments)
    {

        var res = await InvoiceModel.FinishInvoiceAndPrint(payments, SelectedPrinter, Refresh);
        if (!res)
        {
            await InvoiceModel.GoToState(RegisterInvoiceState.SalesInvoicesList);
            return;
        }
        else
        {
            if (InvoiceModel.LogoutAfterIssuing)
            {

                await InvoiceModel.GoToState(RegisterInvoiceState.SalesInvoicesFinish);
            }
            else
                await InvoiceModel.GoToState(RegisterInvoiceState.SalesInvoicesStart);
        }
                
    }

    /// <summary>
    /// SyncRunning acts as a re-entry guard. Each early return before the try block resets it by
    /// hand because those paths lie outside the finally.
    /// </summary>
    private async Task OnCorrectInvoiceAndPrintClicked(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments)
    {
        if (InvoiceModel.SyncRunning) return;

        InvoiceModel.SyncRunning = true;
        // Voucher checks or a cancelled reason dialog stop the correction before anything is
        // written.
        var continueSale = await InvoiceModel.CheckVouchersBeforeSale();
        if (!continueSale)
        {
            InvoiceModel.SyncRunning = false;
            return;
        }

        var reason = await PosDialogService.GetChangeReasonDialog("O", false, null);
        if (reason == null)
        {
            InvoiceModel.SyncRunning = false;
            return;
        }

        try
        {
            // A null result ends the flow; the finally then clears SyncRunning.
            var invoice = await InvoiceModel.CorrectInvoice(payments, reason);
            if (invoice == null)
            {
                InvoiceModel.SyncRunning = false;
                return;
            }

            // The model's FailFiscalization flag is passed through here.
            var fiscalRes = await InvoiceModel.FiscalService.FiscalizeTechnicalCorrection(invoice, InvoiceModel.FailFiscalization);
            if (fiscalRes != null)
            {
                // EOR and ZOI are copied onto the invoice only once the model has stored them, so
                // the printout carries only saved values.
                var eorSaved = await InvoiceModel.UpdateEOR(invoice.Id, fiscalRes.EOR, fiscalRes.ZOI);
                if (eorSaved)
                {
                    invoice.EOR = fiscalRes.EOR;
                    invoice.ZOI = fiscalRes.ZOI;
                }
            }

            // Stays false only if printing throws. When PrintCont is null, nothing is printed but
            // the flow still counts as printed and resets the register.
            bool printed = false;
            try
            {
                // Passed to every print call, so any print failure ends in the model's
                // post-printing handling with OnPrintingFailed as the recovery step.
                Func<Task> onPrintingFailed = async () =>
                {
                    await InvoiceModel.HandleInvoicePostPrinting(false, invoice, null, OnPrintingFailed);
                };

                if (PrintCont != null)
                {
                    // With PrintToScreen set, the invoice is rendered as a PDF and no terminal
                    // slips are printed.
                    if (InvoiceModel.PrintToScreen)
                        await PrintCont.PrintAsPdf(invoice, SelectedPrinter);
                    else
                    {
                        await PrintCont.Print(invoice, OnPrintCopy, onPrintingFailed);

                        // A terminal slip is present only for card payments through a terminal;
                        // the slip handling depends on the configured terminal type.
                        if (!string.IsNullOrEmpty(invoice.PosTerminalSlip))
                        {
                            var posHardwareSettings = await InvoiceModel.TerminalService.GetSettings();
                            if (posHardwareSettings != null)
                            {
                                if (posHardwareSettings.POSTerminalType == POSTerminal.Bankart.ToString())
                                {
                                    var posResponse = JsonSerializer.Deserialize<List<POSTerminalResponse>>(invoice.PosTerminalSlip);
                                    if (posHardwareSettings.PrintWithMiteRen)
                                    {
                                        // && binds tighter than ||, so issuer slips print when
                                        // PrintIssuerCopy is set, or when any parsed response has
                                        // SignatureLinePrintFlag equal to "0". Both cases also
                                        // require PrintWithMiteRen.
                                        if (posHardwareSettings.PrintIssuerCopy || posResponse != null && posResponse.Where(w => w.SignatureLinePrintFlag == "0").Any())
                                        {
                                            await PrintCont.PrintIssuerSlips(invoice, onPrintingFailed);
                                        }
                                    }
                                }
                                else if (posHardwareSettings.POSTerminalType == POSTerminal.SIXPayments.ToString() && posHardwareSettings.PrintIssuerCopy)
                                    await PrintCont.PrintTextSlip(invoice.PosTerminalMerchantSlip, onPrintingFailed);
                                else if (posHardwareSettings.POSTerminalType == POSTerminal.Lannezo.ToString() && posHardwareSettings.PrintIssuerCopy)
                                    await PrintCont.PrintTextSlip(invoice.PosTerminalMerchantSlip, onPrintingFailed);
                            }
                        }
                    }
                }

                printed = true;
            }
            catch (Exception)
            {

            }
            
            // Sync and the unsynchronized-invoice refresh run whether or not printing succeeded.
            InvoiceModel.SyncInvoices();
            await InvoiceModel.RefreshUnsynchronizedInvoicesAsync();
            if (printed)
            {
                // Only after a successful print is the invoice recorded as last printed and the
                // register reset to an empty draft at the sales start.
                InvoiceModel.SetLastPrintedInvoice(invoice, payments, true);

                await InvoiceModel.InitializeFromDraftDocument("", emptyDraft: true);
                await InvoiceModel.GoToState(RegisterInvoiceState.SalesInvoicesStart);
            }
        }
        catch (InvoiceException)
        {
        }
        finally
        {
            InvoiceModel.SyncRunning = false;
        }
    }

    /// <summary>
    /// Passes the layout's expanded state to the header's resize button; does nothing when the
    /// header has not been captured.
    /// </summary>
    protected Task OnResized(bool isExpanded)
    {
        return RegisterInvoiceHeaderRef?.SetResizeButtonState(isExpanded) ?? Task.CompletedTask;
    }

    /// <summary>
    /// Extended expands the right pane and any other mode stretches it. Nothing happens while
    /// LayoutRef is unset.
    /// </summary>
    protected Task OnResizeClicked(PresetViewMode viewMode)
    {
        if (viewMode == PresetViewMode.Extended)
            return LayoutRef?.ExpandRightContent() ?? Task.CompletedTask;

        return LayoutRef?.StretchRightContent() ?? Task.CompletedTask;
    }

    private async Task OnGiftCardSelect()
    {
        // The dialog receives the current price, along with the currency and cash acceptance.
        var gCard = await PosDialogService.GetGiftCardDialog(InvoiceModel.Currency, InvoiceModel.CanAcceptCash, false,
            InvoiceModel.PaymentMethodsModel.Price);
        if (gCard != null)
        {
            // Each gift card becomes a new payment with a fresh UUID. The card Id is stored as the
            // card number and the purchase amount as the amount.
            RegisterInvoicePayment pm = new RegisterInvoicePayment
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = InvoiceModel.Document!.Id,
                PaymentMethodObj = gCard.PaymentMethod!,
                PaymentMethod = gCard.PaymentMethod?.Id ?? string.Empty,
                Amount = gCard.PurchaseAmount,
                CardNumber = gCard.Id!,
            };
            // The payment is inserted through the methods panel so its limits and totals update.
            // If the panel is not captured, nothing is inserted.
            if (RegisterPaymentMethods != null)
            {
                await RegisterPaymentMethods.InsertPayment(pm);
                RegisterPaymentMethods.RefreshMaxPayment();
            }        
        }
    }

    private async Task OnInitializePosTerminalPayment(decimal value, Action<RegisterInvoicePayment> onPaymentsFinishedCallback, Action onPaymentCancelledCallback)
    {
        if (!BlockTerminalInput)
        {
            // Terminal failures are reported with the print-error texts through the print dialog
            // service.
            Func<Task> onPaymentFailed = () => PrintDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
            BlockTerminalInput = true;
            // BlockTerminalInput is cleared only after the model's terminal flow returns.
            await InvoiceModel.InitializePosTerminalPayment(value, onPaymentsFinishedCallback, onPaymentCancelledCallback, onPaymentFailed);
            BlockTerminalInput = false;
        }
    }

    /// <summary>
    /// This flag disables the back button from the first finish attempt on; only a technical
    /// correction clears it again once that correction has ended.
    /// </summary>
    private async Task OnPaymentsFinished(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments)
    {
        PaymentsFinished = true;
        // In a correction, PaymentsFinished is cleared only when SyncRunning is false afterwards.
        // The correction's finally always resets SyncRunning, so the flag stays set only if a
        // correction was already running and this call returned at the guard.
        if (RegisterStateViewModel.IsTechnicalCorrection)
        {
            await OnCorrectInvoiceAndPrintClicked(payments);
            if (!InvoiceModel.SyncRunning)
                PaymentsFinished = false;
        }
        else
        {
            await OnFinishInvoiceAndPrintClicked(payments);
        }
    }

    /// <summary>
    /// After a printer is chosen, focus returns to the payment methods so entry can continue.
    /// </summary>
    private Task OnPrinterSelected(string printer)
    {
        SelectedPrinter = printer;
        return RegisterPaymentMethods?.FocusPaymentMethod() ?? Task.CompletedTask;
    }

    /// <summary>
    /// Offers the invoice as a PDF download when printing fails. Portrait screens get a simple
    /// confirm box; other layouts get a dialog that previews the invoice in non-A4 form. Declining
    /// either one returns without saving.
    /// </summary>
    private async Task OnPrintingFailed(InvoiceDto invoice)
    {
        if (InvoiceModel.ScreenLayoutService.Mode == ScreenMode.Portrait)
        {
            var confirmDownload = await PrintDialogService.ShowConfirmCancelMessageBox(Loc.GetExceptionPrintTitle(), new MarkupString(Loc.GetExceptionPrintDownloadFile()), button =>
            {
                button.Text = Loc.GetExceptionPrintDownloadFileButton();
            });

            if (confirmDownload != true)
            {
                return;
            }
        }
        else
        {
            var result = await DialogService.Show<InvoicePDFDownloadDialogContent>(Loc.GetExceptionPrintTitle(), param =>
            {
                param.Add("Invoice", invoice);
                param.Add("A4", false);
            }, opt =>
            {
                opt.AddPrimaryFooterButton(s =>
                {
                    s.Text = Loc.GetExceptionPrintDownloadFileButton();
                    s.Submit = true;
                });
            }).Result;
            if(result?.HasConfirmed != true)
            {
                return;
            }
        }

        // The file is named from the invoice's fiscal number for the model's country. The bytes
        // are produced lazily by the delegate, or as an empty array when no print container
        // exists.
        await FileManagerService.SavePdfAsync($"{invoice.GetFURSNumber(InvoiceModel.Country)}.pdf", () =>
            PrintCont != null ? PrintCont.GetReportBytes(invoice, SelectedPrinter) : Task.FromResult(Array.Empty<byte>())); 
    }

    /// <summary>
    /// Called by the print container after a copy is printed; it only starts an invoice sync.
    /// </summary>
    private Task OnPrintCopy()
    {
        InvoiceModel.SyncInvoices();
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Given to the model's finish flow so it can trigger re-renders from outside this component.
    /// </summary>
    public Task Refresh()
    {
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// While the terminal holds the payment, leaving is refused and a message is shown instead of
    /// calling the parent's back handler.
    /// </summary>
    private Task OnBackButtonClicked()
    {
        if (InvoiceModel.InvoicePaymentLocked)
        {
            return DialogService.ShowMessageBox(Loc.GetInvoicesPosTerminalTitle(), (MarkupString)Loc.GetInvoicesVoidPosTerminal());
        }
        else
        {
            return OnBackClicked.InvokeAsync();
        }
     }
        
}
