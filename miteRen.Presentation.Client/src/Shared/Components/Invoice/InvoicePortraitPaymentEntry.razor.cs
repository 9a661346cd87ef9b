/*
 * Blazor component for entering the payments of a register invoice in portrait layout. It shows
 * the chosen payment type as a read-only button, the invoice total and the remaining amount, and
 * an input area that depends on SelectedPaymentMethod: one cash box, a list of card or other
 * methods with remainder buttons, or a POS terminal box. Entries go into the cascaded ViewModel's
 * PaymentMethodsModel, where the Payments dictionary is keyed by method id and Rows holds
 * RegisterInvoicePayment objects, and are mirrored into PaymentSummaryModel. The remaining amount
 * is Price minus the sum of Rows, and it caps card, other and POS entries. After committed changes
 * the component raises OnPaymentChanged and re-renders, and BlockInput disables input while a POS
 * terminal payment runs.
 */
using System.Globalization;
using System.Linq.Expressions;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.Utils;
using miteRen.Presentation.Client.Model.Register;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

using PaymentMethod = miteRen.Common.Enumerations.PaymentMethod;

/// <summary>
/// Builds its render tree by hand with fixed sequence numbers per call site, so Blazor's diffing
/// can match elements across renders; the per-method loop reuses the same numbers on each pass.
/// </summary>
public class InvoicePortraitPaymentEntry : ComponentBase
{
    /// <summary>
    /// Emitted as markup after the root div on each render; the nth-child(odd) rule centres a lone
    /// last payment-type button across both grid columns.
    /// </summary>
    private const string PaymentEntryStyle = """
        <style>
            .payment-total {
                font-size: 18px;
            }

            .payment-total-right {
                text-align: right;
                white-space: nowrap;
            }

            .payment-bold {
                font-weight: 500;
            }

            .payment-remaining-price {
                color: #0072BC;
            }

            .payment-type-buttons {
                display: grid;
                grid-template-columns: repeat(2, 120px);
                gap: 32px 12px;
                justify-content: center;
                margin-bottom: 32px;
            }

            .payment-type-buttons > .button-container-button:last-child:nth-child(odd),
            .payment-type-buttons > .button-container-button-selected:last-child:nth-child(odd) {
                grid-column: 1 / -1;
                justify-self: center;
            }

            .payment-entry-fields {
                flex: 1 1 auto;
                min-height: 0;
                overflow-y: auto;
                padding-top: 16px;
                width: 100%;
            }

            .portrait-payment-method-list {
                display: grid;
                grid-template-columns: max-content minmax(0, 1fr) 110px;
                align-items: center;
                column-gap: 12px;
                row-gap: 16px;
                width: 100%;
            }

            .portrait-payment-method-name {
                font-size: 16px;
                font-weight: 500;
                text-align: right;
                white-space: nowrap;
            }

            .portrait-payment-method-input {
                min-width: 0;
                width: 100%;
            }

            .portrait-remainder-button {
                flex: 0 0 auto;
                width: 110px;
                height: 35px;
                font-size: 14px;
                font-weight: 600;
            }

            .pos-terminal-payment-field {
                width: 100%;
            }

            .portrait-layout .portrait-content > .mainContainer {
                display: flex;
                flex-direction: column;
                height: 100%;
                min-height: 0;
                overflow: hidden;
            }

            .invoice-portrait-payment-entry {
                display: flex;
                flex-direction: column;
                height: 100%;
                min-height: 0;
                width: 100%;
            }
        </style>
        """;

    /// <summary>
    /// Must be non-null: every render path and handler dereferences it and its PaymentMethodsModel.
    /// </summary>
    [CascadingParameter] public RegisterInvoiceViewModel ViewModel { get; set; }
    /// <summary>
    /// Chooses the button and input area; a value outside the four handled cases renders an empty
    /// button area and an empty field container.
    /// </summary>
    [Parameter] public PaymentMethod SelectedPaymentMethod { get; set; }
    /// <summary>
    /// Raised after cash commits, after card or other field changes (including rejected ones),
    /// after remainder clicks and after a successful terminal payment.
    /// </summary>
    [Parameter] public EventCallback OnPaymentChanged { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }
    /// <summary>
    /// True only while a POS terminal payment is pending; it disables the card, other and POS
    /// inputs and makes OnRemainderClicked and OnTerminalValueConfirmed return early. The cash box
    /// has no Enabled binding.
    /// </summary>
    private bool BlockInput { get; set; } = false;

