/*
 * A decimal input that pairs an SNumericTextBox with an optional button opening a NumericKeyPad
 * dialog. Typed values pass through ValueHasChanged, which clamps them to MinValue and MaxValue
 * before raising ValueChanged and then OnValueHasChanged. Keypad results skip that clamp; instead,
 * MinValue and MaxValue are passed into the dialog. On mobile the box is read-only and focusing it
 * opens the keypad. On desktop, focus selects the text through JS, F1 opens the keypad and Enter
 * raises OnEnterKeyDown.
 */
namespace miteRen.Common.UI.Shared.Components.KeyPad;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using Telerik.Blazor.Components;

public class SNumericKeyPadInput : ComponentBase
{
    /// <summary>
    /// If left null, OnInitialized fills it with a generated id. It serves both as the inner box's
    /// element id and as the selectText target.
    /// </summary>
    [Parameter]
    public string Id { get; set; } = default!;
    [Parameter]
    public string? Format { get; set; }
    [Parameter]
    public decimal? Value { get; set; }
    [Parameter]
    public EventCallback<decimal?> ValueChanged { get; set; }
    [Parameter]
    public EventCallback<object> OnChange { get; set; }
    /// <summary>
    /// MinValue and MaxValue are applied by clamping in ValueHasChanged and are also handed to the
    /// keypad. Min and Max below go straight to the inner box and default to the full decimal
    /// range.
    /// </summary>
    [Parameter]
    public decimal? MinValue { get; set; }
    [Parameter]
    public decimal? MaxValue { get; set; }
    [Parameter]
    public decimal? Min { get; set; } = decimal.MinValue;
    [Parameter]
    public decimal? Max { get; set; } = decimal.MaxValue;
    [Parameter]
    public string Placeholder { get; set; } = null!;
    [Parameter]
    public bool InputEnabled { get; set; } = true;
    [Parameter]
    public bool KeyPadEnabled { get; set; } = true;
    [Parameter]
    public bool KeyPadIsVisible { get; set; } = true;

    [Parameter]
    public EventCallback<decimal?> OnValueHasChanged { get; set; }
    [Parameter]
    public EventCallback<object> OnEnterKeyDown { get; set; }
    [Parameter]
    public int NumberOfDecimals { get; set; } = 2;
    [Parameter]
    public bool ThousandSeparator { get; set; } = true;
    /// <summary>
    /// Forwarded unchanged to the inner box as its DebounceDelay, in milliseconds.
    /// </summary>
    [Parameter]
    public int DebouceDelay { get; set; } = 150;
    [Parameter]
    public string Width { get; set; } = "100%";
    /// <summary>
    /// Called after every render, not only the first, following a 250 ms delay.
    /// </summary>
    [Parameter]
    public Func<bool, Task>? AfterRenderAsync { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Inject]
    private IJSRuntime _js { get; set; } = null!;
    [Inject]
    private ISDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Set while a keypad dialog is open, so a second trigger (focus, F1 or the button) does not
    /// open another one.
    /// </summary>
    private bool IsKeypadShown { get; set; } = false;

