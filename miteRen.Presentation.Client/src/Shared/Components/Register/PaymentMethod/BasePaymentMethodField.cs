/*
 * Adds an editable numeric field to the payment-method base. In touch mode the field is a numeric
 * keypad; otherwise it is a text box whose text is selected through the JS function selectText,
 * addressed by FieldId. OnInitialized seeds the string and decimal values from InputValue.
 * SetValuesAndFocus later overwrites them, focuses whichever control is active and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public abstract class BasePaymentMethodField : BasePaymentMethod
{
    [Inject]
    public IJSRuntime JS { get; set; }

    protected string Value { get; set; } = string.Empty;

    protected decimal DecimalValue { get; set; }

    protected NumericKeyPad NumericKeyPad { get; set; }
    protected SNumericTextBox<decimal> NumericTextBox { get; set; }

    protected abstract string FieldId { get; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        Value = InputValue;

        // If InputValue does not parse, DecimalValue keeps its default of zero.
        if (decimal.TryParse(Value, out decimal temp))
        {
            DecimalValue = temp;
        }
    }

    protected async Task MouseHandler(MouseEventArgs e)
    {
        if (NumericTextBox != null)
            await NumericTextBox.FocusAsync();

        await JS.InvokeVoidAsync("selectText", FieldId);
    }

    public async Task SetValuesAndFocus(decimal maxValue, string value)
    {
        MaxValue = maxValue;
        InputValue = value;
        Value = value;
        // DecimalValue comes from maxValue, not from parsing value, so the two can differ.
        DecimalValue = maxValue;

        if (InputMode == PosInputMode.Touch)
        {
            if (NumericKeyPad != null)
            {
                await NumericKeyPad.SetValueAsync(value);
                await NumericKeyPad.FocusAsync();
            }
        }
        else
        {
            if (NumericTextBox != null)
            {
                // The JS call is not awaited, so the re-render below proceeds without waiting for
                // the selection.
                _ = JS.InvokeVoidAsync("selectText", FieldId);
            }
        }

        // InvokeAsync queues StateHasChanged on the component's dispatcher, so the re-render works
        // even when the caller is not on it.
        await InvokeAsync(StateHasChanged);
    }

    public override async Task Focus()
    {
        if (InputMode == PosInputMode.Touch)
        {
            if (NumericKeyPad != null)
            {
                await NumericKeyPad.FocusAsync();
            }
        }
        else
        {
            // The null check only confirms the text box exists; the JS call itself locates the
            // element by FieldId.
            if (NumericTextBox != null)
            {
                await JS.InvokeVoidAsync("selectText", FieldId, false, 150);
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    { }
}
