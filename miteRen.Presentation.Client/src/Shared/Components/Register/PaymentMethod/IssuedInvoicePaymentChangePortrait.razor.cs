/*
 * Shows an issued invoice's payments in portrait layout and lets the user add, edit and delete
 * them before saving the new payment set. The invoice comes from the cascaded view model's state
 * parameters, and its payments are mapped into a working list that the render methods, dialogs and
 * click handlers all read and replace. Every change goes through a permission check, then
 * MarkChangedAsync, which raises OnChanged so the host can re-read CanSave. SaveChangesAsync
 * persists the working list, then on success writes it back onto the invoice, fiscalizes for
 * Lithuania, and starts sync and refreshes.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.List;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

/// <summary>
/// Builds its markup by hand in BuildRenderTree, so each element's sequence number is fixed in
/// code. The render methods, handlers and computed properties all read the same Payments list and
/// the same Invoice lookup.
/// </summary>
public class IssuedInvoicePaymentChangePortrait : ComponentBase
{
    /// <summary>
    /// Emitted as raw markup after the root div on every render. The payment row grid has three
    /// columns (flexible text, amount, 72px actions), and the header row emits an empty actions
    /// span so its columns line up with the item rows.
    /// </summary>
    private const string PaymentChangeStyles = """
        <style>
            .portrait-layout .portrait-content {
                overflow: hidden;
            }

            .portrait-layout .portrait-content > .mainContainer {
                height: 100%;
                min-height: 0;
                overflow: hidden;
            }

            .issued-invoice-payment-change-portrait {
                display: flex;
                flex-direction: column;
                height: 100%;
                min-height: 0;
                overflow: hidden;
            }

            .issued-invoice-payment-list {
                flex: 1 1 auto;
                min-height: 0;
            }

            .issued-invoice-payment-add {
                padding: 0 16px;
                background-color: white;
                height: 48px;
                max-height: 48px;
            }

            .issued-invoice-payment-add-button {
                width: 100%;
                justify-content: flex-start;
                color: #0072BC !important;
                font-weight: 500 !important;
                height: 100%;
            }

            .issued-invoice-payment-row {
                display: grid;
                grid-template-columns: minmax(0, 1fr) max-content 72px;
                align-items: center;
                gap: 16px;
                border-bottom: 1px solid #E6E6E6;
                height: 48px;
                max-height: 48px;
            }

            .issued-invoice-payment-summary-row {
                display: grid;
                grid-template-columns: minmax(0, 1fr) max-content;
                align-items: center;
                gap: 16px;
                border-bottom: 1px solid #E6E6E6;
                padding: 12px 16px;
            }

            .issued-invoice-payment-summary-lines {
                display: flex;
                flex-direction: column;
                gap: 8px;
            }

            .issued-invoice-payment-header {
                padding: 12px 16px;
                background-color: white;
                font-size: 14px;
                font-weight: 600;
            }

            .issued-invoice-payment-item {
                box-sizing: border-box;
                height: 50px;
                padding: 8px 16px;
                background-color: white;
                font-size: 14px;
            }

            .issued-invoice-payment-method {
                min-width: 0;
                overflow-wrap: anywhere;
            }

            .issued-invoice-payment-amount {
                text-align: right;
                white-space: nowrap;
            }

            .issued-invoice-payment-amount-remainder {
                color: #D82C25;
            }

            .issued-invoice-payment-actions {
                display: flex;
                align-items: center;
                justify-content: flex-end;
                gap: 8px;
                width: 72px;
            }

            .issued-invoice-payment-action {
                display: inline-flex;
                align-items: center;
                justify-content: center;
                width: 32px;
                height: 32px;
                padding: 0;
                border: 0;
                background: transparent;
                cursor: pointer;
            }

            .issued-invoice-payment-action:hover,
            .issued-invoice-payment-action:focus-visible {
                background-color: #F2FAFF;
                border-radius: 4px;
            }

            .issued-invoice-payment-action:disabled {
                opacity: 0.5;
                cursor: default;
            }

            .issued-invoice-payment-action img {
                width: 18px;
                height: 18px;
            }

            .issued-invoice-payment-summary {
                display: flex;
                flex-direction: column;
                flex: 0 0 auto;
                gap: 8px;
                background-color: white;
                font-size: 16px;
            }

            .issued-invoice-payment-remaining {
                font-weight: 500;
            }

            .issued-invoice-payment-for-payment {
                font-weight: 500;
            }
        </style>
        """;

    [Inject] private FlexibleDialogService FlexibleDialogService { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Supplies the invoice through InvoiceStateParameters, plus formatting settings, caches,
    /// dialogs and the save, fiscal and sync calls that are used here.
    /// </summary>
    [CascadingParameter] public RegisterInvoiceViewModel ViewModel { get; set; }
    /// <summary>
    /// Raised after every edit and at both the start and end of a save, so the host sees changes to
    /// CanSave and IsSaving.
    /// </summary>
    [Parameter] public EventCallback OnChanged { get; set; }

    /// <summary>
    /// Working copy of the invoice's payments. Add and delete replace the whole list, while edit
    /// and merge change an item in place. Invoice.Payments is only reassigned after a successful
    /// save.
    /// </summary>
    private List<RegisterInvoicePayment> Payments { get; set; } = new();
    /// <summary>
    /// Set by MarkChangedAsync, and cleared only after a save fully succeeds. A cancelled or failed
    /// save leaves it true.
    /// </summary>
    private bool HasChanges { get; set; }
    /// <summary>
    /// True while SaveChangesAsync runs. It disables the row buttons and the add button, and it
    /// blocks CanSave.
    /// </summary>
    private bool IsSaving { get; set; }
    /// <summary>
    /// Saving needs unsaved edits and payments that exactly cover TotalPayment. For example, with
    /// TotalPayment 100 and payments of 60 and 30, RemainingAmount is 10 and CanSave is false.
    /// </summary>
    public bool CanSave => HasChanges && RemainingAmount == decimal.Zero && !IsSaving;

    /// <summary>
    /// Only locally sourced invoices that are not voided offer the add button.
    /// </summary>
    private bool CanAddPayments => Invoice != null &&
                                   Invoice.InvoiceSource == InvoiceSource.Local &&
                                   Invoice.VoidStatus != InvoiceVoidStatus.Voided;

    /// <summary>
    /// Looked up again on every access under the "Invoice" key. It yields null when there are no
    /// state parameters, when the key is missing, or when the stored value is not an InvoiceDto.
    /// </summary>
    private InvoiceDto Invoice
    {
        get
        {
            return ViewModel.InvoiceStateParameters?.TryGetValue("Invoice", out object invoice) == true ? invoice as InvoiceDto : null;
        }
    }

    /// <summary>
    /// Payments with a null Amount count as zero. The result goes negative when the payments exceed
    /// TotalPayment, for example 100 - 120 = -20.
    /// </summary>
    private decimal RemainingAmount
    {
        get
        {
            return (Invoice?.TotalPayment ?? decimal.Zero) - Payments.Sum(payment => payment.Amount ?? decimal.Zero);
        }
    }

    /// <summary>
    /// With no invoice, only the empty root div and the styles are rendered. OnInitializedAsync has
    /// already asked to leave this state in that case.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "issued-invoice-payment-change-portrait");

        if (Invoice != null)
        {
            RenderFragment headerContent = RenderPaymentHeader;
            // Each row's fragment captures its payment, so the row buttons act on that exact
            // object.
            RenderFragment<RegisterInvoicePayment> itemTemplate = payment => itemBuilder => RenderPaymentItem(itemBuilder, payment);
            RenderFragment footerContent = RenderPaymentFooter;

            builder.OpenComponent<SList<RegisterInvoicePayment>>(2);
            builder.AddComponentParameter(3, "Items", Payments);
            builder.AddComponentParameter(4, "ItemSize", 50f);
            builder.AddComponentParameter(5, "Class", "issued-invoice-payment-list");
            builder.AddComponentParameter(6, "HeaderContent", headerContent);
            builder.AddComponentParameter(7, "ItemTemplate", itemTemplate);
            builder.AddComponentParameter(8, "FooterContent", footerContent);
            // Add and delete assign a new list instance, so this key changes and Blazor builds a
            // fresh SList instead of diffing the old one. Edits change items in place and keep the
            // same key.
            builder.SetKey(Payments);
            builder.CloseComponent();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "issued-invoice-payment-summary");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "issued-invoice-payment-summary-row");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "issued-invoice-payment-summary-lines");
            builder.OpenElement(15, "span");
            builder.AddContent(16, Loc.GetInvoicesDiscount());
            builder.CloseElement();
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "issued-invoice-payment-for-payment");
            builder.AddContent(19, Loc.GetRegisterPaymentMethodsForPayment());
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "issued-invoice-payment-summary-lines issued-invoice-payment-amount");
            builder.OpenElement(22, "span");
            // The discount uses the common parameters' decimal count, or 2 when that is not
            // available. Amounts use the view model's summary decimals.
            builder.AddContent(23, FormatPercentage(Invoice.DiscountPercent, ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2));
            builder.CloseElement();
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "issued-invoice-payment-for-payment");
            builder.AddContent(26, FormatAmount(Invoice.TotalPayment));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "issued-invoice-payment-summary-row issued-invoice-payment-remaining");
            builder.OpenElement(29, "span");
            builder.AddContent(30, Loc.GetRegisterPaymentMethodsRemainingPayment());
            builder.CloseElement();
            builder.OpenElement(31, "span");
            builder.AddAttribute(32, "class", "issued-invoice-payment-amount issued-invoice-payment-amount-remainder");
            // Recomputed from the working list on each render, so it follows every add, edit and
            // delete.
            builder.AddContent(33, FormatAmount(RemainingAmount));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
        // Added after the root element is closed, so the style block sits beside the component's
        // div rather than inside it.
        builder.AddMarkupContent(34, PaymentChangeStyles);
    }

    private void RenderPaymentHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "issued-invoice-payment-row issued-invoice-payment-header");
        builder.OpenElement(2, "span");
        builder.AddContent(3, Loc.GetRegisterPaymentMethodsMethod());
        builder.CloseElement();
        // Empty, hidden span that takes the actions column so the header's grid lines up with the
        // item rows.
        builder.AddMarkupContent(4, "<span class=\"issued-invoice-payment-actions\" aria-hidden=\"true\"></span>");
        builder.CloseElement();
    }

    /// <summary>
    /// Each row shows the display name, the formatted amount and, when allowed, edit and delete
    /// buttons for this payment.
    /// </summary>
    private void RenderPaymentItem(RenderTreeBuilder builder, RegisterInvoicePayment payment)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "issued-invoice-payment-row issued-invoice-payment-item");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "issued-invoice-payment-method");
        builder.AddContent(4, GetPaymentMethodName(payment));
        builder.CloseElement();

        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "issued-invoice-payment-amount");
        builder.AddContent(7, FormatAmount(payment.Amount));
        builder.CloseElement();

        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "issued-invoice-payment-actions");
        // When this is false, the actions span is still rendered empty, so the row keeps its
        // three-column grid.
        if (CanShowPaymentActions(payment))
        {
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "issued-invoice-payment-action");
            builder.AddAttribute(13, "title", CommonLoc.GetCommonTextEdit());
            builder.AddAttribute(14, "aria-label", CommonLoc.GetCommonTextEdit());
            builder.AddAttribute(15, "disabled", IsSaving);
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditPaymentClicked(payment)));
            // Stops the click from bubbling to the elements around the row inside the list.
            builder.AddEventStopPropagationAttribute(17, "onclick", true);
            builder.AddMarkupContent(18, "<img src=\"_content/miteRen.Common.UI/ico/raldarex-img-edit.svg\" alt>");
            builder.CloseElement();

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "type", "button");
            builder.AddAttribute(21, "class", "issued-invoice-payment-action");
            builder.AddAttribute(22, "title", CommonLoc.GetCommonTextDelete());
            builder.AddAttribute(23, "aria-label", CommonLoc.GetCommonTextDelete());
            builder.AddAttribute(24, "disabled", IsSaving);
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeletePaymentClicked(payment)));
            builder.AddEventStopPropagationAttribute(26, "onclick", true);
            builder.AddMarkupContent(27, "<img src=\"_content/miteRen.Common.UI/ico/delete-red.svg\" alt>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Renders nothing for invoices that do not allow new payments.
    /// </summary>
    private void RenderPaymentFooter(RenderTreeBuilder builder)
    {
        if (!CanAddPayments)
            return;

        RenderFragment buttonContent = contentBuilder => contentBuilder.AddContent(0, CommonLoc.GetCommonTextAdd());

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "issued-invoice-payment-add");
        builder.OpenComponent<SFlatButton>(2);
        builder.AddComponentParameter(3, "Icon", FontIcon.Plus);
        builder.AddComponentParameter(4, "FillMode", "flat");
        builder.AddComponentParameter(5, "Title", CommonLoc.GetCommonTextAdd());
        builder.AddComponentParameter(6, "Class", "issued-invoice-payment-add-button");
        builder.AddComponentParameter(7, "Enabled", !IsSaving);
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddPaymentClicked));
        builder.AddComponentParameter(9, "ChildContent", buttonContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The payments are mapped one by one with the view model's mapper into RegisterInvoicePayment
    /// items for the working list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // A missing invoice sends the view model back to the invoices payment-method state, and
        // Payments stays empty.
        if (Invoice == null)
        {
            await ViewModel.GoToState(RegisterPortraitState.CashRegister_InvoicesPaymentMethod);
            return;
        }

        Payments = Invoice.Payments
            .Select(payment => ViewModel.Mapper.Map<RegisterInvoicePayment>(payment))
            .ToList();
    }

    /// <summary>
    /// The amount is formatted with the current culture's "n" format, then the currency is
    /// appended. For example, 1234.5 with 2 decimals and "EUR" gives "1,234.50 EUR" under en-US. A
    /// null amount shows as zero, and TrimEnd drops the trailing space when the currency is empty.
    /// </summary>
    private string FormatAmount(decimal? amount)
    {
        string format = $"n{ViewModel.SummaryNumberOfDecimals}";
        string formattedAmount = amount.GetValueOrDefault().ToString(format);
        return $"{formattedAmount} {ViewModel.Currency}".TrimEnd();
    }

    private string FormatPercentage(decimal? amount, int decimals)
    {
        string format = $"n{decimals}";
        string formattedAmount = amount.GetValueOrDefault().ToString(format);
        return $"{formattedAmount} %".TrimEnd();
    }

    /// <summary>
    /// Takes the method object's name first, then the raw PaymentMethod string, then "-". Rows with
    /// a nonzero AutoPayments and a transaction id get a suffix, so "Card" with AutoPayments 1 and
    /// id 123 becomes "Card (POS - 123)".
    /// </summary>
    private static string GetPaymentMethodName(InvoicePaymentDto payment)
    {
        string paymentMethodName = !string.IsNullOrWhiteSpace(payment.PaymentMethodObj?.Name) ? payment.PaymentMethodObj.Name : payment.PaymentMethod;
        if (string.IsNullOrWhiteSpace(paymentMethodName))
            paymentMethodName = "-";

        if (payment.AutoPayments == 0 || string.IsNullOrWhiteSpace(payment.TransactionId))
            return paymentMethodName;

        return $"{paymentMethodName} (POS - {payment.TransactionId})";
    }

    /// <summary>
    /// Uses the same invoice conditions as CanAddPayments, and also hides edit and delete on rows
    /// whose AutoPayments is 1.
    /// </summary>
    private bool CanShowPaymentActions(RegisterInvoicePayment payment)
    {
        return Invoice != null &&
               Invoice.InvoiceSource == InvoiceSource.Local &&
               Invoice.VoidStatus != InvoiceVoidStatus.Voided &&
               payment.AutoPayments != 1;
    }

    /// <summary>
    /// Runs the permission check, then the two-step add dialog. The confirmed payment is merged
    /// into a matching row or appended.
    /// </summary>
    private async Task OnAddPaymentClicked()
    {
        if (!await CanChangePaymentsAsync())
            return;

        RegisterInvoicePayment addedPayment = await ShowAddPaymentDialogAsync();
        if (addedPayment == null)
            return;

        // Payment methods are matched by exact ordinal string, so adding a method that is already
        // listed on a non-terminal row adds to that row instead of creating a second one. For
        // example, 10 more on an existing 20 row gives a single row of 30.
        RegisterInvoicePayment existingPayment = Payments.FirstOrDefault(payment => payment.AutoPayments == 0 && string.Equals(payment.PaymentMethod, addedPayment.PaymentMethod, StringComparison.Ordinal));
        if (existingPayment != null)
        {
            existingPayment.Amount = existingPayment.Amount + addedPayment.Amount;
        }
        else
        {
            // An appended payment is tied to the invoice's id, or to an empty string when the
            // invoice is missing.
            addedPayment.InvoiceId = Invoice?.Id ?? string.Empty;
            // A new list is built instead of calling Add on the old one, so the SList key in
            // BuildRenderTree changes.
            List<RegisterInvoicePayment> newPayments = new List<RegisterInvoicePayment>(Payments.Count + 1);
            newPayments.AddRange(Payments);
            newPayments.Add(addedPayment);
            Payments = newPayments;
        }

        await MarkChangedAsync();
    }

    /// <summary>
    /// Changes the given row in place after the dialog is confirmed. Cancelling the dialog leaves
    /// the row untouched.
    /// </summary>
    private async Task OnEditPaymentClicked(RegisterInvoicePayment payment)
    {
        if (!await CanChangePaymentsAsync())
            return;

        RegisterInvoicePayment editedPayment = await ShowEditPaymentDialogAsync(payment);
        if (editedPayment == null)
            return;

        // Computed before the fields are overwritten, since afterwards both sides would be equal.
        // A change only to PaymentMethodObj does not count as a change.
        bool hasChanges = payment.Amount != editedPayment.Amount ||
                          !string.Equals(payment.PaymentMethod, editedPayment.PaymentMethod, StringComparison.Ordinal);

        payment.Amount = editedPayment.Amount;
        payment.PaymentMethod = editedPayment.PaymentMethod;
        payment.PaymentMethodObj = editedPayment.PaymentMethodObj;

        if (hasChanges)
            await MarkChangedAsync();
    }

    /// <summary>
    /// Step one is the method selection with its default footer hidden. Step two holds the details
    /// with confirm and cancel. The dialog content receives the totals it needs to suggest or check
    /// the amount.
    /// </summary>
    private async Task<RegisterInvoicePayment> ShowAddPaymentDialogAsync()
    {
        SDialogUIState dialogState = new(CommonLoc);

        dialogState.AddStep(options =>
        {
            options.Title = Loc.GetRegisterPaymentMethodsMethod();
            options.HideDefaultFooterButtons = true;
            options.FinalClass = "flexible-dialog-content-sections s-value-selection-dialog-content";
        });

        dialogState.AddStep(options =>
        {
            options.Title = Loc.GetInvoicesEditPayment();
            options.FinalClass = "flexible-dialog-content-sections";
            options.AddConfirmCancelButton();
        });

        SDialogResult result = await FlexibleDialogService.Show<IssuedInvoiceAddPaymentDialogContentPortrait, SDialogUIState>(dialogState, parameters =>
        {
            parameters.Add("ViewModel", dialogState);
            parameters.Add("PaymentMethods", ViewModel.CodeTableCacheService.PaymentMethods);
            parameters.Add("TotalInvoiceValue", Invoice?.TotalAmount ?? decimal.Zero);
            parameters.Add("TotalPaymentValue", Invoice?.TotalPayment ?? decimal.Zero);
            // All current payments count here, because the new payment is not in the list yet.
            parameters.Add("AllOtherPaymentsSum", Payments.Sum(payment => payment.Amount ?? decimal.Zero));
            parameters.Add("Currency", ViewModel.Currency);
            parameters.Add("NumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
        });

        // Returns null on cancel, or when the dialog data is not a RegisterInvoicePayment.
        return result?.HasConfirmed == true ? result.Data as RegisterInvoicePayment : null;
    }

    /// <summary>
    /// The dialog is prefilled with the row's resolved payment method and the row itself, and it
    /// returns the confirmed result or null.
    /// </summary>
    private async Task<RegisterInvoicePayment> ShowEditPaymentDialogAsync(RegisterInvoicePayment itemToEdit)
    {
        IssuedInvoicePaymentDialogState state = CreatePaymentDialogState(ResolvePaymentMethod(itemToEdit), itemToEdit);

        SDialogResult result = await ShowPaymentDetailsDialogAsync(state);
        return result?.HasConfirmed == true ? result.Data as RegisterInvoicePayment : null;
    }

    /// <summary>
    /// The totals content and the edit content get the same state object, so both work on one set
    /// of values.
    /// </summary>
    private Task<SDialogResult> ShowPaymentDetailsDialogAsync(IssuedInvoicePaymentDialogState state)
    {
        return FlexibleDialogService.Show(contents =>
        {
            contents.Add<IssuedInvoicePaymentTotalsDialogContentPortrait>(parameters => parameters.Add("State", state));
            contents.Add<IssuedInvoiceEditPaymentDialogContentPortrait>(parameters => parameters.Add("State", state));
        }, options =>
        {
            options.Title = Loc.GetInvoicesEditPayment();
            options.AddConfirmCancelButton();
        });
    }

    /// <summary>
    /// With a row to edit, that row is left out of the other-payments total, matched by reference.
    /// For example, payments of 40 and 60 while editing the 60 give 40.
    /// </summary>
    private IssuedInvoicePaymentDialogState CreatePaymentDialogState(PaymentMethodDto paymentMethod, RegisterInvoicePayment itemToEdit = null)
    {
        decimal otherPaymentsTotal = itemToEdit == null
            ? Payments.Sum(payment => payment.Amount ?? decimal.Zero)
            : Payments.Where(payment => payment != itemToEdit).Sum(payment => payment.Amount ?? decimal.Zero);

        return new IssuedInvoicePaymentDialogState(paymentMethod, itemToEdit, Invoice?.TotalAmount ?? decimal.Zero, Invoice?.TotalPayment ?? decimal.Zero, otherPaymentsTotal, ViewModel.Currency, ViewModel.SummaryNumberOfDecimals);
    }

    /// <summary>
    /// Resolution order is the row's own method object, then a cached method whose Id equals
    /// PaymentMethod exactly, then a new DTO built from the row. The new DTO's Name can carry the
    /// POS suffix or be "-".
    /// </summary>
    private PaymentMethodDto ResolvePaymentMethod(RegisterInvoicePayment payment)
    {
        PaymentMethodDto paymentMethod = payment.PaymentMethodObj;
        if (paymentMethod == null)
        {
            paymentMethod = ViewModel.CodeTableCacheService.PaymentMethods.FirstOrDefault(method => string.Equals(method.Id, payment.PaymentMethod, StringComparison.Ordinal));
            if (paymentMethod == null)
            {
                paymentMethod = new PaymentMethodDto();
                paymentMethod.Id = payment.PaymentMethod;
                paymentMethod.Name = GetPaymentMethodName(payment);
            }
        }

        return paymentMethod;
    }

    /// <summary>
    /// Removes the row by reference into a new list. The removal is not confirmed with the user.
    /// </summary>
    private async Task OnDeletePaymentClicked(RegisterInvoicePayment payment)
    {
        if (!await CanChangePaymentsAsync())
            return;

        Payments = Payments.Where(existingPayment => existingPayment != payment).ToList();
        await MarkChangedAsync();
    }

    /// <summary>
    /// Every edit path checks this first. It shows a message box explaining each refusal and
    /// returns false without showing one when there is no invoice.
    /// </summary>
    private async Task<bool> CanChangePaymentsAsync()
    {
        if (Invoice == null)
            return false;

        // For Lithuania, payments can only change on the invoice's issue day. A null issue date
        // also fails, because null never equals today.
        if (ViewModel.Country == Country.LT && Invoice.IssueDateTime?.Date != DateTime.Today)
        {
            await ViewModel.DialogProxyService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                Loc.GetDeliveryNotesIssuedPaymentChangeError(),
                "OK");

            return false;
        }

        // Any value in RegisterSynced blocks changes, and the message names the register number.
        if (Invoice.RegisterSynced != null)
        {
            await ViewModel.DialogProxyService.ShowMessageBox(
                Loc.GetDeliveryNotesIssuedPayments(),
                Loc.GetDeliveryNotesIssuedPaymentsCannotBeEdited(Invoice.RegisterNumber),
                "OK");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Raises OnChanged before re-rendering, so the host can read the new CanSave. StateHasChanged
    /// goes through InvokeAsync to run on the renderer's context.
    /// </summary>
    private async Task MarkChangedAsync()
    {
        HasChanges = true;
        await OnChanged.InvokeAsync();
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns without doing anything unless CanSave holds. The finally block clears IsSaving and
    /// notifies the host on every path, including a cancelled reason dialog and a failed save.
    /// </summary>
    public async Task SaveChangesAsync()
    {
        if (!CanSave || Invoice == null)
            return;

        // Marked before any await, so the buttons are disabled and CanSave is false while the save
        // is in progress.
        IsSaving = true;
        await OnChanged.InvokeAsync();

        try
        {
            IssuedInvoiceChangeModel changeModel = new();
            if (ViewModel.ParameterLoader.CommonParameters?.AskPaymentChangeReason == true)
            {
                changeModel = await ViewModel.PosDialogService.GetChangeReasonDialog("O", true);
                // Cancelling the change-reason dialog ends the save with HasChanges still true.
                if (changeModel == null)
                    return;
            }

            RegisterInvoice invoiceToSave = ViewModel.Mapper.Map<RegisterInvoice>(Invoice);
            // The mapped invoice gets fresh payment DTOs built from the working list.
            invoiceToSave.Payments = Payments.Select(ToInvoicePaymentDto).ToList();
            if (ViewModel.Country == Country.LT)
            {
                // A Lithuanian invoice whose payments changed is marked not confirmed before it is
                // saved, and then fiscalized below.
                invoiceToSave.VATConfirmationStatus = FiscalizationState.NotConfirmed;
            }

            bool success = await ViewModel.SaveInvoice(invoiceToSave, changeModel);
            // On failure an error is shown and the in-memory invoice is left unchanged, so the
            // user can retry.
            if (!success)
            {
                await ViewModel.DialogProxyService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetDeliveryNotesIssuedPaymentChangeError(),
                    "OK");

                return;
            }

            // A separate set of DTOs is built, so the invoice in state and the saved copy hold
            // different lists.
            Invoice.Payments = Payments.Select(ToInvoicePaymentDto).ToList();
            Invoice.VATConfirmationStatus = invoiceToSave.VATConfirmationStatus;

            if (ViewModel.Country == Country.LT)
            {
                // A fiscalization that does not succeed only skips the EOR and ZOI update. The
                // save itself stands.
                var result = await ViewModel.FiscalService.FiscalizeInvoice(invoiceToSave, ViewModel.FailFiscalization);
                if (result?.IsOk == true)
                {
                    await ViewModel.UpdateEOR(invoiceToSave.Id, result.EOR, result.ZOI, requiresSync: true);
                }
            }

            // Sync is started and the unsynchronized and unfiscalized lists are refreshed after
            // every successful save, for any country.
            ViewModel.SyncInvoices();
            await ViewModel.RefreshUnsynchronizedInvoicesAsync();
            await ViewModel.RefreshUnfiscalizedInvoicesAsync();

            // Reached only after a full success path, which blocks saving again until a new edit.
            HasChanges = false;
        }
        finally
        {
            IsSaving = false;
            await OnChanged.InvokeAsync();
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Copies each field into a new DTO, but PaymentMethodObj is shared by reference.
    /// </summary>
    private static InvoicePaymentDto ToInvoicePaymentDto(RegisterInvoicePayment payment)
    {
        return new InvoicePaymentDto
        {
            Id = payment.Id,
            PaymentMethod = payment.PaymentMethod,
            PaymentMethodObj = payment.PaymentMethodObj,
            Amount = payment.Amount,
            InvoiceId = payment.InvoiceId,
            AutoPayments = payment.AutoPayments,
            TerminalId = payment.TerminalId,
            EcrId = payment.EcrId,
            TransactionId = payment.TransactionId,
            RefferenceId = payment.RefferenceId,
            CardNumber = payment.CardNumber
        };
    }
}
