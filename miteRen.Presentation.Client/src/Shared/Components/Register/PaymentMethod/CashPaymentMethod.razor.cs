/*
 * Collects a cash amount and reports it through OnValueConfirmed. In Touch mode it uses an
 * on-screen NumericKeyPad; otherwise it uses a numeric text box with an arrow button. Both paths
 * act only when BlockInput is false and then set it. A value whose sign is opposite to
 * ViewModel.Price is rejected: the field is restored to MaxValue and BlockInput is cleared again.
 * An accepted value raises BlockInputChanged before OnValueConfirmed. BlockInput then stays set,
 * so later confirmations are ignored until it is reset elsewhere. RefreshMaxPayment lets a parent
 * push a new amount into both the text and the decimal state.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Model;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

/// <summary>
/// Value, DecimalValue, MaxValue, BlockInput, BlockInputChanged, ViewModel, MouseHandler and the
/// control references used here are inherited from BasePaymentMethodField.
/// </summary>
public class CashPaymentMethod : BasePaymentMethodField
{
    /// <summary>
    /// Receives the confirmed amount, and is raised only after the sign check has passed.
    /// </summary>
    [Parameter]
    public EventCallback<decimal> OnValueConfirmed { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// A null keypad value counts as 0. With Price 50, a value of -10 fails the sign check; with
    /// Price -50, the same -10 is accepted. A Price of 0 never fails the check.
    /// </summary>
    private async Task OnKeypadValueConfirmed(NumericKeyPadValue value)
    {
        if (!BlockInput)
        {
            BlockInput = true;

            if ((ViewModel.Price > 0 && (value.ValueAsDecimal ?? 0) < 0)
                || (ViewModel.Price < 0 && (value.ValueAsDecimal ?? 0) > 0))
            {
                // Resets the keypad's text, which reaches NumericKeyPad as CustomValue on the next
                // render.
                Value = MaxValue.ToString();
                BlockInput = false;
            }
            else
            {
                // The owner is told that input is locked before OnValueConfirmed runs.
                await BlockInputChanged.InvokeAsync(BlockInput);
                await OnValueConfirmed.InvokeAsync(value.ValueAsDecimal ?? 0);
            }
        }
    }

    /// <summary>
    /// Reacts only to Enter, seen either as Code Enter or NumpadEnter or as Key Enter. Because of
    /// the Key test, the event the arrow button builds with only Key set also passes. Any other key
    /// has no effect.
    /// </summary>
    private async Task KeyHandler(KeyboardEventArgs e)
    {
        if ((e.Code != null && (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))) ||
            (e.Key != null && (e.Key.Equals("Enter"))))
        {
            if (!BlockInput)
            {
                BlockInput = true;

                // Applies the same sign rule as the keypad path, but to DecimalValue, which the
                // text box keeps current through two-way binding. For example, Price 30 with
                // DecimalValue -5 resets DecimalValue to MaxValue.
                if ((ViewModel.Price > 0 && DecimalValue < 0)
                    || (ViewModel.Price < 0 && DecimalValue > 0))
                {
                    DecimalValue = MaxValue;
                    BlockInput = false;
                }
                else
                {
                    await BlockInputChanged.InvokeAsync(BlockInput);

                    await OnValueConfirmed.InvokeAsync(DecimalValue);
                }
            }
        }
    }

    /// <summary>
    /// Sets both representations together: Value feeds the keypad's CustomValue and DecimalValue
    /// feeds the text box, so whichever mode is shown picks up the amount on its next render.
    /// Nothing here converts one value into the other, so the caller must pass matching values.
    /// </summary>
    public void RefreshMaxPayment(string inputValue, decimal inputValueDecimal)
    {
        DecimalValue = inputValueDecimal;
        Value = inputValue;
    }

    protected override string FieldId => "CashTextBox";

    /// <summary>
    /// The keypad clears itself after each confirmation and accepts negative input, so amounts for
    /// a negative Price can be typed. OnKeypadValueConfirmed then enforces the sign.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (InputMode == PosInputMode.Touch)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "CashPaymentMethod");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "center-keypad");
            __builder.OpenComponent<NumericKeyPad>(4);
            __builder.AddComponentParameter(5, "NumberOfDecimals", (int)(2));
            __builder.AddComponentParameter(6, "ValueCaption", (string)(Loc.GetRegisterPaymentMethodsValueToPay()));
            __builder.AddComponentParameter(7, "ResetOnValueConfirmed", (bool)(true));
            __builder.AddComponentParameter(8, "KeyboardEnabled", (bool)(true));
            __builder.AddComponentParameter(9, "OnValueConfirmed", (EventCallback<NumericKeyPadValue>)(EventCallback.Factory.Create<NumericKeyPadValue>(this, OnKeypadValueConfirmed)));
            __builder.AddComponentParameter(10, "AllowNegative", (bool)(true));
            __builder.AddComponentParameter(11, "CustomValue", (string)(Value));
            __builder.AddComponentReferenceCapture(12, (__value) =>
            {
                NumericKeyPad = (NumericKeyPad)__value;
            });
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "CashPaymentMethodKeyboard");
            __builder.OpenElement(15, "span");
            __builder.AddAttribute(16, "class", "cash-payment-text-box-container");
            // An Enter pressed in the text box bubbles up to this span's onkeydown, which runs
            // KeyHandler.
            __builder.AddAttribute(17, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (e) => await KeyHandler(e)));
            __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async (e) => await MouseHandler(e)));
            __builder.OpenComponent<SNumericTextBox<decimal>>(19);
            __builder.AddComponentParameter(20, "Class", "cash-payment-text-box");
            __builder.AddComponentParameter(21, "Id", FieldId);
            __builder.AddComponentParameter(22, "ReadOnly", false);
            __builder.AddComponentParameter(23, "Format", "0.00 " + Currency);
            __builder.AddComponentParameter(24, "Value", DecimalValue);
            // Together with ValueExpression, this binds the text box two ways to DecimalValue.
            __builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (x) => DecimalValue = x));
            __builder.AddComponentParameter(26, "ValueExpression", (Expression<Func<decimal>>)(() => DecimalValue));
            __builder.AddComponentReferenceCapture(27, (__value) =>
            {
                // Only the reference for the mode being rendered is set. The other reference keeps
                // whatever it held before.
                NumericTextBox = (SNumericTextBox<decimal>)__value;
            });
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\r\n        ");
            __builder.OpenComponent<SPrimaryButton>(29);
            __builder.AddComponentParameter(30, "Class", (string)("PinButton"));
            // The arrow button confirms through the same sign check and BlockInput guard that Enter
            // goes through.
            __builder.AddComponentParameter(31, "OnClick", (EventCallback<MouseEventArgs>)(EventCallback.Factory.Create<MouseEventArgs>(this, async () => await KeyHandler(new KeyboardEventArgs { Key = "Enter" }))));
            __builder.AddAttribute(32, "ChildContent", ((RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(33, "<img src=\"/_content/miteRen.Common.UI/images/white-arrow-right.svg\">");
            }
            )));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        // Emitted in both modes. With --zoom at 2, the keypad's max-height of 50vh becomes 25vh.
        __builder.AddMarkupContent(34, "<style>\r\n    .CashPaymentMethod {\r\n        max-height: calc(50vh / var(--zoom));\r\n        margin-top: calc(5vh / var(--zoom));\r\n    }\r\n\r\n    .CashPaymentMethodKeyboard {\r\n        margin-top: calc(5vh / var(--zoom));\r\n        display: flex;\r\n        gap: 10px;\r\n    }\r\n\r\n    .cash-payment-text-box {\r\n        height: 35px;\r\n    }\r\n\r\n    .center-keypad {\r\n        display: flex;\r\n        justify-content: center;\r\n    }\r\n\r\n    .cash-payment-text-box-container {\r\n        width: calc(100% - 45px);\r\n    }\r\n</style>"
);
    }
}
