/*
 * Renders the finish area of the invoice register and runs the steps that finish an invoice. In
 * compound edit it shows one finish button. Otherwise it shows the final amount row with optional
 * small-adjustment controls and a row of payment buttons. OnInitialized subscribes to the cascaded
 * view model's item-change events, and each event runs RefreshButtonText and then re-renders;
 * Dispose removes those subscriptions. A click goes through OnClicked, which blocks repeat clicks,
 * shows a loader and runs checks in a fixed order. It then hands off to the compound-edit or
 * standard path, and the standard path ends in the view model's FinishInvoice.
 */
using System;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Actions;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using System.Linq;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class IssueInvoiceButton : ComponentBase, IDisposable
{
    /// <summary>
    /// Emitted as raw markup at the end of every render, after both branches, so these classes
    /// apply in compound and standard mode; Hidden uses visibility, so hidden buttons still take up
    /// their space.
    /// </summary>
    private const string ComponentStyle = """
        <style>
            .FinishInvoiceButtons {
                width: 100%;
                height: 100%;
                display: flex;
                flex-direction: row;
                gap: 20px;
                padding-right: 1px;
            }

            .FinishButton {
                width: 100% !important;
            }

            .PriceTable {
                text-align: left;
                letter-spacing: 0px;
                opacity: 1;
                padding: calc(1vh / var(--zoom));
                margin-top: -10px;
            }

            .PriceRow {
                height: 100%;
                justify-content: center;
            }

            .PriceLabel {
                height: 100%;
                width: 50%;
                text-align: start;
                padding-left: 20px;
                justify-content: center;
                font: normal normal 500 18px/24px Open Sans;
                color: #121212;
            }

            .PriceLabelSA {
                height: 100%;
                width: auto;
                text-align: start;
                padding-left: 20px;
                justify-content: center;
                font: normal normal 600 18px/24px Open Sans;
                color: #121212;
            }

            .SmallAdjustment {
                padding-left: 5px !important;
                padding-right: 5px !important;
                padding-top: 5px !important;
                padding-bottom: 5px !important;
                height: 80%;
            }

            .PriceValue {
                height: 100%;
                width: 50%;
                text-align: end;
                padding-right: 20px;
                justify-content: center;
                font: normal normal 600 26px/36px Open Sans;
                color: #1072BC;
            }

            .Hidden {
                visibility: hidden;
            }
        </style>
        """;

    /// <summary>
    /// Cascaded from an ancestor. The standard render branch, RefreshButtonText and the finish
    /// handlers dereference it with !, so it must be present whenever those run.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel? InvoiceModel { get; set; }
    /// <summary>
    /// Raised by both small-adjustment buttons through ApplyAdjustment; the parent decides what
    /// applying means.
    /// </summary>
    [Parameter]
    public EventCallback OnApplySmallAdjustment { get; set; }
    /// <summary>
    /// Raised by ExitTechnicalCorrection only after the view model has been moved to the Busy
    /// state.
    /// </summary>
    [Parameter]
    public EventCallback OnExitTechnicalCorrection { get; set; }

    [Inject]
    private INetworkConnectionState NetworkConnectionState { get; set; } = null!;
    [Inject]
    private PosActionRepository PosActionRepository { get; set; } = null!;
    [Inject]
    private ISDialogService DialogService { get; set; } = null!;
    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;
    /// <summary>
    /// Raised with the advance the user confirms in the advances dialog during a standard finish.
    /// </summary>
    [Parameter]
    public EventCallback<AdvanceDto> OnSelectAdvance { get; set; }

    /// <summary>
    /// Set by RefreshButtonText to whether the document has any items; when false the payment
    /// buttons get the Hidden class.
    /// </summary>
    public bool Visible { get; set; }
    [Parameter]
    public string Class { get; set; } = string.Empty;
    /// <summary>
    /// Rendered only in compound edit mode and recomputed by RefreshButtonText.
    /// </summary>
    public string ButtonText { get; set; } = string.Empty;
    /// <summary>
    /// Cached result of GetInvoiceSummary; drives the displayed amount and requires a strictly
    /// positive total before the POS button is shown.
    /// </summary>
    private decimal InvoiceSummary { get; set; }
    /// <summary>
    /// Re-entry guard for OnClicked; set before the first await and cleared in its finally block.
    /// </summary>
    private bool IsClicked { get; set; }

    /// <summary>
    /// Hand-written render tree: each sequence number must stay fixed to its position in the code,
    /// because the diff matches elements by it. Sequence 71 is emitted in both branches.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (RegisterStateViewModel.IsCompoundEdit)
        {
            builder.OpenComponent<SPrimaryButton>(0);
            builder.AddComponentParameter(1, "ActionId", PosActionId.FinishInvoice);
            builder.AddComponentParameter(2, "Class", Class);
            // No payment method is passed, so OnClicked receives null; the compound path never
            // reads it.
            builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClicked()));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, ButtonText)));
            builder.CloseComponent();
        }
        else
        {
            var model = InvoiceModel!;

            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "PriceTable");
            builder.OpenElement(8, "tr");
            builder.AddAttribute(9, "class", "PriceRow");

            // The label has three forms. Automatic mode with the adjustment applied adds the
            // small-adjustment suffix and no button. Prompt mode with the adjustment viable or
            // applied adds the suffix and may add a button. Every other case, such as Automatic
            // mode not yet applied, shows the plain label.
            if (model.SmallAdjustmentApplied && model.SmallAdjustmentMode == InvoiceSmallAdjustmentMode.Automatic)
            {
                builder.OpenElement(10, "td");
                builder.AddAttribute(11, "class", "PriceLabel");
                builder.AddContent(12, Loc.GetInvoicesFinalAmount());
                builder.AddContent(13, " (");
                builder.AddContent(14, Loc.GetInvoicesSmallAdjustment());
                builder.AddContent(15, ")");
                builder.CloseElement();
            }
            else if ((model.SmallAdjustmentViable || model.SmallAdjustmentApplied) && model.SmallAdjustmentMode == InvoiceSmallAdjustmentMode.Prompt)
            {
                builder.OpenElement(16, "td");
                builder.AddAttribute(17, "class", "PriceLabel");
                builder.AddContent(18, Loc.GetInvoicesFinalAmount());
                builder.AddContent(19, " (");
                builder.AddContent(20, Loc.GetInvoicesSmallAdjustment());
                builder.AddMarkupContent(21, ")\r\n");

                // Prompt mode shows a button when the adjustment is viable but not applied, or
                // applied and new; both buttons call ApplyAdjustment and differ only in icon.
                // Applied but not new shows no button.
                if (!model.SmallAdjustmentApplied && model.SmallAdjustmentViable)
                {
                    builder.OpenElement(22, "span");
                    builder.AddContent(23, " ");
                    builder.AddContent(24, " ");
                    builder.OpenComponent<SWhiteButton>(25);
                    builder.AddComponentParameter(26, "Class", "SmallAdjustment");
                    builder.AddComponentParameter(27, "Icon", (FontIcon)135);
                    builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyAdjustment));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else if (model.SmallAdjustmentApplied && model.SmallAdjustmentNew)
                {
                    builder.OpenElement(29, "span");
                    builder.AddContent(30, " ");
                    builder.OpenComponent<SWhiteButton>(31);
                    builder.AddComponentParameter(32, "Class", "SmallAdjustment");
                    builder.AddComponentParameter(33, "Icon", (FontIcon)114);
                    builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyAdjustment));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(35, "td");
                builder.AddAttribute(36, "class", "PriceLabel");
                builder.AddContent(37, Loc.GetInvoicesFinalAmount());
                builder.CloseElement();
            }

            builder.OpenElement(38, "td");
            builder.AddAttribute(39, "class", "PriceValue");
            // The "0.00" format always gives two decimals, for example 12.5 becomes 12.50
            // (separator per current culture), whereas the button text uses
            // SummaryNumberOfDecimals.
            builder.AddContent(40, InvoiceSummary.ToString("0.00") + " " + model.Currency);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(41, "\r\n    ");
            builder.OpenElement(42, "div");
            // When Visible is true this only appends a trailing space to the class list.
            builder.AddAttribute(43, "class", "FinishInvoiceButtons " + (Visible ? string.Empty : "Hidden"));

            builder.OpenComponent<SPrimaryButton>(44);
            builder.AddComponentParameter(45, "ActionId", PosActionId.PayCash);
            // GetShortcut returns null when the repository has no action for the id, and that null
            // is passed on as the shortcut.
            builder.AddComponentParameter(46, "ShortcutString", GetShortcut(PosActionId.PayCash));
            builder.AddComponentParameter(47, "Class", "FinishButton " + Class);
            builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClicked(Common.Enumerations.PaymentMethod.Cash)));
            builder.AddComponentParameter(49, "ChildContent", (RenderFragment)(content => content.AddContent(50, Loc.GetInvoicesCash())));
            builder.CloseComponent();

            builder.AddMarkupContent(51, "\r\n        ");
            builder.OpenComponent<SButtonBase>(52);
            builder.AddComponentParameter(53, "ActionId", PosActionId.PayCard);
            builder.AddComponentParameter(54, "ShortcutString", GetShortcut(PosActionId.PayCard));
            builder.AddComponentParameter(55, "Class", "FinishButton " + Class);
            builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClicked(Common.Enumerations.PaymentMethod.Card)));
            builder.AddComponentParameter(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, Loc.GetInvoicesCard())));
            builder.CloseComponent();

            // All four conditions must hold: the navigation container reports a terminal, the
            // total is above zero, common parameters enable the terminal, and technical correction
            // is off. A missing container or missing parameters count as false.
            if ((model.RegisterNavigationContainer?.ViewModel.PosTerminalExists ?? false) && InvoiceSummary > 0
                && (model.ParameterLoader.CommonParameters?.PosTerminalEnabled ?? false) && !RegisterStateViewModel.IsTechnicalCorrection)
            {
                builder.OpenComponent<SButtonBase>(59);
                builder.AddComponentParameter(60, "ActionId", PosActionId.PayPOS);
                builder.AddComponentParameter(61, "ShortcutString", GetShortcut(PosActionId.PayPOS));
                builder.AddComponentParameter(62, "Class", "FinishButton " + Class);
                builder.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClicked(Common.Enumerations.PaymentMethod.PosTerminal)));
                builder.AddComponentParameter(64, "ChildContent", (RenderFragment)(content => content.AddContent(65, Loc.GetInvoicesPosTerminal())));
                builder.CloseComponent();
            }

            // The exit-correction button appears only while the register is in the ReadyToEdit
            // state.
            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.RegisterInvoiceReadyToEdit)
            {
                builder.OpenComponent<SButtonBase>(66);
                builder.AddComponentParameter(67, "Class", "FinishButton " + Class);
                builder.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExitTechnicalCorrection));
                builder.AddComponentParameter(69, "ChildContent", (RenderFragment)(content => content.AddContent(70, Loc.GetAdminPanelServiceModuleActionsTechnicalCorrectionExit())));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.AddMarkupContent(71, ComponentStyle);
    }

    /// <summary>
    /// Looks up the registered action and returns its shortcut key value, or null when the lookup
    /// yields nothing.
    /// </summary>
    private string? GetShortcut(PosActionId actionId)
    {
        IPosActionBase? action = PosActionRepository.GetActionById(actionId);
        return action?.ShortcutKeyValue;
    }

    /// <summary>
    /// Subscription happens only here, so a model that is null at initialization is never
    /// subscribed and its text is not computed until RefreshButtonText is called from outside.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (InvoiceModel != null)
        {
            InvoiceModel.OnDocumentItemChanged += RegisterInvoiceViewModel_OnInvoiceItemChanged;
            InvoiceModel.OnDocumentItemsChanged += RegisterInvoiceViewModel_OnInvoiceItemsChanged;
            RefreshButtonText();
        }
    }

    /// <summary>
    /// Public so callers can recompute the text directly. Compound edit only sets ButtonText; the
    /// standard path also updates InvoiceSummary, Visible and the VAT notice flag.
    /// </summary>
    public void RefreshButtonText()
    {
        if (RegisterStateViewModel.IsCompoundEdit)
        {
            // Plain finish text when CompoundItemMode is 0 or missing, or when the compound item
            // is null or has no sub-items (Any() != true covers the null case).
            if ((InvoiceModel!.ParameterLoader.CommonParameters?.CompoundItemMode ?? 0) == 0 || InvoiceModel.CompoundItem?.SubItems.Any() != true)
            {
                ButtonText = Loc.GetInvoicesInvoiceFinishCompound();
                return;
            }

            // A compound item with no value is shown as 0.00.
            ButtonText = Loc.GetInvoicesInvoiceFinishCompoundWithPrice(InvoiceModel.CompoundItem?.Value.GetValueOrDefault(0).ToString("0.00"), InvoiceModel.Currency);
        }
        else
        {
            InvoiceSummary = InvoiceModel!.GetInvoiceSummary();
            Visible = InvoiceModel.Document.Items.Any();

            // When a customer VAT number is present and the total goes above
            // VatLiableMaxCashPayment, the message is shown once and the flag is set. The flag is
            // cleared only when the total falls below 420, so further refreshes between those
            // bounds show nothing. Without a VAT number, the flag is cleared whenever the
            // customer's liability is not Yes.
            if (!string.IsNullOrEmpty(InvoiceModel.Document.CustomerVAT))
            {
                if (InvoiceSummary > InvoiceModel.VatLiableMaxCashPayment && !InvoiceModel.VATLiabilityNotified)
                {
                    // Dispatched and not awaited, so the text update continues at once; the flag
                    // is set on the next line, so later refreshes do not queue a second box.
                    InvokeAsync(() => DialogService.ShowMessageBox(
                        Loc.GetInvoicesMessage(),
                        Loc.GetInvoicesVATLiabilityCashMessage(InvoiceModel.VatLiableMaxCashPayment, InvoiceModel.Currency),
                        "OK"));
                    InvoiceModel.VATLiabilityNotified = true;
                }
                else if (InvoiceSummary < 420 && InvoiceModel.VATLiabilityNotified)
                {
                    InvoiceModel.VATLiabilityNotified = false;
                }
            }
            else if (InvoiceModel.Document.CustomerVATLiability != VATLiability.Yes && InvoiceModel.VATLiabilityNotified)
            {
                InvoiceModel.VATLiabilityNotified = false;
            }

            // For example, with SummaryNumberOfDecimals 2 and a total of 1234.5 the format is
            // "n2", giving 1,234.50 in an English culture.
            ButtonText = Loc.GetInvoicesInvoiceFinishInvoice(InvoiceSummary.ToString($"n{InvoiceModel.SummaryNumberOfDecimals}"), InvoiceModel.Currency);
        }
    }

    /// <summary>
    /// Recomputes first, then schedules the re-render through InvokeAsync, which keeps it on the
    /// component's dispatcher when the event comes from elsewhere.
    /// </summary>
    private void RegisterInvoiceViewModel_OnInvoiceItemsChanged(object sender, EventArgs e)
    {
        RefreshButtonText();
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Same as the items handler; the event argument is not read.
    /// </summary>
    private void RegisterInvoiceViewModel_OnInvoiceItemChanged(object sender, RegisterBaseViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> e)
    {
        RefreshButtonText();
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// paymentMethod is null for the compound button and is used only by the standard path.
    /// </summary>
    public async Task OnClicked(Common.Enumerations.PaymentMethod? paymentMethod = null)
    {
        // Null model, a click already running, or an empty document returns before any loader is
        // shown.
        if (InvoiceModel == null  || IsClicked || !InvoiceModel.Document.Items.Any())
        {
            return;
        }

        // Set before the first await, so a second click during the awaits stops at the guard. The
        // finally block closes the loader and clears the flag on every exit, including early
        // returns and exceptions.
        IsClicked = true;
        var loaderDialog = DialogService.ShowLoader();

        try
        {
            if (!RegisterStateViewModel.IsCompoundEdit)
            {
                // The check runs when the InventoryCheck parameter is non-zero (1 if parameters
                // are missing) or when inventory is already not OK. For example, InventoryCheck 0
                // with InventoryOk true skips it. It never runs on mobile.
                var inventoryCheck = (InvoiceModel.ParameterLoader.CommonParameters?.InventoryCheck ?? 1) != 0 || !InvoiceModel.InventoryOk;
                if (!MobileHelper.IsMobile && inventoryCheck)
                {
                    // A NoInternetAccessException is swallowed, so finishing goes on without the
                    // check; only a completed check that leaves InventoryOk false stops the
                    // finish.
                    try
                    {
                        await InvoiceModel.CheckCurrentDocumentInventory();
                        if (!InvoiceModel.InventoryOk)
                        {
                            return;
                        }
                    }
                    catch (NoInternetAccessException) 
                    {
                    }
                }
            }
            // A document status whose integer value is -1 stops the finish with an error message.
            if ((int)InvoiceModel.Document.DocumentStatus.GetValueOrDefault() == -1)
            {
                await DialogService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetExceptionAutomaticVoidFinish(),
                    "OK"
                );
                return;
            }

            // Applies only when CloseCustomerOrderType is positive and some item is connected to a
            // customer order with a number. Type 1 asks first and sets the value only on Yes;
            // other positive types set it directly. UpdateCloseCustomerOrderType is called either
            // way, even after a No.
            if ((InvoiceModel.ParameterLoader.CommonParameters?.CloseCustomerOrderType ?? 0) > 0)
            {
                if (InvoiceModel.Document.Items.Any(w => w.ConnectedDocumentType == ItemCopyDocumentType.CustomerOrder && !string.IsNullOrEmpty(w.ConnectedDocumentNumber)))
                {
                    var closeType = InvoiceModel.ParameterLoader.CommonParameters?.CloseCustomerOrderType ?? 0;
                    if (closeType == 1)
                    {
                        // Ask for changing the connected document
                        var YesNoResult = await DialogService.ShowYesNoMessageBox(
                            Loc.GetInvoicesInvoiceItemCopyDocumentPromptTitle(),
                            Loc.GetInvoicesInvoiceItemCopyDocumentPrompt()
                        );

                        if (YesNoResult == true)
                        {
                            InvoiceModel.Document.CloseCustomerOrder = closeType;
                        }
                    }
                    else
                    {
                        InvoiceModel.Document.CloseCustomerOrder = closeType;
                    }
                    await InvoiceModel.UpdateCloseCustomerOrderType(InvoiceModel.Document);
                }
            }

            // This runs after the customer order step, so that step has already happened when a
            // zero quantity stops the finish.
            if (InvoiceModel.Document.Items.Any(s => s.Quantity == 0))
            {
                await InvoiceModel.DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceError(), Loc.GetInvoicesInvoiceQuantityZeroError(), "OK");
                return;
            }

            if (RegisterStateViewModel.IsCompoundEdit)
            {
                await HandleCompoundEditAsync();
                return;
            }

            await HandleStandardInvoiceAsync(paymentMethod);
        }
        finally
        {
            loaderDialog.Close();
            IsClicked = false;
        }
    }

    /// <summary>
    /// Marks the ready-to-edit state for re-rendering, then moves to ReadyToEdit carrying the
    /// document as InvoiceToCorrect during technical correction, or to Busy otherwise, and finally
    /// refreshes the register state.
    /// </summary>
    private async Task HandleCompoundEditAsync()
    {
        if (InvoiceModel!.RegisterNavigationContainer is { } container)
        {
            container.RegisterNavigationReadyToEditState.ShouldRerender = true;
        }
        if (RegisterStateViewModel.IsTechnicalCorrection)
        {
            var stateData = new System.Collections.Generic.Dictionary<string, object> { { "InvoiceToCorrect", InvoiceModel!.Document } };
            await InvoiceModel!.GoToState(RegisterInvoiceState.RegisterInvoiceReadyToEdit, invokeStateChanged: true, stateData);
        }
        else await InvoiceModel!.GoToState(RegisterInvoiceState.RegisterInvoiceBusy);

        await InvoiceModel.RefreshRegisterState(null);
    }

    /// <summary>
    /// Checks, in order: the mandatory customer name, the open advances prompt, and the connection
    /// for documents with advances; it finishes with the chosen payment method only if none of them
    /// stops it.
    /// </summary>
    private async Task HandleStandardInvoiceAsync(Common.Enumerations.PaymentMethod? paymentMethod)
    {
        // A customer name is required when a service card item has a serial number and the
        // parameter demands a legal person, or when the document has consignment notes.
        if (
            (InvoiceModel!.Document.Items.Any(f => !string.IsNullOrEmpty(f.SerialNumber) && f.VoucherType == VoucherType.ServiceCard)
            && InvoiceModel.ParameterLoader.LegalPersonMandatoryWhenSerialNumberEntered
            && string.IsNullOrEmpty(InvoiceModel.Document.CustomerName))
            || (InvoiceModel.Document.HasConsignmentNotes && string.IsNullOrEmpty(InvoiceModel.Document.CustomerName)))
        {
            await DialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                Loc.GetInvoicesInvoiceLegalPersonMandatory(),
                "OK"
            );
            return;
        }

        // Captured before waiting for the pending advance task; the advance checks below use this
        // captured reference.
        LegalPersonDto? legalPerson = InvoiceModel.Document.LegalPerson;
        // Waits for any pending advance task on the legal person search before HasAdvances and
        // HasOpenAdvances are read.
        if (InvoiceModel.LegalPersonSearch is { AdvanceTask: not null } line)
        {
            await line.AdvanceTask;
        }

        if (
            InvoiceModel.Document.HasAdvances == false
            && legalPerson?.HasOpenAdvances == true)
        {
            // A GUID id shows the name alone; any other id is prefixed, for example id 1001 and
            // name Alpha give "(1001) Alpha".
            var legalPersonName = Guid.TryParse(legalPerson.Id, out var guid) ? legalPerson.Name : $"({legalPerson.Id}) {legalPerson.Name}";
            // HasDisplayedAdvances is checked before the prompt and set when the user agrees, so
            // each legal person object is offered its advances at most once.
            if (!legalPerson.HasDisplayedAdvances && (await InvoiceModel.PosDialogService.GetLegalPersonOpenAdvancesPrompt(legalPersonName)) == true)
            {
                legalPerson.HasDisplayedAdvances = true;
                var result = await DialogService.Show<LegalPersonAdvances>(
                    Loc.GetLegalPersonsAdvancesTitle(),
                    p =>
                    {
                        p.Add("LegalPerson", legalPerson);
                    },
                    o => o.AddConfirmCancelButton(c => { c.Name = CommonLoc.GetButtonsbtnConfirm(); }, c => { c.Name = CommonLoc.GetCommonTextClose(); }, false)
                ).Result;

                // Only a confirmed submit carrying an AdvanceDto reaches the parent. Cancel, close
                // or other data leave the document unchanged and finishing continues.
                if (result != null && !result.Cancelled)
                {
                    if (result.BtnId?.Submit == true)
                    {
                        if (result.Data is AdvanceDto advance)
                        {
                            await OnSelectAdvance.InvokeAsync(advance);
                        }
                    }
                }
            }
        }

        // Has advances after advance search
        if (InvoiceModel.Document.HasAdvances == true)
        {
            // A document with advances cannot be finished unless both the general and the admin
            // connection are reported.
            if (NetworkConnectionState.HasConnection == false || NetworkConnectionState.HasAdminConnection == false)
            {
                await DialogService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetLegalPersonsAdvancesWarningsNoConnection(),
                    "OK"
                );
                return;
            }
        }

        // Reached only after all checks pass; the payment method from the clicked button goes to
        // the view model.
        await InvoiceModel.FinishInvoice(paymentMethod);
    }

    /// <summary>
    /// Mirrors OnInitialized so the view model stops holding handlers of a disposed component.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (InvoiceModel != null)
        {
            InvoiceModel.OnDocumentItemChanged -= RegisterInvoiceViewModel_OnInvoiceItemChanged;
            InvoiceModel.OnDocumentItemsChanged -= RegisterInvoiceViewModel_OnInvoiceItemsChanged;
        }
    }

    /// <summary>
    /// Passes no data; the parent decides how the adjustment is applied.
    /// </summary>
    private Task ApplyAdjustment()
    {
        return OnApplySmallAdjustment.InvokeAsync();
    }

    /// <summary>
    /// Moves the view model to Busy before notifying the parent, so the parent sees the state
    /// already changed.
    /// </summary>
    private async Task ExitTechnicalCorrection()
    {
        await InvoiceModel!.GoToState(RegisterInvoiceState.RegisterInvoiceBusy);
        await OnExitTechnicalCorrection.InvokeAsync();
    }
}