    /// <summary>
    /// Falls back to an empty list when the cache service is null; this and the filtered lists
    /// below are rebuilt on every access.
    /// </summary>
    private List<PaymentMethodDto> PaymentMethods =>
        ViewModel.CodeTableCacheService?.PaymentMethods ?? new List<PaymentMethodDto>();

    private List<PaymentMethodDto> CardPaymentMethods =>
        PaymentMethods.Where(paymentMethod => paymentMethod.Type == PaymentMethodType.Card).ToList();

    private List<PaymentMethodDto> OtherPaymentMethods =>
        PaymentMethods.Where(paymentMethod => paymentMethod.Type == PaymentMethodType.Other).ToList();

    /// <summary>
    /// Only Card and Other have a method list; any other selection yields an empty list.
    /// </summary>
    private List<PaymentMethodDto> SelectedPaymentMethods =>
        SelectedPaymentMethod switch
        {
            PaymentMethod.Card => CardPaymentMethods,
            PaymentMethod.Other => OtherPaymentMethods,
            _ => new List<PaymentMethodDto>()
        };

    /// <summary>
    /// The first method flagged IsCash; when none exists, cash entry does nothing except notify and
    /// re-render.
    /// </summary>
    private PaymentMethodDto CashPaymentMethod => PaymentMethods.FirstOrDefault(paymentMethod => paymentMethod.IsCash);

    /// <summary>
    /// Makes InitializePayments run once, on the first parameter set where the cache already has
    /// methods, which may be a later one if it was empty at first.
    /// </summary>
    private bool PaymentsInitialized { get; set; } = false;
    private bool PosTerminalValueInitialized { get; set; } = false;
    /// <summary>
    /// Held only in the component and not written into Payments; a payment appears in the models
    /// only when the terminal reports one.
    /// </summary>
    private decimal? PosTerminalPaymentValue { get; set; } = null;

    /// <summary>
    /// Maps a missing or zero cash entry to null so the box shows its placeholder; setting null
    /// stores 0. Example: Payments[cashId] = 0 reads as null, and setting 12.5 stores 12.5.
    /// </summary>
    private decimal? CashPaymentValue
    {
        get => CashPaymentMethod is not null &&
               ViewModel.PaymentMethodsModel.Payments.TryGetValue(CashPaymentMethod.Id, out var value) &&
               value != 0
            ? value
            : null;
        set
        {
            if (CashPaymentMethod is not null)
                ViewModel.PaymentMethodsModel.Payments[CashPaymentMethod.Id] = value ?? 0;
        }
    }

    /// <summary>
    /// Order is root div, type button area, totals card list, the entry fields wrapped in a
    /// CascadingValue of PaymentMethodsModel, then the style markup outside the root.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "invoice-portrait-payment-entry");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "payment-type-buttons");
        switch (SelectedPaymentMethod)
        {
            case PaymentMethod.Cash:
                // Each button call consumes five sequence numbers, sequence through sequence + 4,
                // so starting at 4, 9, 14 and 19 keeps the ranges apart.
                AddSelectedPaymentTypeButton(builder, 4, "_content/miteRen.Common.UI/images/cash.svg",
                    Loc.GetInvoicesCash());
                break;
            case PaymentMethod.Card:
                AddSelectedPaymentTypeButton(builder, 9, "_content/miteRen.Common.UI/images/card.svg",
                    Loc.GetInvoicesCard());
                break;
            case PaymentMethod.PosTerminal:
                AddSelectedPaymentTypeButton(builder, 14, "_content/miteRen.Common.UI/images/pos.svg",
                    Loc.GetInvoicesPosTerminal());
                break;
            case PaymentMethod.Other:
                AddSelectedPaymentTypeButton(builder, 19, "_content/miteRen.Common.UI/images/other.svg",
                    Loc.GetInvoicesOther());
                break;
        }
        builder.CloseElement();

