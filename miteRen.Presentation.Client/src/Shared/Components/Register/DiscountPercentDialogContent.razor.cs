/*
 * Lets the user enter a discount percentage in a numeric key-pad input capped at 100, and hands
 * the value to a hosting dialog through GetComponentData and IsValid. The input writes its value
 * back into Discount. IsValid sets Error, and the render tree then uses Error together with the
 * current Discount to choose between the too-high and too-low messages. A starting discount of
 * zero is shown as an empty field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using miteRen.Common.UI.Shared.Components.KeyPad;
using Telerik.Blazor.Components;
using miteRen.Common.Interfaces;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DiscountPercentDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Parameter]
    public int NumberOfDecimals { get; set; } = 2;
    [Parameter]
    public decimal? Discount { get; set; }
    [Parameter]
    public EventCallback<decimal> OnEnterPress { get; set; }
    [Parameter]
    public bool IsTouchMode { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    private SNumericKeyPadInput Input { get; set; } = null!;
    private bool Error { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // IsValid uses the same limit of 100, so both values must change together or the input's
        // cap and the validation will disagree.
        var max = 100;

        builder.OpenComponent<SNumericKeyPadInput>(0);
        builder.AddComponentParameter(1, "Width", "93%");
        builder.AddComponentParameter(2, "KeyPadIsVisible", IsTouchMode);
        builder.AddComponentParameter(3, "MaxValue", (decimal?)max);
        // This callback stores a null from the input as 0, while the ValueChanged callback below
        // stores the raw value, so Discount can end up holding either.
        builder.AddComponentParameter(4, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, new Action<decimal?>(OnValueChanged)));
        // The input runs this after it renders, and InputAfterRenderAsync uses it to move focus
        // into the field on the first render only.
        builder.AddComponentParameter(5, "AfterRenderAsync", new Func<bool, Task>(InputAfterRenderAsync));
        builder.AddComponentParameter(6, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(OnEnterPressed)));
        builder.AddComponentParameter(7, "DebouceDelay", 0);
        builder.AddComponentParameter(8, "NumberOfDecimals", NumberOfDecimals);
        builder.AddComponentParameter(9, "Value", Discount);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, new Action<decimal?>(value => Discount = value)));
        // Keeps a reference to the rendered input so InputAfterRenderAsync can call FocusAsync on
        // it.
        builder.AddComponentReferenceCapture(11, component => Input = (SNumericKeyPadInput)component);
        builder.CloseComponent();
        builder.AddMarkupContent(12, " %\r\n\r\n");

        // Only IsValid sets Error, so a message appears only after a validation attempt. The
        // current Discount picks which one: 150 gives the too-high text, and -5 gives the too-low
        // text.
        if (Error)
        {
            if (Discount > max)
            {
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "Error");
                builder.AddContent(15, Loc.GetInvoicesDiscountError());
                builder.CloseElement();
            }
            else if (Discount < 0)
            {
                builder.OpenElement(16, "span");
                builder.AddAttribute(17, "class", "Error");
                builder.AddContent(18, Loc.GetInvoicesDiscountTooLowError());
                builder.CloseElement();
            }
        }

        builder.AddMarkupContent(19, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Turns a starting discount of 0 into null so the field opens empty instead of showing 0.
        if (Discount == 0)
            Discount = null;
    }

    /// <summary>
    /// A null discount is reported as 0, so the caller always receives a decimal.
    /// </summary>
    public async Task<object?> GetComponentData() => await Task.FromResult(Discount ?? 0);

    private void OnValueChanged(decimal? value)
    {
        Discount = value ?? 0;
    }

    private Task OnEnterPressed()
    {
        // Passes 0 rather than null when the field is empty.
        return OnEnterPress.InvokeAsync(Discount ?? 0);
    }

    public Task<bool> IsValid()
    {
        var max = 100;

        // Comparisons with a null Discount are false, so an empty field counts as valid. 0 and 100
        // pass, while -1 and 100.01 fail.
        if (Discount > max || Discount < 0)
        {
            Error = true;
            return Task.FromResult(false);
        }

        Error = false;

        return Task.FromResult(true);
    }

    protected async Task InputAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender && Input is not null)
        {
            await Input.FocusAsync();
        }
    }
}
