/*
 * Renders a decimal SNumericTextBox inside styled containers and hands its current value to a host
 * through GetComponentData, wrapped as a NumericKeyPadValue. Value can be seeded from CustomValue
 * at initialization. After that, the inner box's ValueChanged writes straight back into Value, so
 * GetComponentData always reads the latest typed number. Initialization also calls the JS function
 * selectText on the fixed element id "numericTextBox", which is the same id given to the inner
 * box. The trailing style block has a left padding that depends on AllowNegative.
 */
namespace miteRen.Common.UI.Shared.Components.KeyPad;

using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;

public class NumericTextBox : ComponentBase, IComponentDataProvider
{


    /// <summary>
    /// Used only once, during initialization, to call selectText.
    /// </summary>
    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// When false, the minimum handed to the inner box is raised to at least 0, and the input's
    /// left padding shrinks from 35px to 8px.
    /// </summary>
    [Parameter]
    public bool AllowNegative { get; set; } = true;

    [Parameter]
    public int NumberOfDecimals { get; set; }

    [Parameter]
    public decimal? MinValue { get; set; }

    [Parameter]
    public decimal? MaxValue { get; set; }

    [Parameter]
    public decimal? Value { get; set; }

    /// <summary>
    /// Replaces Value at initialization unless it is null or 0. For example, CustomValue 0 with
    /// Value 5 keeps 5, while CustomValue 7 turns Value into 7.
    /// </summary>
    [Parameter]
    public decimal? CustomValue { get; set; }

    [Parameter]
    public bool FirstInput { get; set; } = true;

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;


    /// <summary>
    /// Set by the reference capture during rendering, so it stays null until the first render
    /// completes.
    /// </summary>
    private SNumericTextBox<decimal?> TextBox { get; set; } = default!;

    /// <summary>
    /// Starts true and is copied from FirstInput only when that parameter is false.
    /// </summary>
    private bool firstInput { get; set; } = true;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if(CustomValue != null && CustomValue != 0)
            Value = CustomValue;

        if (!FirstInput)
            firstInput = FirstInput;

        // Targets the same fixed id that BuildRenderTree assigns to the inner text box.
        await JS.InvokeVoidAsync("selectText", "numericTextBox", false, 150);
    }

    /// <summary>
    /// Before the first render TextBox is still null, so this returns a completed task instead of
    /// focusing.
    /// </summary>
    public Task FocusAsync() => TextBox?.FocusAsync() ?? Task.CompletedTask;

    public async Task<object> GetComponentData()
    {
        // Value.ToString() on a null decimal? gives an empty string. A non-null value is formatted
        // with the current culture, not with NumberOfDecimals.
        return await Task.FromResult(new miteRen.Common.UI.Shared.Model.NumericKeyPadValue(NumberOfDecimals) { ValueAsText = Value.ToString(), ValueAsDecimal = this.Value });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Any caller-supplied content is rendered before the input container, not inside it.
        if (ChildContent != null)
            builder.AddContent(0, ChildContent);

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", Class);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "tb-btn-container");
        builder.OpenComponent<SNumericTextBox<decimal?>>(5);
        builder.AddComponentParameter(6, "Id", "numericTextBox");
        builder.AddComponentParameter(7, "Class", "key-pad-valueBox");
        builder.AddComponentParameter(8, "Width", "100%");
        builder.AddComponentParameter(9, "Max", MaxValue);
        // With AllowNegative false, MinValue -5 becomes 0, null becomes 0 and 3 stays 3. With
        // AllowNegative true, MinValue is passed through unchanged.
        builder.AddComponentParameter(10, "Min", AllowNegative ? MinValue : Math.Max(0m, MinValue ?? 0m));
        builder.AddComponentParameter(11, "AutoComplete", "off");
        builder.AddComponentParameter(12, "Arrows", false);
        builder.AddComponentParameter(13, "Value", Value);
        // Only Value is updated here and no callback is raised to the parent, so the host has to
        // read the result through GetComponentData.
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => { Value = value; }));
        // Value and ValueChanged are set by hand instead of through binding syntax, so the
        // expression that binding would normally generate is supplied explicitly.
        builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<decimal?>>)(() => Value));
        builder.AddComponentReferenceCapture(16, component => TextBox = (SNumericTextBox<decimal?>)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "style");
        builder.AddMarkupContent(19, """

            .tb-btn-container {
                position: relative;
            }

            .tb-btn-container .k-disabled {
                opacity: 1;
                font-weight: 400;
            }

            .btnBackspace {
                position: absolute;
                z-index: 1;
                height: 20px;
                top: 4px;
                margin: 1px;
                right: 3px;
                padding: 0px !important;
            }

            .mobile .btnBackspace {
                min-height: 38px;
                height: 38px !important;
                top: 0;
            }

            .btnPlusMinus {
                position: absolute;
                z-index: 1;
                height: 20px;
                top: 4px;
                left: 3px;
                padding: 0px !important;
            }

            .mobile .btnPlusMinus {
                min-height: 38px;
                height: 38px !important;
                top: 1px;
            }

            .tb-btn-container .k-textbox input {
                font-size: 16px;
                padding-right: 35px;
                padding-left:
            """);
        // The padding-left value is spliced between two markup chunks. The CSS rule is only
        // complete when all three pieces are emitted in this order.
        builder.AddContent(20, AllowNegative ? "35px" : "8px");
        // This closes the padding-left declaration and the rule that the previous chunk left open.
        builder.AddMarkupContent(21, """
            ;
            }

            .numericBtnStyle {
                width: 100%;
                height: 100%;
                font-weight: 500;
                font-family: "Open Sans";
                font-size: 22px;
                box-shadow: 0px 1px 1px #00000029;
            }

            .numericBtnStyle:hover {
                font-weight: 500;
                color: black;
                background-color: #FCFCFC;
                border-color: #0072BC;
                border-width: 2px;
            }

            .numBtnStyleWhite {
                background-color: #FCFCFC;
                border-color: #FCFCFC;
                color: black;
            }

            .numBtnStyleWhite:focus {
                box-shadow: 0 0 0px 2px #FBFBFB;
            }

            .numBtnStyleRed {
                background-color: #FCFCFC;
                border-color: #FCFCFC;
                color: #D82C25;
            }

            .numBtnStyleRed:hover {
                font-weight: 500;
                color: black;
                background-color: #FCFCFC;
                border-color: #0072BC;
                border-width: 2px;
                color: #D82C25;
            }

            .numBtnStyleRed:focus {
                box-shadow: 0 0 0px 2px #FBFBFB;
            }

            .numBtnStyleGreen {
                background-color: #A3B71C;
                border-color: #A3B71C;
                color: white;
            }

            .numBtnStyleGreen:hover {
                background-color: #839218;
                border-color: #839218;
                border-width: 2px;
                color: white;
            }

            .numBtnStyleGreen:focus {
                box-shadow: 0 0 0px 2px #FBFBFB;
            }

            """);
        builder.CloseElement();
    }
}
