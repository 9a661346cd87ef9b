/*
 * Drives a register's payment screen. It shows the amount still owed and one entry panel for cash,
 * card, POS terminal or other methods, and turns confirmed entries into payment rows on the view
 * model. The remaining amount is Price minus the sum of row amounts, clamped toward zero on
 * Price's side. Handlers recompute it after changing rows to decide whether to raise
 * OnFinishPayments or move the user to the next method. Each selection change goes out through
 * SelectedPaymentMethodChanged, and the button container is told to follow when a handler switches
 * method. BlockInput is raised while a confirm is processed and handed to the panels with a change
 * callback. Parents call ReloadPayments, RefreshMaxPayment, InsertPayment and FocusPaymentMethod
 * on a component reference to push outside changes into the panels.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Utils;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// The markup is built by hand in BuildRenderTree, so every element, parameter and style rule of
/// the screen lives in that one method.
/// </summary>
public class RegisterPaymentMethods : ComponentBase
{
    /// <summary>
    /// Holds Price and the payment Rows that every handler reads and edits. It is cascaded to the
    /// panels, and OnInitialized replaces a null value with an empty model.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RegisterPaymentMethodsViewModel ViewModel { get; set; } = default!;

    /// <summary>
    /// Appended after the remaining amount in the header and passed to each panel for its own
    /// display.
    /// </summary>
    [Parameter]
    public string Currency { get; set; } = "€";

    /// <summary>
    /// Every method the screen may offer. Card and Other panels receive the subsets filtered by
    /// Type, and the first entry with IsCash becomes the cash method.
    /// </summary>
    [Parameter]
    public List<PaymentMethodDto> PaymentMethods { get; set; } = new List<PaymentMethodDto>();

    /// <summary>
    /// Written into the style block as the height of PaymentContent, so it must be a valid CSS
    /// length expression.
    /// </summary>
    [Parameter]
    public string Height { get; set; } = "calc(90vh / var(--zoom))";

    /// <summary>
    /// Chooses which panel is rendered; null renders none. Handlers overwrite it locally and then
    /// report it through SelectedPaymentMethodChanged so a two-way binding in the parent stays in
    /// step.
    /// </summary>
    [Parameter]
    public miteRen.Common.Enumerations.PaymentMethod? SelectedPaymentMethod { get; set; }

    [Parameter]
    public bool ShowPOSTerminal { get; set; }

    [Parameter]
    public PosInputMode InputMode { get; set; }

    /// <summary>
    /// Limit on the number of rows. The default int.MaxValue means no limit. Once Rows reaches it,
    /// the POS button is hidden and the auto-advance after cash goes to Card instead of the
    /// terminal.
    /// </summary>
    [Parameter]
    public int MaxPaymentMethods { get; set; } = int.MaxValue;

    /// <summary>
    /// Raised after a row is created or its amount changed, and also after the terminal callback
    /// adds a row.
    /// </summary>
    [Parameter]
    public EventCallback<RegisterInvoicePayment> OnPaymentEntered { get; set; }

    /// <summary>
    /// Raised only when a card or other amount is set to zero and its row is removed.
    /// </summary>
    [Parameter]
    public EventCallback<RegisterInvoicePayment> OnPaymentDeleted { get; set; }

    /// <summary>
    /// Receives the dictionary built by ViewModel.CreatePaymentsDictionary once nothing remains to
    /// be paid, or when the card panel confirms.
    /// </summary>
    [Parameter]
    public EventCallback<Dictionary<PaymentMethodDto, InvoicePaymentDto>> OnFinishPayments { get; set; }

    [Parameter]
    public EventCallback<miteRen.Common.Enumerations.PaymentMethod?> SelectedPaymentMethodChanged { get; set; }

    /// <summary>
    /// Copied only into cash rows created by AddCashPayment.
    /// </summary>
    [Parameter]
    public string InvoiceId { get; set; } = string.Empty;

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is null before the first render;
    /// every call checks it first.
    /// </summary>
    private PaymentMethodButtonContainer? PaymentMethodButtonContainer { get; set; }

    /// <summary>
    /// Like the other panel references, this is set only once that panel has rendered, despite the
    /// non-null declaration, which is why the callers guard against null.
    /// </summary>
    private CashPaymentMethod CashPaymentMethod { get; set; } = default!;

    private CardPaymentMethod CardPaymentMethod { get; set; } = default!;

    private OtherPaymentMethod OtherPaymentMethod { get; set; } = default!;

    private PosTerminalPaymentMethod TerminalPaymentMethod { get; set; } = default!;

    private bool[] CardSelected = Array.Empty<bool>();

    /// <summary>
    /// Raised at the start of each confirm handler and cleared on each of their exits. Panels
    /// receive it and may change it through BlockInputChanged.
    /// </summary>
    private bool BlockInput { get; set; }

#nullable disable
    /// <summary>
    /// Only DisableAutomaticPaymentFinish is read here. When it is on, a cash entry that settles
    /// the bill under the conditions in OnCashValueConfirmed leaves the screen open with a zero
    /// input instead of finishing.
    /// </summary>
    [Inject]
    private ICommonParametersLoader ParameterLoader { get; set; }

    /// <summary>
    /// Used only to show an exception raised inside the terminal success callback.
    /// </summary>
    [Inject]
    private ISDialogService DialogService { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Inject]
    private IPosInputModeService InputService { get; set; }

    [Inject]
    private IPaymentMethodService paymentService { get; set; }

    /// <summary>
    /// Called with the terminal amount, a callback that receives the resulting row, and a second
    /// callback that only clears BlockInput and ends the terminal transaction. The caller returns
    /// right after it, so BlockInput stays raised until one of the two callbacks runs.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Action<decimal, Action<RegisterInvoicePayment>, Action> OnInitializePosTerminalPayment { get; set; }

    /// <summary>
    /// Forwarded only as the second argument of CanAcceptCash.
    /// </summary>
    [Parameter]
    public bool IsLegalPerson { get; set; }

    /// <summary>
    /// Consulted before a cash amount is stored; false aborts the entry and clears BlockInput. For
    /// an existing cash row in OnCashValueConfirmed it receives the row's new total, not just the
    /// increment.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Func<decimal, bool, Task<bool>> CanAcceptCash { get; set; }

    /// <summary>
    /// When Cash is preselected, the cash method is resolved here so the first confirm can match
    /// and create cash rows.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (SelectedPaymentMethod == miteRen.Common.Enumerations.PaymentMethod.Cash)
        {
            SelectedMethod = PaymentMethods.Where(f => f.IsCash).FirstOrDefault();
        }
        CardSelected = new bool[PaymentMethods.Count];
        // The render and handlers read ViewModel.Rows and Price directly, so an empty model is
        // substituted for a missing one.
        ViewModel ??= new RegisterPaymentMethodsViewModel();
    }

    /// <summary>
    /// The cash PaymentMethodDto used to match and create cash rows. It is set when Cash is chosen
    /// or lazily by AddCashPayment, and it stays null if no method has IsCash.
    /// </summary>
    PaymentMethodDto SelectedMethod;
#nullable restore

    /// <summary>
    /// Blazor's diff matches frames by these sequence numbers, so each must stay unique and tied to
    /// its source position. That includes the switch, where only one branch emits frames per
    /// render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScreenCenter>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(centerBuilder =>
        {
            centerBuilder.OpenComponent<CascadingValue<RegisterPaymentMethodsViewModel>>(2);
            centerBuilder.AddComponentParameter(3, "Value", ViewModel);
            centerBuilder.AddComponentParameter(4, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(5, "div");
                contentBuilder.AddAttribute(6, "class", "PaymentContent");
                contentBuilder.AddMarkupContent(7, "<div class=\"payment-spacer\"></div>\r\n            ");
                contentBuilder.OpenElement(8, "div");
                contentBuilder.AddAttribute(9, "class", "payment-top");
                contentBuilder.OpenComponent<PaymentMethodButtonContainer>(10);
                contentBuilder.AddComponentParameter(11, "PaymentMethod", SelectedPaymentMethod);
                contentBuilder.AddComponentParameter(12, "OnPaymentMethodSelected", EventCallback.Factory.Create<miteRen.Common.Enumerations.PaymentMethod>(this, OnPaymentMethodSelected));
                // The POS button is offered only while another row may be added; with
                // MaxPaymentMethods 2 and two rows, false is passed.
                contentBuilder.AddComponentParameter(13, "ShowPOSTerminal", ShowPOSTerminal && ViewModel.Rows.Count() < MaxPaymentMethods);
                // Relies on enum ordering: any method whose Type compares above Card counts, not
                // only Other.
                contentBuilder.AddComponentParameter(14, "ShowOther", PaymentMethods.Any(f => f.Type > PaymentMethodType.Card));
                contentBuilder.AddComponentReferenceCapture(15, component => PaymentMethodButtonContainer = (PaymentMethodButtonContainer)component);
                contentBuilder.CloseComponent();
                contentBuilder.AddMarkupContent(16, "\r\n\r\n                ");
                contentBuilder.OpenElement(17, "div");
                contentBuilder.AddMarkupContent(18, "<div class=\"payment-vertical-spacer\"></div>\r\n                    ");
                contentBuilder.OpenElement(19, "center");
                contentBuilder.OpenElement(20, "span");
                contentBuilder.AddAttribute(21, "class", "RemainingText");
                contentBuilder.AddContent(22, Loc.GetInvoicesRemainingPayment());
                contentBuilder.CloseElement();
                contentBuilder.AddContent(23, " ");
                contentBuilder.OpenElement(24, "span");
                contentBuilder.AddAttribute(25, "class", "RemainingValue");
                // Shows the clamped remainder with two decimals and the currency, for example
                // "20.00 €" when Price is 100 and rows sum to 80.
                contentBuilder.AddContent(26, GetInputValue() + " " + Currency);
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(27, "\r\n\r\n            ");
                contentBuilder.OpenElement(28, "div");
                contentBuilder.AddAttribute(29, "class", "payment-bottom");
                // Exactly one panel is rendered for the current selection; a null selection leaves
                // payment-bottom empty.
                switch (SelectedPaymentMethod)
                {
                    case miteRen.Common.Enumerations.PaymentMethod.Cash:
                        contentBuilder.OpenComponent<CashPaymentMethod>(30);
                        contentBuilder.AddComponentParameter(31, "Currency", Currency);
                        contentBuilder.AddComponentParameter(32, "InputMode", InputMode);
                        contentBuilder.AddComponentParameter(33, "InputValue", GetInputValue());
                        // MaxValue is the signed remainder, so it is negative when Price is below
                        // zero.
                        contentBuilder.AddComponentParameter(34, "MaxValue", GetInputValueDecimal());
                        contentBuilder.AddComponentParameter(35, "OnValueConfirmed", EventCallback.Factory.Create<decimal>(this, OnCashValueConfirmed));
                        contentBuilder.AddComponentParameter(36, "MaxPaymentMethods", MaxPaymentMethods);
                        contentBuilder.AddComponentParameter(37, "TotalValue", ViewModel.Price);
                        contentBuilder.AddComponentParameter(38, "BlockInput", BlockInput);
                        // Together with the BlockInput parameter this forms a two-way binding,
                        // letting the panel block or release input itself.
                        contentBuilder.AddComponentParameter(39, "BlockInputChanged", EventCallback.Factory.Create<bool>(this, value => BlockInput = value));
                        contentBuilder.AddComponentReferenceCapture(40, component => CashPaymentMethod = (CashPaymentMethod)component);
                        contentBuilder.CloseComponent();
                        break;
                    case miteRen.Common.Enumerations.PaymentMethod.Card:
                    {
                        // The card panel sees only Card-type methods, each of which gets its own
                        // row through OnCardValueChanged.
                        var cardMethods = PaymentMethods.Where(f => f.Type == PaymentMethodType.Card).ToList();
                        contentBuilder.OpenComponent<CardPaymentMethod>(41);
                        contentBuilder.AddComponentParameter(42, "Currency", Currency);
                        contentBuilder.AddComponentParameter(43, "InputMode", InputMode);
                        contentBuilder.AddComponentParameter(44, "InputValue", GetInputValue());
                        contentBuilder.AddComponentParameter(45, "MaxValue", GetInputValueDecimal());
                        contentBuilder.AddComponentParameter(46, "MaxPaymentMethods", MaxPaymentMethods);
                        contentBuilder.AddComponentParameter(47, "PaymentMethods", cardMethods);
                        // A plain Func rather than an EventCallback, so the panel awaits the bool
                        // answer and the call itself does not trigger a re-render here.
                        contentBuilder.AddComponentParameter(48, "OnValueChanged", (Func<(PaymentMethodDto, decimal), Task<bool>>)OnCardValueChanged);
                        contentBuilder.AddComponentParameter(49, "OnValueConfirmed", EventCallback.Factory.Create<Dictionary<PaymentMethodDto, decimal>>(this, OnCardValueConfirmed));
                        contentBuilder.AddComponentParameter(50, "TotalValue", ViewModel.Price);
                        contentBuilder.AddComponentParameter(51, "BlockInput", BlockInput);
                        contentBuilder.AddComponentParameter(52, "BlockInputChanged", EventCallback.Factory.Create<bool>(this, value => BlockInput = value));
                        contentBuilder.AddComponentReferenceCapture(53, component => CardPaymentMethod = (CardPaymentMethod)component);
                        contentBuilder.CloseComponent();
                        break;
                    }
                    case miteRen.Common.Enumerations.PaymentMethod.PosTerminal:
                        contentBuilder.OpenComponent<PosTerminalPaymentMethod>(54);
                        contentBuilder.AddComponentParameter(55, "Currency", Currency);
                        contentBuilder.AddComponentParameter(56, "InputMode", InputMode);
                        contentBuilder.AddComponentParameter(57, "InputValue", GetInputValue());
                        contentBuilder.AddComponentParameter(58, "MaxPaymentMethods", MaxPaymentMethods);
                        contentBuilder.AddComponentParameter(59, "MaxValue", GetInputValueDecimal());
                        // The terminal panel passes its own onTransactionFinished callback, which
                        // this component invokes once the terminal flow ends either way.
                        contentBuilder.AddComponentParameter(60, "OnValueConfirmed", new Func<decimal, EventCallback, Task>(OnTerminalValueConfirmed));
                        contentBuilder.AddComponentParameter(61, "TotalValue", ViewModel.Price);
                        contentBuilder.AddComponentParameter(62, "BlockInput", BlockInput);
                        contentBuilder.AddComponentParameter(63, "BlockInputChanged", EventCallback.Factory.Create<bool>(this, value => BlockInput = value));
                        contentBuilder.AddComponentReferenceCapture(64, component => TerminalPaymentMethod = (PosTerminalPaymentMethod)component);
                        contentBuilder.CloseComponent();
                        break;
                    case miteRen.Common.Enumerations.PaymentMethod.Other:
                    {
                        var otherMethods = PaymentMethods.Where(f => f.Type == PaymentMethodType.Other).ToList();
                        // With no Other-type methods nothing is rendered, leaving the bottom area
                        // empty even though Other is selected.
                        if (otherMethods.Count > 0)
                        {
                            contentBuilder.OpenComponent<OtherPaymentMethod>(65);
                            contentBuilder.AddComponentParameter(66, "Currency", Currency);
                            contentBuilder.AddComponentParameter(67, "InputMode", InputMode);
                            contentBuilder.AddComponentParameter(68, "InputValue", GetInputValue());
                            contentBuilder.AddComponentParameter(69, "MaxValue", GetInputValueDecimal());
                            contentBuilder.AddComponentParameter(70, "MaxPaymentMethods", MaxPaymentMethods);
                            contentBuilder.AddComponentParameter(71, "PaymentMethods", otherMethods);
                            // Other methods share the card handlers, so their rows are keyed by
                            // method and their amounts are replaced, not added.
                            contentBuilder.AddComponentParameter(72, "OnValueChanged", (Func<(PaymentMethodDto, decimal), Task<bool>>)OnCardValueChanged);
                            contentBuilder.AddComponentParameter(73, "OnValueConfirmed", EventCallback.Factory.Create<Dictionary<PaymentMethodDto, decimal>>(this, OnCardValueConfirmed));
                            contentBuilder.AddComponentParameter(74, "TotalValue", ViewModel.Price);
                            contentBuilder.AddComponentParameter(75, "BlockInput", BlockInput);
                            contentBuilder.AddComponentParameter(76, "BlockInputChanged", EventCallback.Factory.Create<bool>(this, value => BlockInput = value));
                            contentBuilder.AddComponentReferenceCapture(77, component => OtherPaymentMethod = (OtherPaymentMethod)component);
                            contentBuilder.CloseComponent();
                        }
                        break;
                    }
                }
                contentBuilder.CloseElement();
                contentBuilder.AddMarkupContent(78, "\r\n            <div class=\"payment-spacer\"></div>");
                contentBuilder.CloseElement();
            }));
            centerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(79, "\r\n\r\n\r\n\r\n");
        builder.OpenElement(80, "style");
        builder.AddMarkupContent(81, "\r\n    .payment-vertical-spacer {\r\n        height: 30px;\r\n    }\r\n\r\n    .PaymentContent {\r\n        height: ");
        // Height sits between the two markup pieces so it becomes the value of the PaymentContent
        // height rule.
        builder.AddContent(82, Height);
        builder.AddMarkupContent(83, ";\r\n        width: min(650px, 100%);\r\n        max-width: 650px;\r\n        min-width: 0;\r\n        display: flex;\r\n        flex-direction: column;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .payment-top {\r\n        flex: 0 0 auto;\r\n        padding-left: 15px;\r\n        padding-right: 15px;\r\n    }\r\n\r\n    .payment-bottom {\r\n        flex: 1 1 auto;\r\n        overflow-y: auto;\r\n        min-height: 0;\r\n        padding-left: 15px;\r\n        padding-right: 15px;\r\n    }\r\n\r\n    .payment-spacer {\r\n        flex: 1 1 0;\r\n    }\r\n\r\n    .Price {\r\n        color: #E69447;\r\n    }\r\n\r\n    .PriceRow {\r\n        margin-bottom: 25px;\r\n    }\r\n\r\n    .CardContainer {\r\n        height: 50px;\r\n        margin-top: 50px;\r\n        margin-bottom: 50px;\r\n    }\r\n\r\n    .Center {\r\n        margin: 0;\r\n        position: relative;\r\n        top: 50%;\r\n        left: 50%;\r\n        -ms-transform: translate(-50%, -50%);\r\n        transform: translate(-50%, -50%);\r\n    }\r\n\r\n    .CardButtons {\r\n        display: grid;\r\n        grid-auto-flow: column;\r\n        grid-column-gap: 5px;\r\n    }\r\n\r\n    .CardButton {\r\n        background-color: #fff;\r\n        border-color: #fff;\r\n        font-family: \"Open Sans\";\r\n        font-size: 14px;\r\n        font-weight: 500 !important;\r\n        color: #121212;\r\n        box-shadow: 0px 1px 3px #00000029;\r\n    }\r\n\r\n    .CardButton:hover {\r\n        background-color: #f5f5f5 !important;\r\n        border-color: #f5f5f5 !important;\r\n    }\r\n\r\n    .k-selected.CardButton {\r\n        background-color: #fff !important;\r\n        border-color: #fff !important;\r\n        font-family: \"Open Sans\" !important;\r\n        font-size: 14px !important;\r\n        font-weight: 500 !important;\r\n        color: #2773be !important;\r\n        box-shadow: 0px 0px 0px #fff !important;\r\n    }\r\n\r\n    .PaymentImage {\r\n        width: 46px;\r\n        height: 46px;\r\n        object-fit: contain;\r\n        background: none;\r\n        border: none;\r\n    }\r\n\r\n    .Selection {\r\n        width: 16px;\r\n        height: 16px;\r\n        object-fit: contain;\r\n    }\r\n\r\n    .valueBox .k-input-inner {\r\n        text-align: center;\r\n    }\r\n\r\n    .KeyboardEnter {\r\n        margin-bottom: 15vh;\r\n        width: 210px;\r\n    }\r\n\r\n    .RemainingText {\r\n        font: normal normal 500 26px/36px Open Sans;\r\n        letter-spacing: 0px;\r\n        opacity: 1;\r\n        color: black;\r\n    }\r\n\r\n    .RemainingValue {\r\n        font: normal normal 600 26px/36px Open Sans;\r\n        letter-spacing: 0px;\r\n        color: #0072BC;\r\n    }\r\n");
        builder.CloseElement();
    }

    protected string GetInputValue()
    {
        // Formats with the current culture, for example 12.5 becomes "12.50".
        return GetInputValueDecimal().ToString("0.00");
    }

    /// <summary>
    /// Clamps toward zero on Price's side. Price 100 with rows 30 and 50 gives 20, and overpayment
    /// to 120 gives 0. Price -40 with a row of -10 gives -30. A zero Price or a null model gives 0.
    /// </summary>
    private decimal GetInputValueDecimal()
    {
        if (ViewModel == null)
        {
            return decimal.Zero;
        }

        decimal remainingValue = default;
        if (ViewModel.Price > decimal.Zero)
        {
            // Sum skips rows whose Amount is null, so they count as zero.
            remainingValue = Math.Max((ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount)) ?? decimal.Zero, decimal.Zero);
        }
        else if (ViewModel.Price < decimal.Zero)
        {
            remainingValue = Math.Min((ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount)) ?? decimal.Zero, decimal.Zero);
        }

        return remainingValue;
    }

    /// <summary>
    /// Handles a click in the button container. Choosing Cash resolves the cash method again before
    /// the change is reported to the parent.
    /// </summary>
    private async Task OnPaymentMethodSelected(miteRen.Common.Enumerations.PaymentMethod PaymentMethod)
    {
        SelectedPaymentMethod = PaymentMethod;
        if (PaymentMethod == miteRen.Common.Enumerations.PaymentMethod.Cash)
        {
            SelectedMethod = PaymentMethods.Where(f => f.IsCash).FirstOrDefault();
        }
        await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
    }

    /// <summary>
    /// Stores a cash entry, then either finishes, keeps the screen open, or advances to the next
    /// method. A zero value with a nonzero Price is treated as a request to continue rather than a
    /// payment.
    /// </summary>
    private async Task OnCashValueConfirmed(decimal value)
    {
        BlockInput = true;
        // An amount whose sign opposes Price is ignored, for example -5 against a Price of 100.
        if ((ViewModel.Price > decimal.Zero && value < decimal.Zero) || (ViewModel.Price < decimal.Zero && value > decimal.Zero))
        {
            BlockInput = false;
            return;
        }

        // Remainder before this entry, used as the amount when a zero value passes and as the
        // threshold for overpayment below.
        decimal remainingValue = default;
        if (ViewModel?.Price < decimal.Zero)
        {
            remainingValue = Math.Min((ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount)) ?? decimal.Zero, decimal.Zero);
        }
        else
        {
            remainingValue = Math.Max((ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount)) ?? decimal.Zero, decimal.Zero);
        }

        // A zero Price lets a zero value through, so the bill can be closed with nothing paid.
        if (value != decimal.Zero || ViewModel?.Price == decimal.Zero)
        {
            // Matches on PaymentMethodObj.Id against the cash method; with SelectedMethod null no
            // row matches.
            var existingPayment = ViewModel?.Rows.Where(f => f.PaymentMethodObj != null && SelectedMethod != null && f.PaymentMethodObj.Id == SelectedMethod.Id).FirstOrDefault();
            if (existingPayment != null)
            {
                // With an existing cash row of 30 and a value of 20, CanAcceptCash is asked about
                // 50.
                var remainingCashAmount = (existingPayment.Amount ?? 0) + (value != decimal.Zero ? value : remainingValue);
                if (!await CanAcceptCash(remainingCashAmount, IsLegalPerson))
                {
                    BlockInput = false;
                    return;
                }

                existingPayment.Amount = existingPayment.Amount + (value != decimal.Zero ? value : remainingValue);
                await OnPaymentEntered.InvokeAsync(existingPayment);

                // Recomputes the remainder with the same sign-specific clamp after the existing
                // row has grown.
                if (ViewModel != null && (ViewModel.Price < decimal.Zero ? Math.Min(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) : Math.Max(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero)) == decimal.Zero)
                {
                    // Stays open only on overpayment. With Price 100, a cash row of 30 and value
                    // 80, the remainder before was 70, so 80 exceeds it and the input is reset to
                    // zero and refocused.
                    if (ParameterLoader.DisableAutomaticPaymentFinish && ViewModel.Price > decimal.Zero && value > remainingValue)
                    {
                        if (CashPaymentMethod != null)
                        {
                            await CashPaymentMethod.SetValuesAndFocus(decimal.Zero, GetInputValue());
                        }
                    }
                    else
                    {
                        Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                        await OnFinishPayments.InvokeAsync(payments);
                    }
                }
                else if (ShowPOSTerminal && ViewModel != null && ViewModel.Rows.Count() < MaxPaymentMethods)
                {
                    SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.PosTerminal;
                    if (PaymentMethodButtonContainer != null)
                    {
                        await PaymentMethodButtonContainer.OnPosButtonClicked(true);
                    }
                    await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
                }
                else
                {
                    SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.Card;
                    if (PaymentMethodButtonContainer != null)
                    {
                        await PaymentMethodButtonContainer.OnCardButtonClicked(true);
                    }
                    await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
                }
            }
            else
            {
                // A new cash row is checked only against the typed value.
                if (!await CanAcceptCash(value, IsLegalPerson))
                {
                    BlockInput = false;
                    return;
                }

                // Creates the cash row or adds to one whose Id is the cash method's Id, then
                // reports it.
                var payment = AddCashPayment(value);
                await OnPaymentEntered.InvokeAsync(payment);

                // For a negative Price the remainder is clamped with Min; reaching zero finishes
                // at once, with no automatic-finish setting consulted.
                if (ViewModel != null && ViewModel.Price < decimal.Zero)
                {
                    if (Math.Min(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) == decimal.Zero)
                    {
                        Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                        await OnFinishPayments.InvokeAsync(payments);
                    }
                    else
                    {
                        await OpenNextPayment();
                    }
                }
                else if (ViewModel != null && Math.Max(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) == decimal.Zero)
                {
                    // With the setting on, any value other than the full Price keeps the screen
                    // open. On Price 100, typing 120 resets the input, while typing exactly 100
                    // finishes.
                    if (ParameterLoader.DisableAutomaticPaymentFinish && value != ViewModel.Price)
                    {
                        if (CashPaymentMethod != null)
                        {
                            await CashPaymentMethod.SetValuesAndFocus(decimal.Zero, GetInputValue());
                        }
                    }
                    else
                    {
                        Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                        await OnFinishPayments.InvokeAsync(payments);
                    }
                }
                else
                {
                    await OpenNextPayment();
                }
            }
        }
        else
        {
            // Reached with a zero value on a nonzero Price: the rows already present decide
            // between finishing and moving to Card.
            if (ViewModel != null && ViewModel.Price < decimal.Zero)
            {
                if (Math.Min(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) == decimal.Zero)
                {
                    // With no cash row yet this adds nothing and returns null, and an existing row
                    // keeps its amount; the finish then uses the rows as they are.
                    AddCashPayment(value);
                    Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                    await OnFinishPayments.InvokeAsync(payments);
                }
                else
                {
                    // A zero entry while money is still owed opens the card panel, never the
                    // terminal.
                    SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.Card;
                    if (PaymentMethodButtonContainer != null)
                    {
                        await PaymentMethodButtonContainer.OnCardButtonClicked(true);
                    }
                    await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
                }
            }
            else
            {
                if (ViewModel != null && Math.Max(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) == decimal.Zero)
                {
                    AddCashPayment(value);
                    Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                    await OnFinishPayments.InvokeAsync(payments);
                }
                else
                {
                    SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.Card;
                    if (PaymentMethodButtonContainer != null)
                    {
                        await PaymentMethodButtonContainer.OnCardButtonClicked(true);
                    }
                    await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
                }
            }
        }

        BlockInput = false;
    }

    /// <summary>
    /// Starts a terminal payment for a positive value, or for zero when Price is zero, and
    /// otherwise only checks whether the bill is already settled.
    /// </summary>
    private async Task OnTerminalValueConfirmed(decimal value, EventCallback onTransactionFinished)
    {
        BlockInput = true;
        // Negative values are ignored whatever the sign of Price.
        if (value < decimal.Zero)
        {
            BlockInput = false;
            return;
        }

        if (ViewModel != null && (value != decimal.Zero || ViewModel.Price == decimal.Zero))
        {
            // The async lambda is converted to an Action and so runs as async void. This method
            // does not wait for it, and its own try block handles its errors.
            OnInitializePosTerminalPayment(value, async (payment) =>
            {
                try
                {
                    // A null row adds nothing, but the finally block still releases input and ends
                    // the transaction.
                    if (payment != null)
                    {
                        ViewModel.Rows.Add(payment);

                        // Computed after the new row is added, then pushed into the terminal panel
                        // as both its new value and its limit.
                        decimal remainingValue = GetInputValueDecimal();
                        if (TerminalPaymentMethod != null)
                        {
                            // Calls are marshalled through InvokeAsync because the callback may
                            // arrive outside the renderer's dispatcher.
                            await InvokeAsync(async () => await TerminalPaymentMethod.SetValuesAndFocus(remainingValue, GetInputValue()));
                        }

                        await InvokeAsync(async () => await OnPaymentEntered.InvokeAsync(payment));
                        // Nothing left to pay finishes with every row in the model.
                        if (remainingValue == decimal.Zero)
                        {
                            if (SelectedMethod != null)
                            {
                                var payments = ViewModel.CreatePaymentsDictionary();
                                await InvokeAsync(async () => await OnFinishPayments.InvokeAsync(payments));
                            }
                            else
                            {
                                var payments = ViewModel.CreatePaymentsDictionary();
                                await InvokeAsync(async () => await OnFinishPayments.InvokeAsync(payments));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is shown through the localizer with an OK button;
                    // input is still released in finally.
                    _ = await DialogService.ShowMessageBox("", Loc.GetExceptionError(ex.Message), "OK");
                }
                finally
                {
                    BlockInput = false;
                    // Tells the terminal panel the transaction is over, whether the payment
                    // succeeded, was null or threw.
                    await InvokeAsync(async () => { await onTransactionFinished.InvokeAsync(); });
                }
            }, async () => { await InvokeAsync(async () => { BlockInput = false; await onTransactionFinished.InvokeAsync(); }); });
            // BlockInput stays raised here; one of the two callbacks clears it.
            return;
        }

        // Reached with a zero value on a non-zero Price, or when ViewModel is null. If nothing
        // remains, finishing is raised with the current payments dictionary, and BlockInput is
        // then cleared.
        var remainingValueTotal = ViewModel?.Price < decimal.Zero ? Math.Min(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) : Math.Max(ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero);
        if (remainingValueTotal == decimal.Zero)
        {
            await OnFinishPayments.InvokeAsync(ViewModel?.CreatePaymentsDictionary());
        }

        BlockInput = false;
    }

    /// <summary>
    /// Answers the card or other panel with true when the change was applied and false when it was
    /// refused. Each method keeps at most one row, whose amount is replaced by the latest value.
    /// </summary>
    private async Task<bool> OnCardValueChanged((PaymentMethodDto paymentMethod, decimal value) payment)
    {
        if (ViewModel != null)
        {
            // Same sign rule as cash: with Price 100, a value of -5 is refused.
            if ((ViewModel.Price > decimal.Zero && payment.value < decimal.Zero) || (ViewModel.Price < decimal.Zero && payment.value > decimal.Zero))
            {
                BlockInput = false;
                return false;
            }

            // A cash-flagged method in these lists is still checked with CanAcceptCash, using the
            // entered value.
            if (payment.paymentMethod.IsCash)
            {
                if (!await CanAcceptCash(payment.value, IsLegalPerson))
                {
                    BlockInput = false;
                    return false;
                }
            }

            var existingPayment = ViewModel.Rows.Where(f => f.PaymentMethodObj != null && f.PaymentMethodObj.Id.Equals(payment.paymentMethod.Id)).FirstOrDefault();
            if (existingPayment != null)
            {
                // Replaces rather than adds: a row of 30 reported as 50 becomes 50.
                existingPayment.Amount = payment.value;
                if (existingPayment.Amount == decimal.Zero)
                {
                    // Setting a method to zero drops its row and raises OnPaymentDeleted instead
                    // of OnPaymentEntered.
                    ViewModel.Rows.Remove(existingPayment);
                    await OnPaymentDeleted.InvokeAsync(existingPayment);
                }
                else
                {
                    await OnPaymentEntered.InvokeAsync(existingPayment);
                }
            }
            else
            {
                // Zero for a method with no row changes nothing, yet the call still returns true.
                if (payment.value != decimal.Zero)
                {
                    var newPayment = CreatePayment(payment.paymentMethod, payment.value);
                    ViewModel.Rows.Add(newPayment);

                    await OnPaymentEntered.InvokeAsync(newPayment);
                }
            }

            return true;
        }

        // Without a model nothing can be stored, so the change is refused.
        return false;
    }

    /// <summary>
    /// Builds an unsaved row for a card or other method with a fresh UUID as its Id. A zero value
    /// falls back to the remainder, clamped at zero with Math.Max; the caller adds the row to the
    /// model.
    /// </summary>
    RegisterInvoicePayment? CreatePayment(PaymentMethodDto paymentMethod, decimal value)
    {
        var remainingValue = Math.Max(ViewModel?.Price - ViewModel?.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero);

        var payment = new RegisterInvoicePayment()
        {
            Id = GuidHelper.GetUUID(),
            Amount = value != decimal.Zero ? value : remainingValue,
            PaymentMethod = paymentMethod.Name,
            PaymentMethodObj = paymentMethod
        };
        return payment;
    }

    /// <summary>
    /// Lets the parent push an updated model into the card panel and refresh the cash panel's
    /// displayed remainder and limit. Panels not yet rendered are skipped.
    /// </summary>
    public void ReloadPayments(RegisterPaymentMethodsViewModel PaymentMethodsModel)
    {
        if (CardPaymentMethod != null)
        {
            CardPaymentMethod.ReloadPayments(PaymentMethodsModel);
        }

        if (CashPaymentMethod != null)
        {
            CashPaymentMethod.RefreshMaxPayment(GetInputValue(), GetInputValueDecimal());
        }
    }

    /// <summary>
    /// Finishes the card or other flow from the model's own rows, leaving out payments whose amount
    /// is null or zero. For example, rows of 50 and 0 yield a one-entry dictionary.
    /// </summary>
    private async Task OnCardValueConfirmed(Dictionary<PaymentMethodDto, decimal> payments)
    {
        Dictionary<PaymentMethodDto, InvoicePaymentDto> payment = ViewModel.CreatePaymentsDictionary();

        Dictionary<PaymentMethodDto, InvoicePaymentDto> notZeroPayment = new Dictionary<PaymentMethodDto, InvoicePaymentDto>();
        foreach (var pair in payment)
        {
            if (pair.Value.Amount != null && pair.Value.Amount != decimal.Zero)
            {
                notZeroPayment.Add(pair.Key, pair.Value);
            }
        }

        await OnFinishPayments.InvokeAsync(notZeroPayment);

        BlockInput = false;
    }

    /// <summary>
    /// Adds value to the cash row or creates it. The cash method is resolved here if it has not
    /// been chosen yet, and null is returned when there is nothing to add.
    /// </summary>
    private RegisterInvoicePayment AddCashPayment(decimal value)
    {
        if (SelectedMethod == null)
        {
            SelectedMethod = PaymentMethods.FirstOrDefault(f => f.IsCash);
        }

        // Matches on row Id, which equals the method Id for rows created below; rows from
        // CreatePayment carry fresh UUIDs and never match here.
        var payment = ViewModel.Rows.Where(f => SelectedMethod != null && f.Id.Equals(SelectedMethod.Id)).FirstOrDefault();
        if (payment != null)
        {
            payment.Amount = payment.Amount + value;
        }
        else
        {
            // A zero amount with no existing row creates nothing.
            if (value == decimal.Zero)
            {
                return null;
            }

            payment = new RegisterInvoicePayment()
            {
                Id = SelectedMethod?.Id ?? string.Empty,
                Amount = value,
                InvoiceId = InvoiceId,
                PaymentMethod = SelectedMethod?.Name ?? string.Empty,
                PaymentMethodObj = SelectedMethod
            };
            ViewModel.Rows.Add(payment);
        }

        return payment;
    }

    /// <summary>
    /// Adds a row built outside this component, reports it, and finishes when nothing remains.
    /// </summary>
    public async Task InsertPayment(RegisterInvoicePayment payment)
    {
        ViewModel.Rows.Add(payment);
        await OnPaymentEntered.InvokeAsync(payment);

        if (ViewModel != null)
        {
            // Clamps with Math.Max as for a positive Price, so any remainder at or below zero
            // counts as settled.
            if (Math.Max(ViewModel.Price - ViewModel.Rows.Sum(s => s.Amount) ?? decimal.Zero, decimal.Zero) == decimal.Zero)
            {
                Dictionary<PaymentMethodDto, InvoicePaymentDto> payments = ViewModel.CreatePaymentsDictionary();
                await OnFinishPayments.InvokeAsync(payments);
            }
        }
    }

    /// <summary>
    /// Updates only the cash panel's displayed remainder and limit, and only if it has rendered.
    /// </summary>
    public void RefreshMaxPayment()
    {
        CashPaymentMethod?.RefreshMaxPayment(GetInputValue(), GetInputValueDecimal());
    }

    /// <summary>
    /// Focuses the panel for the current selection. Any selection other than Cash or Card,
    /// including Other and none, targets the terminal panel if one was captured.
    /// </summary>
    public async Task FocusPaymentMethod()
    {
        if (SelectedPaymentMethod == miteRen.Common.Enumerations.PaymentMethod.Cash)
        {
            await (CashPaymentMethod?.Focus() ?? Task.CompletedTask);
        }
        else if (SelectedPaymentMethod == miteRen.Common.Enumerations.PaymentMethod.Card)
        {
            await (CardPaymentMethod?.Focus() ?? Task.CompletedTask);
        }
        else
        {
            await (TerminalPaymentMethod?.Focus() ?? Task.CompletedTask);
        }
    }

    /// <summary>
    /// Moves the user on after a partial payment: the terminal when it is shown, allowCardOnly is
    /// false and rows are below the limit, otherwise Card. The button container is updated first,
    /// then the parent is notified.
    /// </summary>
    private async Task OpenNextPayment(bool allowCardOnly = false)
    {
        if (!allowCardOnly && ShowPOSTerminal && ViewModel != null && ViewModel.Rows.Count() < MaxPaymentMethods)
        {
            SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.PosTerminal;
            if (PaymentMethodButtonContainer != null)
            {
                await PaymentMethodButtonContainer.OnPosButtonClicked(true);
            }
            await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
        }
        else
        {
            SelectedPaymentMethod = miteRen.Common.Enumerations.PaymentMethod.Card;
            if (PaymentMethodButtonContainer != null)
            {
                await PaymentMethodButtonContainer.OnCardButtonClicked(true);
            }
            await SelectedPaymentMethodChanged.InvokeAsync(SelectedPaymentMethod);
        }
    }
}