    /// <summary>
    /// Null until the first render captures the inner box, which FocusAsync handles.
    /// </summary>
    SNumericTextBox<decimal?>? CtrlRef;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (Id == null)
            Id = "ctrl" + GuidHelper.GetUUID();
    }

    public Task FocusAsync() => CtrlRef?.FocusAsync() ?? Task.CompletedTask;

    private Task OnChanged(object value) => OnChange.InvokeAsync(value);

    private async Task ValueHasChanged(decimal? value)
    {
        // A null value is treated as 0 once any bound is set. With MinValue 1, null becomes 1.
        // With only MaxValue 10, null becomes 0. Null survives only when neither bound is set.
        if (MinValue.HasValue)
            value = Math.Max(MinValue.Value, value ?? 0);

        if (MaxValue.HasValue)
            value = Math.Min(MaxValue.Value, value ?? 0);

        // The local Value is updated first, so the component shows the clamped number even if the
        // parent does not bind ValueChanged.
        Value = value;

        await ValueChanged.InvokeAsync(value);

        // Raised after ValueChanged, so listeners run once the parent's binding already holds the
        // new value.
        await OnValueHasChanged.InvokeAsync(Value);
    }

    private async Task KeyHandlerNtb(KeyboardEventArgs e)
    {
        // Compares physical key codes, so both the main and numeric-pad Enter keys count. F1 is
        // ignored while the keypad is disabled.
        if (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))
            await OnEnterKeyDown.InvokeAsync(this);
        else if (e.Code.Equals("F1") && KeyPadEnabled)
            await OnShowKeypadClicked();
    }

    private async Task FocusInHandler(FocusEventArgs e)
    {
        // On mobile, focusing opens the keypad instead of selecting text, which matches the box
        // being read-only there.
        if (!MobileHelper.IsMobile)
            await _js.InvokeVoidAsync("selectText", Id, true);
        else
            await OnShowKeypadClicked();
    }

    private string GetDisplayFormat()
    {
        // The + binds tighter than ??, so with no Format and NumberOfDecimals 2 this gives "n2".
        return Format ?? "n" + NumberOfDecimals;
    }

    private async Task OnShowKeypadClicked()
    {

        // Returns at once if a dialog is already open, for example when focus-in and a button
        // click arrive together.
        if (IsKeypadShown)
            return;

        try
        {
            IsKeypadShown = true;
            // Declared before Show so the confirm callback can capture it. It is assigned when
            // Show returns, before the user can confirm.
            ISDialogReference? dialog = null;

            // Create numeric keypad window and wait for result
            dialog = DialogService.Show<NumericKeyPad>("", p =>
            {
                if (Value != null)
                    p.Add("Value", Value.Value.ToString("n" + NumberOfDecimals));

                if (MinValue != null)
                    p.Add("MinValue", MinValue);

                if (MaxValue != null)
                    p.Add("MaxValue", MaxValue);

                p.Add("NumberOfDecimals", NumberOfDecimals);

                // The keypad's decimal is taken as-is, without the MinValue/MaxValue clamp. The
                // order is: notify the parent, close the dialog, raise OnValueHasChanged, then
                // refocus on desktop.
                p.Add("OnValueConfirmed", EventCallback.Factory.Create(this, async (Model.NumericKeyPadValue value) => {

                    Value = value.ValueAsDecimal;

                    await ValueChanged.InvokeAsync(Value);

                    dialog?.DialogInstance?.Close();

                    await OnValueHasChanged.InvokeAsync(Value);

                    // za WEB
                    if (!MobileHelper.IsMobile)
                        await FocusAsync();
                }));

            }, o =>
            {
                o.AddCancelButton();
                o.Header = false;
                o.HideDefaultFooterButtons = true;
                o.MinWidth = null;
                o.FinalClass = "s-numeric-keypad-dialog";
            });

            // wait for result
            await dialog.Result;
        }
        finally
        {
            IsKeypadShown = false;
        }

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // The callback runs on every render, and firstRender is passed so it can tell the first
        // from later ones.
        if (AfterRenderAsync != null)
        {
            await Task.Delay(250); // cekamo 0,25s da se ozbilji input
            await AfterRenderAsync.Invoke(firstRender);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "tb-btn-container");
        builder.AddAttribute(2, "style", "width: " + Width + ";");
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyHandlerNtb));
        builder.AddAttribute(4, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, FocusInHandler));
        // Clicks in the box or on the keypad button stop here and do not reach click handlers on
        // enclosing elements.
        builder.AddEventStopPropagationAttribute(5, "onclick", true);

        builder.OpenComponent<SNumericTextBox<decimal?>>(6);
        builder.AddComponentParameter(7, "Id", Id);
        builder.AddComponentParameter(8, "Class", "valueBox " + (InputEnabled ? "" : "valueBoxDisabled"));
        builder.AddComponentParameter(9, "Width", Width);
        builder.AddComponentParameter(10, "Decimals", NumberOfDecimals);
        builder.AddComponentParameter(11, "Format", GetDisplayFormat());
        builder.AddComponentParameter(12, "Min", Min);
        builder.AddComponentParameter(13, "Max", Max);
        builder.AddComponentParameter(14, "Arrows", false);
        builder.AddComponentParameter(15, "Enabled", InputEnabled);
        builder.AddComponentParameter(16, "Value", Value);
        builder.AddComponentParameter(17, "Placeholder", Placeholder);
        builder.AddComponentParameter(18, "DebounceDelay", DebouceDelay);
        builder.AddComponentParameter(19, "OnChange", EventCallback.Factory.Create<object>(this, OnChanged));
        builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, ValueHasChanged));
        // On mobile the box is always read-only, so values arrive only through the keypad opened
        // on focus.
        builder.AddComponentParameter(21, "ReadOnly", ReadOnly || MobileHelper.IsMobile);
        builder.AddComponentReferenceCapture(22, component => CtrlRef = (SNumericTextBox<decimal?>)component);
        builder.CloseComponent();

        // Mobile read-only is not part of this check, so the button still appears on mobile.
        // KeyPadEnabled only disables the button; it does not hide it.
        if (KeyPadIsVisible && !ReadOnly && InputEnabled)
        {
            builder.OpenComponent<SWhiteButton>(23);
            builder.AddComponentParameter(24, "Enabled", KeyPadEnabled);
            builder.AddComponentParameter(25, "Class", "btnKeyPad");
            builder.AddComponentParameter(26, "FillMode", "flat");
            builder.AddComponentParameter(27, "Shadow", false);
            // The same guarded method serves the button, F1 and mobile focus, so only one dialog
            // can be open at a time.
            builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnShowKeypadClicked));
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(30, """<img style="width: 20px; height: 20px;" src="_content/miteRen.Common.UI/ico/raldarex-img-keypad.svg">""");
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();

        // The style block is emitted after the span, outside it, once for every rendered instance.
        builder.AddMarkupContent(32, """
            <style>

                .portrait .tb-btn-container {
                    height: 48px;
                }

                .tb-btn-container {
                    display: inline-block;
                    max-width: 100%;
                    position: relative;
                    vertical-align: top;
                }

                .tb-btn-container .k-disabled {
                    opacity: 1;
                }

                .btnKeyPad {
                    position: absolute;
                    z-index: 1;
                    top: 50%;
                    right: 3px;
                    padding: 0px !important;
                    transform: translateY(-50%);
                }

                .portrait .btnKeyPad.k-button {
                    height: 44px !important;
                    min-height: 44px;
                    width: 44px;
                    top: 50%;
                    right: 1px;
                }

                .mobile .btnKeyPad.k-button {
                    top: 1px;
                    bottom: 1px;
                    right: 1px;
                    height: auto !important;
                    min-height: 0 !important;
                    transform: none;
                }

                .tb-btn-container .k-textbox input {
                    font-size: 16px;
                    padding-right: 35px;
                }

                .valueBox .k-input-inner {
                    text-align: left;
                }

                .valueBoxDisabled .k-input-inner {
                    background-color: #f6f6f6;
                }

            </style>
            """);
    }
}