        builder.OpenComponent<SCardList>(25);
        // RenderPaymentTotals uses sequences 27 to 45, which sit between this component's 26 and
        // the next block's 47.
        builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderPaymentTotals);
        builder.CloseComponent();

        builder.OpenComponent<CascadingValue<RegisterPaymentMethodsViewModel>>(47);
        builder.AddComponentParameter(48, "Value", ViewModel.PaymentMethodsModel);
        builder.AddComponentParameter(49, "ChildContent", (RenderFragment)RenderPaymentEntryFields);
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(102, PaymentEntryStyle);
    }

    /// <summary>
    /// Always selected and read-only, so it only displays the type chosen by the parent and cannot
    /// change it.
    /// </summary>
    private static void AddSelectedPaymentTypeButton(RenderTreeBuilder builder, int sequence, string imageUrl,
        string text)
    {
        builder.OpenComponent<SImageButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "Selected", true);
        builder.AddComponentParameter(sequence + 2, "ReadOnly", true);
        builder.AddComponentParameter(sequence + 3, "ImageUrl", imageUrl);
        builder.AddComponentParameter(sequence + 4, "Text", text);
        builder.CloseComponent();
    }

    /// <summary>
    /// Two left/right rows: the document total, where a null TotalAmount shows as 0.00, and the
    /// remaining amount from GetInputValue, each followed by the currency.
    /// </summary>
    private void RenderPaymentTotals(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SLeftRightContentCard>(27);
        builder.AddComponentParameter(28, "LeftContentClass", "payment-total");
        builder.AddComponentParameter(29, "RightContentClass", "payment-total payment-total-right");
        builder.AddAttribute(30, "LeftContent",
            (RenderFragment)(content => content.AddContent(31, Loc.GetInvoicesInvoiceForPayment())));
        builder.AddAttribute(32, "RightContent", (RenderFragment)(content =>
        {
            content.AddContent(33, ViewModel.Document.TotalAmount.GetValueOrDefault().ToString("0.00"));
            content.AddContent(34, " ");
            content.AddContent(35, ViewModel.Currency);
        }));
        builder.CloseComponent();

        builder.OpenComponent<SLeftRightContentCard>(37);
        builder.AddComponentParameter(38, "LeftContentClass", "payment-total payment-bold");
        builder.AddComponentParameter(39, "RightContentClass",
            "payment-total payment-total-right payment-bold payment-remaining-price");
        builder.AddAttribute(40, "LeftContent",
            (RenderFragment)(content => content.AddContent(41, Loc.GetRegisterPaymentMethodsRemainingPayment())));
        builder.AddAttribute(42, "RightContent", (RenderFragment)(content =>
        {
            content.AddContent(43, GetInputValue());
            content.AddContent(44, " ");
            content.AddContent(45, ViewModel.Currency);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The switch picks one of three input layouts; all sit inside a scrollable container.
    /// </summary>
    private void RenderPaymentEntryFields(RenderTreeBuilder builder)
    {
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "payment-entry-fields");

        switch (SelectedPaymentMethod)
        {
            case PaymentMethod.Cash:
                // Nullable box so an empty value shows the placeholder. Value, ValueChanged and
                // ValueExpression bind CashPaymentValue on every edit, while OnChange commits
                // through OnCashValueChanged, which validates and can write back the previous
                // amount.
                builder.OpenComponent<SNumericTextBox<decimal?>>(52);
                builder.AddComponentParameter(53, "Arrows", false);
                builder.AddComponentParameter(54, "Format", "0.00 " + ViewModel.Currency);
                builder.AddComponentParameter(55, "Placeholder", Loc.GetRegisterPaymentMethodsReceivedAmount());
                builder.AddComponentParameter(56, "OnChange",
                    EventCallback.Factory.Create<object>(this, OnCashValueChanged));
                builder.AddComponentParameter(57, "Value", CashPaymentValue);
                builder.AddComponentParameter(58, "ValueChanged",
                    EventCallback.Factory.Create<decimal?>(this, value => CashPaymentValue = value));
                builder.AddComponentParameter(59, "ValueExpression",
                    (Expression<Func<decimal?>>)(() => CashPaymentValue));
                builder.CloseComponent();
                break;

            case PaymentMethod.Card:
            case PaymentMethod.Other:
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "portrait-payment-method-list");
                // One row per method of the selected type: name, amount box and remainder button.
                // Each lambda captures its own paymentMethod, since a foreach variable is fresh
                // per iteration.
                foreach (var paymentMethod in SelectedPaymentMethods)
                {
                    builder.OpenElement(62, "span");
                    builder.AddAttribute(63, "class", "portrait-payment-method-name");
                    builder.AddContent(64, paymentMethod.Name);
                    builder.CloseElement();

                    builder.OpenElement(66, "div");
                    builder.AddAttribute(67, "class", "portrait-payment-method-input");
                    builder.OpenComponent<SNumericTextBox<decimal>>(68);
                    // Shows the Payments entry, 0 when missing. ValueChanged writes only the
                    // dictionary; Rows and the summary change when OnChange reaches
                    // OnPaymentFieldChanged.
                    builder.AddComponentParameter(69, "Value", GetPaymentValue(paymentMethod));
                    builder.AddComponentParameter(70, "ValueChanged",
                        EventCallback.Factory.Create<decimal>(this,
                            value => OnPaymentValueBoundChanged(paymentMethod, value)));
                    builder.AddComponentParameter(71, "Arrows", false);
                    builder.AddComponentParameter(72, "Step", 0.01m);
                    builder.AddComponentParameter(73, "Decimals", 2);
                    builder.AddComponentParameter(74, "Format", "0.00 " + ViewModel.Currency);
                    builder.AddComponentParameter(75, "Enabled", !BlockInput);
                    builder.AddComponentParameter(76, "OnChange",
                        EventCallback.Factory.Create<object>(this,
                            value => OnPaymentFieldChanged(paymentMethod, value)));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenComponent<SButtonBase>(78);
                    builder.AddComponentParameter(79, "Class", "portrait-remainder-button");
                    builder.AddComponentParameter(80, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRemainderClicked(paymentMethod)));
                    builder.AddComponentParameter(81, "Enabled", !BlockInput);
                    builder.AddAttribute(82, "ChildContent",
                        (RenderFragment)(content => content.AddContent(83, Loc.GetInvoicesRemainder())));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                break;

            case PaymentMethod.PosTerminal:
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "pos-terminal-payment-field");
                builder.OpenComponent<SNumericTextBox<decimal?>>(86);
                builder.AddComponentParameter(87, "Id", "PosTerminalTextBox");
                builder.AddComponentParameter(88, "Arrows", false);
                builder.AddComponentParameter(89, "Step", (decimal?)0.01m);
                builder.AddComponentParameter(90, "Decimals", 2);
                builder.AddComponentParameter(91, "Format", "0.00 " + ViewModel.Currency);
                // Bounds the box to 0 through the remaining amount; OnTerminalValueConfirmed
                // checks the same bounds again before charging.
                builder.AddComponentParameter(92, "Max", (decimal?)GetInputValueDecimal());
                builder.AddComponentParameter(93, "Min", (decimal?)0m);
                builder.AddComponentParameter(94, "Width", "100%");
                builder.AddComponentParameter(95, "Enabled", !BlockInput);
                builder.AddComponentParameter(96, "Placeholder", Loc.GetRegisterPaymentMethodsReceivedAmount());
                builder.AddComponentParameter(97, "OnChange",
                    EventCallback.Factory.Create<object>(this, OnPosTerminalValueChanged));
                builder.AddComponentParameter(98, "Value", PosTerminalPaymentValue);
                builder.AddComponentParameter(99, "ValueChanged",
                    EventCallback.Factory.Create<decimal?>(this, value => PosTerminalPaymentValue = value));
                builder.AddComponentParameter(100, "ValueExpression",
                    (Expression<Func<decimal?>>)(() => PosTerminalPaymentValue));
                builder.CloseComponent();
                builder.CloseElement();
                break;
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Seeds the payment dictionary once and resets the POS box whenever POS becomes the selected
    /// type.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        if (!PaymentsInitialized && PaymentMethods.Count > 0)
        {
            ViewModel.PaymentMethodsModel.InitializePayments(PaymentMethods);
            PaymentsInitialized = true;
        }

        // Clears the POS box on entry to POS, and the else branch clears the flag on leaving.
        // Example: POS, then Cash, then POS clears the value again on the second entry.
        if (SelectedPaymentMethod == PaymentMethod.PosTerminal && !PosTerminalValueInitialized)
        {
            PosTerminalPaymentValue = null;
            PosTerminalValueInitialized = true;
        }
        else if (SelectedPaymentMethod != PaymentMethod.PosTerminal)
        {
            PosTerminalValueInitialized = false;
        }
    }

    private string GetInputValue() => GetInputValueDecimal().ToString("0.00");

    /// <summary>
    /// Remaining is Price minus the sum of row amounts, clamped toward zero by the sign of Price.
    /// Example: Price 100 with rows 30 and 80 gives -10, returned as 0; Price -50 with a row of -20
    /// gives -30; Price 0 always gives 0. Values typed into Payments but not yet in Rows do not
    /// count.
    /// </summary>
    private decimal GetInputValueDecimal()
    {
        var remaining = ViewModel.PaymentMethodsModel.Price -
                        ViewModel.PaymentMethodsModel.Rows.Sum(row => row.Amount ?? 0);

        if (ViewModel.PaymentMethodsModel.Price > 0)
            return Math.Max(remaining, 0);
        if (ViewModel.PaymentMethodsModel.Price < 0)
            return Math.Min(remaining, 0);

        return 0;
    }

    /// <summary>
    /// Commits a cash entry. Every exit, including the early returns, passes through the finally
    /// block, which clears BlockInput, notifies the parent and re-renders.
    /// </summary>
    private async Task OnCashValueChanged(object value)
    {
        try
        {
            var parsedValue = value is decimal decimalValue
                ? decimalValue
                : Convert.ToDecimal(value, CultureInfo.CurrentCulture);

            if (CashPaymentMethod is null)
            {
                return;
            }

            var payment = FindPayment(CashPaymentMethod);
            var previousValue = payment?.Amount ?? 0;

            // A sign opposite to Price is rejected and the box goes back to the committed row
            // amount.
            if (HasInvalidPaymentSign(parsedValue))
            {
                CashPaymentValue = previousValue;
                return;
            }

            // Zero removes the cash row from both models; the bound setter has already stored 0 in
            // Payments.
            if (parsedValue == 0)
            {
                if (payment is not null)
                {
                    ViewModel.PaymentMethodsModel.Rows.Remove(payment);
                    RemoveFromPaymentSummary(payment);
                }
            }
            else
            {
                // The amount is not capped by the remaining amount here; the limits are the sign
                // check and CanAcceptCash, which also gets whether the document's legal person has
                // a VAT number.
                var cashResult = await ViewModel.CanAcceptCash(parsedValue,
                    !string.IsNullOrEmpty(ViewModel.Document?.LegalPerson?.VatNumber));
                if (!cashResult)
                {
                    CashPaymentValue = previousValue;
                } else
                {
                    if (payment is null)
                    {
                        payment = CreatePayment(CashPaymentMethod, parsedValue);
                        ViewModel.PaymentMethodsModel.Rows.Add(payment);
                    }
                    else
                    {
                        payment.Amount = parsedValue;
                    }

                    // Keeps the dictionary in step with the row and mirrors the row into the
                    // summary.
                    ViewModel.PaymentMethodsModel.Payments[CashPaymentMethod.Id] = parsedValue;
                    AddOrUpdatePaymentSummary(payment);
                }
            }
        }
        finally
        {
            BlockInput = false;
            await OnPaymentChanged.InvokeAsync();
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Returns 0 for a method with no dictionary entry.
    /// </summary>
    private decimal GetPaymentValue(PaymentMethodDto paymentMethod) =>
        ViewModel.PaymentMethodsModel.Payments.TryGetValue(paymentMethod.Id, out var value) ? value : 0;

    /// <summary>
    /// Only mirrors typing into the dictionary; validation and row changes wait for OnChange.
    /// </summary>
    private Task OnPaymentValueBoundChanged(PaymentMethodDto paymentMethod, decimal value)
    {
        ViewModel.PaymentMethodsModel.Payments[paymentMethod.Id] = value;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Reads the committed amount from Rows, not from the dictionary, so it still holds the last
    /// accepted value while the user is typing.
    /// </summary>
    private decimal GetExistingPaymentValue(PaymentMethodDto paymentMethod) =>
        FindPayment(paymentMethod)?.Amount ?? 0;

    /// <summary>
    /// Each rejection path writes the committed amount back into Payments so the box reverts.
    /// </summary>
    private async Task OnPaymentFieldChanged(PaymentMethodDto paymentMethod, object value)
    {
        if (!TryConvertToDecimal(value, out var parsedValue))
        {
            ViewModel.PaymentMethodsModel.Payments[paymentMethod.Id] = GetExistingPaymentValue(paymentMethod);
            await OnPaymentChanged.InvokeAsync();
            await InvokeAsync(StateHasChanged);

            return;
        }

        var previousValue = GetExistingPaymentValue(paymentMethod);
        // The method's own committed amount is already part of the paid sum, so it is added back.
        // Example: Price 100, card row 40, other row 30 gives remaining 30 and a card maximum of
        // 70; entering 80 reverts the card box to 40.
        var maxValue = GetInputValueDecimal() + previousValue;

        // && binds tighter than ||. For a negative Price the limit flips, so a value more negative
        // than maxValue is rejected.
        if (ViewModel.PaymentMethodsModel.Price > 0 && parsedValue > maxValue ||
            ViewModel.PaymentMethodsModel.Price < 0 && parsedValue < maxValue)
        {
            ViewModel.PaymentMethodsModel.Payments[paymentMethod.Id] = previousValue;
            await OnPaymentChanged.InvokeAsync();
            await InvokeAsync(StateHasChanged);

            return;
        }

        // Returns false only for a wrong sign, in which case the previous amount is restored.
        var result = await OnPaymentValueChanged((paymentMethod, parsedValue));
        if (!result)
        {
            ViewModel.PaymentMethodsModel.Payments[paymentMethod.Id] = previousValue;
            await InvokeAsync(StateHasChanged);
        }

        await OnPaymentChanged.InvokeAsync();
    }

    /// <summary>
    /// Fills this method with everything still due, so the remaining amount becomes 0. Example:
    /// Price 100, card row 40, other row 30: clicking the card button commits 40 + 30 = 70 to card.
    /// </summary>
    private async Task OnRemainderClicked(PaymentMethodDto paymentMethod)
    {
        if (BlockInput) return;

        var previousValue = GetExistingPaymentValue(paymentMethod);
        var value = previousValue + GetInputValueDecimal();
        var result = await OnPaymentValueChanged((paymentMethod, value));
        if (!result)
        {
            ViewModel.PaymentMethodsModel.Payments[paymentMethod.Id] = previousValue;
            await InvokeAsync(StateHasChanged);
        }

        await OnPaymentChanged.InvokeAsync();
    }

    /// <summary>
    /// Decimals pass through unchanged and other values are converted with the current culture;
    /// format, cast and overflow failures return false with result 0.
    /// </summary>
    private static bool TryConvertToDecimal(object value, out decimal result)
    {
        try
        {
            result = value is decimal decimalValue
                ? decimalValue
                : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            return true;
        }
        catch (FormatException)
        {
            result = 0;
            return false;
        }
        catch (InvalidCastException)
        {
            result = 0;
            return false;
        }
        catch (OverflowException)
        {
            result = 0;
            return false;
        }
    }

    /// <summary>
    /// Only FormatException is caught here; a parsed value goes on to the terminal confirmation.
    /// </summary>
    private Task OnPosTerminalValueChanged(object value)
    {
        decimal parsedValue;
        try
        {
            parsedValue = value is decimal decimalValue
                ? decimalValue
                : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
        }
        catch (FormatException)
        {
            return Task.CompletedTask;
        }

        return OnTerminalValueConfirmed(parsedValue);
    }
    
    /// <summary>
    /// Rejects input while blocked, below 0 or above the remaining amount, and rejects 0 unless
    /// Price is also 0. Example: with Price 0 the remaining amount is 0, so 0 passes.
    /// </summary>
    private async Task OnTerminalValueConfirmed(decimal value)
    {
        if (BlockInput || value < 0 || value > GetInputValueDecimal())
            return;

        if (value == 0 && ViewModel.PaymentMethodsModel.Price != 0)
            return;

        // Blocks and re-renders before the terminal call so the fields are disabled while it is in
        // progress.
        BlockInput = true;
        await InvokeAsync(StateHasChanged);

        try
        {
            // The callbacks are marshalled onto the component's dispatcher through InvokeAsync,
            // and their tasks are discarded. Until one of the first two callbacks runs or the call
            // throws, BlockInput stays true.
            await ViewModel.InitializePosTerminalPayment(value, payment =>
            {
                _ = InvokeAsync(async () =>
                {
                    // Stores the terminal-reported payment, clears and unblocks the box, and
                    // notifies the parent.
                    AddPayment(payment);
                    PosTerminalPaymentValue = null;
                    BlockInput = false;
                    await OnPaymentChanged.InvokeAsync();
                    await InvokeAsync(StateHasChanged);
                });
            }, () =>
            {
                // This callback only clears the box and unblocks it; no payment is added.
                _ = InvokeAsync(async () =>
                {
                    PosTerminalPaymentValue = null;
                    BlockInput = false;
                    await InvokeAsync(StateHasChanged);
                });
            }, () => Task.CompletedTask);
        }
        catch
        {
            // If starting the terminal payment throws, input is unblocked and the box cleared so
            // the user can try again.
            PosTerminalPaymentValue = null;
            BlockInput = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Item1 is the method and Item2 the amount. Zero clears the dictionary entry and removes any
    /// row and its summary entry. Otherwise the row is created or updated, the dictionary synced
    /// and the summary mirrored. Returns false only for a wrong sign.
    /// </summary>
    private async Task<bool> OnPaymentValueChanged((PaymentMethodDto, decimal) payment)
    {
        if (HasInvalidPaymentSign(payment.Item2))
        {
            return false;
        }
        
        var existingPayment = FindPayment(payment.Item1);
        if (payment.Item2 == 0)
        {
            ViewModel.PaymentMethodsModel.Payments[payment.Item1.Id] = 0;
            if (existingPayment is not null)
            {
                ViewModel.PaymentMethodsModel.Rows.Remove(existingPayment);
                RemoveFromPaymentSummary(existingPayment);
            }

            return true;
        }

        if (existingPayment is null)
        {
            existingPayment = CreatePayment(payment.Item1, payment.Item2);
            ViewModel.PaymentMethodsModel.Rows.Add(existingPayment);
        }
        else
        {
            existingPayment.Amount = payment.Item2;
        }

        ViewModel.PaymentMethodsModel.Payments[payment.Item1.Id] = payment.Item2;
        AddOrUpdatePaymentSummary(existingPayment);
        await InvokeAsync(StateHasChanged);

        return true;
    }

    /// <summary>
    /// Always appends, so a second terminal payment for the same method adds a second row;
    /// FindPayment then returns the earlier one. The dictionary is updated only when PaymentMethod
    /// is set.
    /// </summary>
    private void AddPayment(RegisterInvoicePayment payment)
    {
        if (string.IsNullOrEmpty(payment.InvoiceId))
            payment.InvoiceId = ViewModel.Document.Id;

        ViewModel.PaymentMethodsModel.Rows.Add(payment);
        ViewModel.PaymentSummaryModel.AddRow(payment);

        if (!string.IsNullOrEmpty(payment.PaymentMethod))
            ViewModel.PaymentMethodsModel.Payments[payment.PaymentMethod] = payment.Amount ?? 0;
    }

    /// <summary>
    /// Each created row gets a new id from GuidHelper and points at the current document.
    /// </summary>
    private RegisterInvoicePayment CreatePayment(PaymentMethodDto paymentMethod, decimal value) =>
        new RegisterInvoicePayment
        {
            Id = GuidHelper.GetUUID(),
            InvoiceId = ViewModel.Document.Id,
            Amount = value,
            PaymentMethod = paymentMethod.Id,
            PaymentMethodObj = paymentMethod
        };

    /// <summary>
    /// Matches on either the method object's id or the PaymentMethod string, ordinally, and returns
    /// the first matching row or null.
    /// </summary>
    private RegisterInvoicePayment FindPayment(PaymentMethodDto paymentMethod) =>
        ViewModel.PaymentMethodsModel.Rows.FirstOrDefault(payment =>
            string.Equals(payment.PaymentMethodObj?.Id, paymentMethod.Id, StringComparison.Ordinal) ||
            string.Equals(payment.PaymentMethod, paymentMethod.Id, StringComparison.Ordinal));

    /// <summary>
    /// Matches a summary row by reference, by Id, or by method object id. Two null method objects
    /// compare equal here, so a payment without PaymentMethodObj matches the first summary row that
    /// also lacks one. When the match is the same instance there is nothing to copy.
    /// </summary>
    private void AddOrUpdatePaymentSummary(RegisterInvoicePayment payment)
    {
        var existingPayment = ViewModel.PaymentSummaryModel.Rows.FirstOrDefault(summaryPayment =>
            ReferenceEquals(summaryPayment, payment) ||
            summaryPayment.Id == payment.Id ||
            string.Equals(summaryPayment.PaymentMethodObj?.Id, payment.PaymentMethodObj?.Id,
                StringComparison.Ordinal));

        if (existingPayment is null)
        {
            ViewModel.PaymentSummaryModel.AddRow(payment);
            return;
        }

        if (!ReferenceEquals(existingPayment, payment))
        {
            existingPayment.Amount = payment.Amount;
            existingPayment.PaymentMethod = payment.PaymentMethod;
            existingPayment.PaymentMethodObj = payment.PaymentMethodObj;
        }
    }

    /// <summary>
    /// Uses the same matching as AddOrUpdatePaymentSummary and removes at most one row.
    /// </summary>
    private void RemoveFromPaymentSummary(RegisterInvoicePayment payment)
    {
        var existingPayment = ViewModel.PaymentSummaryModel.Rows.FirstOrDefault(summaryPayment =>
            ReferenceEquals(summaryPayment, payment) ||
            summaryPayment.Id == payment.Id ||
            string.Equals(summaryPayment.PaymentMethodObj?.Id, payment.PaymentMethodObj?.Id,
                StringComparison.Ordinal));

        if (existingPayment is not null)
            ViewModel.PaymentSummaryModel.RemoveRow(existingPayment);
    }

    /// <summary>
    /// A positive Price rejects negatives and a negative Price rejects positives; Price 0 accepts
    /// either sign. Example: Price -50 with value 10 is invalid.
    /// </summary>
    private bool HasInvalidPaymentSign(decimal value) =>
        (ViewModel.PaymentMethodsModel.Price > 0 && value < 0) ||
        (ViewModel.PaymentMethodsModel.Price < 0 && value > 0);
}
