/*
 * Renders the card payment step as a table with one row per entry in PaymentMethods, holding the
 * method's name, an amount field and a button that calls OnRemainderClicked for that method. The
 * amount shown is read from Payments. Edits go back through OnPaymentChanged and
 * OnPaymentValueChanged, all keyed by the same PaymentMethodDto. Each rendered amount component is
 * stored in PaymentFields or PaymentFieldsKey under its method, so a click on the surrounding span
 * can hand that component to OnFieldClicked. A row's controls are enabled while CanEnterPayment is
 * true or while that method already has a nonzero amount.
 */
using System;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Layout;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

/// <summary>
/// PaymentMethods, Payments, Currency, InputMode, CanEnterPayment, the two field dictionaries and
/// the handlers are inherited from the base class, which this class extends with markup only.
/// </summary>
public class CardPaymentMethod : BasePaymentMethodList
{
    /// <summary>
    /// Supplies the label of the remainder button and nothing else here.
    /// </summary>
    [Inject]
    private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Sequence numbers are fixed per source position, so the touch branch (15 to 28) and the
    /// keyboard branch (29 to 44) use separate ranges. When InputMode changes, the renderer's diff
    /// therefore replaces the amount control instead of trying to update one control type into the
    /// other.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "CardPaymentMethod");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "CardList");
        __builder.OpenComponent<ScreenCenter>(4);
        __builder.AddAttribute(5, "ChildContent", ((RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(6, "table");
            __builder2.AddAttribute(7, "class", "CardsTable");
            // The lambdas below capture paymentMethod. A foreach variable is new on each
            // iteration, so every row's handlers act on their own method. Rows appear in the order
            // of PaymentMethods.
            foreach (PaymentMethodDto paymentMethod in PaymentMethods)
            {
                __builder2.OpenElement(8, "tr");
                __builder2.OpenElement(9, "td");
                __builder2.AddAttribute(10, "class", "PaymentCardName");
                __builder2.OpenElement(11, "span");
                __builder2.AddContent(12, paymentMethod.Name);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(13, "\r\n                        ");
                __builder2.OpenElement(14, "td");
                // In Touch mode the amount is typed with an on-screen keypad. Otherwise a plain
                // numeric text box is used. Each mode keeps its component references in a separate
                // dictionary.
                if (InputMode == PosInputMode.Touch)
                {
                    __builder2.OpenElement(15, "span");
                    __builder2.AddAttribute(16, "class", "tb-btn-container");
                    // Key presses inside the span go to KeyHandlerNtb together with the row's
                    // method, in both input modes.
                    __builder2.AddAttribute(17, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (e) => await KeyHandlerNtb(e, paymentMethod)));
                    // PaymentFields[paymentMethod] is looked up when the click happens, not while
                    // rendering. By then the reference capture below has stored the instance from
                    // the latest render.
                    __builder2.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, async () => await OnFieldClicked(PaymentFields[paymentMethod])));
                    __builder2.OpenComponent<SNumericKeyPadInput>(19);
                    // The Id is derived from Name. For example, a method named Card gets
                    // Card_KeyPadBox, so Ids are only as distinct as the names are.
                    __builder2.AddComponentParameter(20, "Id", (string)(paymentMethod.Name + "_KeyPadBox"));
                    // The keypad takes a nullable value, so the stored decimal is converted. A
                    // null coming back through ValueChanged is turned into 0 by GetValueOrDefault.
                    __builder2.AddComponentParameter(21, "Value", (decimal?)(Payments[paymentMethod]));
                    // With Currency "EUR" the format string becomes "0.00 EUR".
                    __builder2.AddComponentParameter(22, "Format", (string)("0.00 " + (Currency)));
                    __builder2.AddComponentParameter(23, "NumberOfDecimals", (int)(2));
                    __builder2.AddComponentParameter(24, "OnChange", (EventCallback<object>)(EventCallback.Factory.Create<object>(this, async (value) => await OnPaymentChanged((PaymentMethodDto)(paymentMethod), value))));
                    __builder2.AddComponentParameter(25, "ValueChanged", (EventCallback<decimal?>)(EventCallback.Factory.Create<decimal?>(this, async (value) => await OnPaymentValueChanged((PaymentMethodDto)(paymentMethod), value.GetValueOrDefault()))));
                    // The field stays usable while entry is allowed or while its own amount is
                    // nonzero. With CanEnterPayment false, an amount of 20 leaves it enabled and
                    // an amount of 0 disables it. The same test gates the keypad, the text box and
                    // the remainder button.
                    __builder2.AddComponentParameter(26, "InputEnabled", (bool)(CanEnterPayment || Payments[paymentMethod] != 0));
                    __builder2.AddComponentParameter(27, "KeyPadEnabled", (bool)(CanEnterPayment || Payments[paymentMethod] != 0));
                    // Runs after each render and overwrites this method's entry, so the dictionary
                    // holds the instance from the latest render.
                    __builder2.AddComponentReferenceCapture(28, (__value) =>
                    {
                        PaymentFields[paymentMethod] = (SNumericKeyPadInput)__value;
                    });
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.OpenElement(29, "span");
                    __builder2.AddAttribute(30, "class", "tb-btn-container");
                    __builder2.AddAttribute(31, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (e) => await KeyHandlerNtb(e, paymentMethod)));
                    __builder2.AddAttribute(32, "onclick", EventCallback.Factory.Create(this, async () => await OnFieldClicked(PaymentFieldsKey[paymentMethod])));
                    __builder2.OpenComponent<SNumericTextBox<decimal>>(33);
                    __builder2.AddComponentParameter(34, "Id", paymentMethod.Name + "_TextBox");
                    __builder2.AddComponentParameter(35, "Value", Payments[paymentMethod]);
                    __builder2.AddComponentParameter(36, "ReadOnly", false);
                    __builder2.AddComponentParameter(37, "Min", 0.01m);
                    __builder2.AddComponentParameter(38, "Decimals", 2);
                    __builder2.AddComponentParameter(39, "Format", "0.00 " + Currency);
                    __builder2.AddComponentParameter(40, "OnChange", EventCallback.Factory.Create<object>(this, async (value) => await OnPaymentChanged((PaymentMethodDto)paymentMethod, value)));
                    // The text box works on a non-nullable decimal, so unlike the keypad branch
                    // the value is passed on without a null conversion.
                    __builder2.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<decimal>(this, async (value) => await OnPaymentValueChanged((PaymentMethodDto)paymentMethod, value)));
                    // Every amount box gets the same tabindex of 100. By HTML rules, equal
                    // tabindex values are visited in document order, which here is the order of
                    // PaymentMethods.
                    __builder2.AddComponentParameter(42, "TabIndex", 100);
                    __builder2.AddComponentParameter(43, "Enabled", CanEnterPayment || Payments[paymentMethod] != 0);
                    __builder2.AddComponentReferenceCapture(44, (__value) =>
                    {
                        PaymentFieldsKey[paymentMethod] = (SNumericTextBox<decimal>)__value;
                    });
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(45, "\r\n                        ");
                __builder2.OpenElement(46, "td");
                __builder2.OpenComponent<SButtonBase>(47);
                __builder2.AddComponentParameter(48, "Class", (string)("RemainderButton"));
                // Only the row's method is passed, and working out the amount is left to
                // OnRemainderClicked.
                __builder2.AddComponentParameter(49, "OnClick", (EventCallback<MouseEventArgs>)(EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnRemainderClicked((PaymentMethodDto)(paymentMethod)))));
                __builder2.AddComponentParameter(50, "Enabled", (bool)(CanEnterPayment || Payments[paymentMethod] != 0));
                __builder2.AddAttribute(51, "ChildContent", ((RenderFragment)((__builder3) => {
                    __builder3.AddContent(52, Loc.GetInvoicesRemainder());
                }
                )));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
        }
        )));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(53, "\r\n\r\n\r\n");
        // The styles are emitted after the table on every render. Sizes divide viewport units by
        // the --zoom CSS variable, so 47vh stays 47vh at a zoom of 1 and becomes 23.5vh at a zoom
        // of 2.
        __builder.AddMarkupContent(54, "<style>\r\n    .CardPaymentMethod {\r\n        max-height: calc(47vh / var(--zoom));\r\n        margin-top: calc(5vh / var(--zoom));\r\n    }\r\n\r\n    .PaymentCardName {\r\n        text-align: end;\r\n        font: normal normal 500 18px/24px Open Sans;\r\n        letter-spacing: 0px;\r\n        color: #121212;\r\n        opacity: 1;\r\n    }\r\n\r\n    table.CardsTable {\r\n        width: 100%;\r\n        background-color: transparent;\r\n    }\r\n\r\n    .CardList {\r\n        margin-top: calc(5vh / var(--zoom));\r\n    }\r\n\r\n    .RemainderButton {\r\n        font: normal normal 600 14px/19px Open Sans;\r\n        color: #121212;\r\n        box-shadow: 0px 1px 3px #00000026;\r\n        width: 110px;\r\n        height: 35px;\r\n    }\r\n\r\n    .PrintButton {\r\n        width: 114px;\r\n        height: 48px;\r\n        border-radius: 500px;\r\n        font: normal normal 600 16px/22px Open Sans;\r\n    }\r\n\r\n    .PrintCheck {\r\n        right: 10px;\r\n        position: relative;\r\n    }\r\n</style>"
);
    }
}
