/*
 * Renders one numeric keypad input for an invoice discount capped at 100, and lets a dialog host
 * read the value through GetComponentData and check it through IsValid. The input writes back into
 * Discount through both ValueChanged and OnValueHasChanged. Pressing Enter passes the current
 * value to the OnEnterPress callback. IsValid sets the Error flag, and the render code reads that
 * flag to choose a message, so a message appears only after validation has run and the component
 * has rendered again.
 */
#pragma warning disable RZ10012 // Found markup element with unexpected name
#pragma warning restore RZ10012 // Found markup element with unexpected name

using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.KeyPad;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class InvoiceDiscountDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Parameter]
    public decimal? Discount { get; set; }

    [Parameter]
    public int NumberOfDecimals { get; set; } = 2;

    [Parameter]
    public EventCallback<decimal> OnEnterPress { get; set; }

    private SNumericKeyPadInput Input { get; set; } = null!;

    /// <summary>
    /// Only IsValid sets this flag. While it is true, the next render shows the message for
    /// whichever bound Discount has passed.
    /// </summary>
    private bool Error { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        const int MaximumDiscount = 100;

        builder.OpenComponent<SNumericKeyPadInput>(0);
        builder.AddComponentParameter(1, "KeyPadIsVisible", false);
        builder.AddComponentParameter(2, "MaxValue", (decimal?)MaximumDiscount);
        builder.AddComponentParameter(3, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValueChanged));
        builder.AddComponentParameter(4, "AfterRenderAsync", new Func<bool, Task>(InputAfterRenderAsync));
        builder.AddComponentParameter(5, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterPressed));
        builder.AddComponentParameter(6, "DebouceDelay", 0);
        builder.AddComponentParameter(7, "NumberOfDecimals", NumberOfDecimals);
        builder.AddComponentParameter(8, "Value", Discount);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Discount = value));
        builder.AddComponentReferenceCapture(10, value => Input = (SNumericKeyPadInput)value);
        builder.CloseComponent();

        // If Error is still set but Discount has since moved back into the 0 to 100 range, neither
        // branch matches and no message is shown.
        if (Error)
        {
            if (Discount > MaximumDiscount)
            {
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", "Error");
                builder.AddContent(13, Loc.GetInvoicesDiscountError());
                builder.CloseElement();
            }
            else if (Discount < 0)
            {
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "Error");
                builder.AddContent(16, Loc.GetInvoicesDiscountTooLowError());
                builder.CloseElement();
            }
        }

        builder.AddMarkupContent(17, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult<decimal?>(Discount); ;
    }

    private async Task OnValueChanged(decimal? value)
    {
        // A cleared input is stored here as 0 rather than null.
        Discount = value.GetValueOrDefault();

        await Task.CompletedTask;
    }

    private async Task OnEnterPressed()
    {
        // A null Discount is sent to the callback as 0.
        await OnEnterPress.InvokeAsync(Discount.GetValueOrDefault());

        await Task.CompletedTask;
    }


    public async Task<bool> IsValid()
    {
        const int MaximumDiscount = 100;

        // Lifted comparisons against a null Discount are false, so null passes as valid. Values
        // such as 150 or -5 fail.
        if (Discount > MaximumDiscount || Discount < 0)
        {
            Error = true;
            return await Task.FromResult<bool>(false);
        }

        Error = false;
        return await Task.FromResult<bool>(true);
    }

    protected async Task InputAfterRenderAsync(bool firstRender)
    {
        if (firstRender && Input is not null)
        {
            await Input.FocusAsync();
        }

        // Passes the input's render notice on to this component's own OnAfterRenderAsync.
        await OnAfterRenderAsync(firstRender);
    }
}
