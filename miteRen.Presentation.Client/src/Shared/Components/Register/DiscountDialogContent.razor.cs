/*
 * Edits a discount percentage inside a dialog. When LayoutService.Mode has its default value it
 * shows a keypad input, otherwise a plain numeric text box; both have a ceiling of 100 and write
 * back into Discount. The host reads the value through GetComponentData, where blank becomes 0,
 * and checks it with IsValid. IsValid's result sets the Error flag that decides whether an error
 * message appears on the next render. The input that was rendered is focused after the first
 * render.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Presentation.Client.Services;
using System.Linq.Expressions;

namespace miteRen.Presentation.Client.Shared.Components.Register;
public class DiscountDialogContent : ComponentBase
    , IComponentDataProvider
    , IComponentDataValidator
{
    [Inject]
    private LayoutService LayoutService { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Parameter]
    public decimal? Discount { get; set; }

    [Parameter]
    public int NumberOfDecimals { get; set; } = 2;

    [Parameter]
    public EventCallback<decimal> OnEnterPress { get; set; }
    [Parameter]
    public bool IsTouchMode { get; set; }
    SNumericKeyPadInput Input { get; set; }
    SNumericTextBox<decimal?> InputTextBox { get; set; }

    private bool Error { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The same 100 ceiling is hard-coded again in IsValid, so both must change together.
        decimal? maxDiscount = 100;

        if (LayoutService.Mode == default)
        {
            builder.OpenComponent<SNumericKeyPadInput>(0);
            builder.AddComponentParameter(1, "Width", "93%");
            builder.AddComponentParameter(2, "KeyPadIsVisible", IsTouchMode);
            builder.AddComponentParameter(3, "MaxValue", maxDiscount);
            builder.AddComponentParameter(4, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, OnValueChanged));
            builder.AddComponentParameter(5, "AfterRenderAsync", (Func<bool, Task>)InputAfterRenderAsync);
            builder.AddComponentParameter(6, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterPressed));
            builder.AddComponentParameter(7, "DebouceDelay", 0);
            builder.AddComponentParameter(8, "NumberOfDecimals", NumberOfDecimals);
            builder.AddComponentParameter(9, "Value", Discount);
            // Binds two ways; OnValueHasChanged above also writes Discount, but turns a null value
            // into 0.
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Discount = value));
            builder.AddComponentReferenceCapture(11, component => Input = (SNumericKeyPadInput)component);
            builder.CloseComponent();
            builder.AddContent(12, " ");
            builder.AddMarkupContent(13, "<span>%</span>");
        }
        else
        {
            builder.OpenComponent<SNumericTextBox<decimal?>>(14);
            builder.AddComponentParameter(15, "Width", "93%");
            builder.AddComponentParameter(16, "Max", maxDiscount);
            builder.AddComponentParameter(17, "Decimals", NumberOfDecimals);
            builder.AddComponentParameter(18, "Arrows", false);
            builder.AddComponentParameter(19, "Value", Discount);
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Discount = value));
            builder.AddComponentParameter(21, "ValueExpression", (Expression<Func<decimal?>>)(() => Discount));
            builder.AddComponentReferenceCapture(22, component => InputTextBox = (SNumericTextBox<decimal?>)component);
            builder.CloseComponent();
            builder.AddContent(23, " ");
            builder.AddMarkupContent(24, "<span>%</span>");
        }

        // Error is only set by IsValid, and each message also needs the current value out of
        // range; a null Discount compares false both ways, so no message appears.
        if (Error)
        {
            if (Discount > maxDiscount)
            {
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "Error");
                builder.AddContent(27, Loc.GetInvoicesDiscountError());
                builder.CloseElement();
            }
            else if (Discount < 0)
            {
                builder.OpenElement(28, "span");
                builder.AddAttribute(29, "class", "Error");
                builder.AddContent(30, Loc.GetInvoicesDiscountTooLowError());
                builder.CloseElement();
            }
        }

        builder.AddMarkupContent(31, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Pre-populate empty or 0 discount as blank
        if (Discount == 0)
            Discount = null;
    }



    /// <summary>
    /// Component references are captured during the first render, so whichever input was drawn is
    /// available here to receive focus.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            if (Input != null)
            {
                await Input.FocusAsync();
            }
            else if (InputTextBox != null)
            {
                await InputTextBox.FocusAsync();
            }
        }
    }

    /// <summary>
    /// A blank field is reported as 0 and returned as a boxed decimal.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        var result = Discount.GetValueOrDefault();

        return await Task.FromResult(result);
    }

    /// <summary>
    /// Turns a cleared keypad value into 0 instead of blank.
    /// </summary>
    private void OnValueChanged(decimal? value)
    {
        Discount = value.GetValueOrDefault();
    }

    private Task OnEnterPressed()
    {
        return OnEnterPress.InvokeAsync(Discount.GetValueOrDefault());
    }
    /// <summary>
    /// Accepts blank and any value from 0 to 100 inclusive. It sets Error either way, so an earlier
    /// message disappears after a passing check and a re-render.
    /// </summary>
    public Task<bool> IsValid()
    {
        if (Discount > 100)
        {
            Error = true;
            return Task.FromResult(false);
        }

        if (Discount < 0)
        {
            Error = true;
            return Task.FromResult(false);
        }

        Error = false;
        return Task.FromResult(true);
    }

    /// <summary>
    /// Passed to the keypad input as its AfterRenderAsync parameter; on a true firstRender flag it
    /// focuses the keypad input, if captured.
    /// </summary>
    protected async Task InputAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            if (Input != null)
            {
                await Input.FocusAsync();
            }
        }
    }

}
