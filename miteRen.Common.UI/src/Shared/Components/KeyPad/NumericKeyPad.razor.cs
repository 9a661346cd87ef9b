/*
 * Renders a numeric keypad built by hand in the render tree. The top row holds a read-only value
 * box with an optional sign toggle and a backspace button. Below it are digits 1–9 in a 3x3 grid,
 * then a bottom row with clear or decimal comma, zero, and confirm. Button presses, and key
 * presses on the wrapping div when KeyboardEnabled is set, all go through OnButtonClicked. That
 * method edits the Value string, raises ValueChanged after each handled action, and on confirm
 * passes a NumericKeyPadValue clamped to MinValue/MaxValue to OnValueConfirmed. A private
 * firstInput flag, shared by the handlers, SetValueAsync and OnInitialized, makes the first digit
 * after a confirm or external set replace the shown text instead of appending to it.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.FontIcons;
using miteRen.Common.UI.Shared.Model;
using miteRen.Common.UI.Helpers;

namespace miteRen.Common.UI.Shared.Components.KeyPad
{
    public class NumericKeyPad : ComponentBase
    {
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string ValueCaption { get; set; } = "";

        [Parameter]
        public bool PasswordMode { get; set; }
        
        /// <summary>
        /// Read only once, in OnInitialized, to seed the private firstInput flag; later changes to
        /// this parameter have no effect.
        /// </summary>
        [Parameter]
        public bool FirstInput { get; set; } = true;
        
        [Parameter]
        public bool AllowNegative { get; set; } = true;
        
        /// <summary>
        /// Zero swaps the comma button for a clear button and ignores comma keys; a positive count
        /// enables the comma and caps the digits typed after it.
        /// </summary>
        [Parameter]
        public int NumberOfDecimals { get; set; } = 0;

        /// <summary>
        /// MinValue and MaxValue are applied only when the value is confirmed, never while typing.
        /// </summary>
        [Parameter]
        public decimal? MinValue { get; set; } = null;

        [Parameter]
        public decimal? MaxValue { get; set; } = null;

        [Parameter]
        public string ColumnSpacing { get; set; } = "15px";

        [Parameter]
        public string RowSpacing { get; set; } = "15px";
        
        /// <summary>
        /// Enabled and ReadOnly only stop OnButtonClicked and the auto-focus; the buttons render
        /// the same either way.
        /// </summary>
        [Parameter]
        public bool Enabled { get; set; } = true;
        
        [Parameter]
        public string ButtonFillMode { get; set; } = "outline";

        [Parameter]
        public string ButtonRounded { get; set; } = "full";

        [Parameter]
        public string ButtonSize { get; set; } = "lg";

        [Parameter]
        public string ButtonWidth { get; set; } = "60px";
        
        [Parameter]
        public string ButtonHeight { get; set; } = "60px";

        [Parameter]
        public bool ResetOnValueConfirmed { get; set; } = true;

        /// <summary>
        /// The text being edited, with ',' as the decimal separator; the component overwrites it
        /// itself on every action.
        /// </summary>
        [Parameter]
        public string? Value { get; set; } = null;

        /// <summary>
        /// Copied into Value once during initialization, and only when non-empty.
        /// </summary>
        [Parameter]
        public string? CustomValue { get; set; } = null;

        /// <summary>
        /// Raised after every handled action, including confirm, so with ResetOnValueConfirmed it
        /// then carries null.
        /// </summary>
        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }
        
        [Parameter]
        public EventCallback<NumericKeyPadValue> OnValueConfirmed { get; set; }

        /// <summary>
        /// Passed straight to the grid layout; it has no default, so it is null unless the caller
        /// sets it.
        /// </summary>
        [Parameter]
        public string Width { get; set; } 
        
        [Parameter]
        public string Class { get; set; } = string.Empty;
        
        [Parameter]
        public bool KeyboardEnabled { get; set; }

        /// <summary>
        /// Captured from the confirm button and focused after each render so that keydown events
        /// reach the wrapping div.
        /// </summary>
        ElementReference? ConfirmButton { get; set; }
        
        [Parameter]
        public bool ReadOnly { get; set; }

        private TelerikTextBox? TextBox { get; set; }
        
        /// <summary>
        /// True means the next digit or comma clears Value before being appended; set after a
        /// confirm and by SetValueAsync, cleared by any edit.
        /// </summary>
        bool firstInput { get; set; } = true;

        /// <summary>
        /// Sequence numbers are literal constants; loop-built items reuse the same numbers, so a
        /// new element needs its own fixed number rather than a computed one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered before the keypad's div, outside its keydown handler.
            if (ChildContent != null)
                builder.AddContent(0, ChildContent);

            builder.OpenElement(1, "div");
            // Keys are only seen while focus is inside this div, which OnAfterRenderAsync arranges
            // by focusing the confirm button.
            builder.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyPress));
            builder.AddAttribute(3, "class", Class);

            builder.OpenComponent<TelerikGridLayout>(4);
            builder.AddComponentParameter(5, "Width", Width);
            builder.AddComponentParameter(6, "ColumnSpacing", ColumnSpacing);
            builder.AddComponentParameter(7, "RowSpacing", RowSpacing);

            // Five rows: a 48px value row followed by four button rows of ButtonHeight.
            builder.AddAttribute(8, "GridLayoutRows", (RenderFragment)(rows =>
            {
                rows.OpenComponent<GridLayoutRow>(9);
                rows.AddComponentParameter(10, "Height", "48px");
                rows.CloseComponent();

                for (int i = 0; i < 4; i++)
                {
                    rows.OpenComponent<GridLayoutRow>(11);
                    rows.AddComponentParameter(12, "Height", ButtonHeight);
                    rows.CloseComponent();
                }
            }));

            builder.AddAttribute(13, "GridLayoutColumns", (RenderFragment)(columns =>
            {
                for (int i = 0; i < 3; i++)
                {
                    columns.OpenComponent<GridLayoutColumn>(14);
                    columns.AddComponentParameter(15, "Width", ButtonWidth);
                    columns.CloseComponent();
                }
            }));

            builder.AddAttribute(16, "GridLayoutItems", (RenderFragment)(items =>
            {
                // value box with sign toggle and backspace
                items.OpenComponent<GridLayoutItem>(17);
                items.AddComponentParameter(18, "Row", (int?)1);
                items.AddComponentParameter(19, "Column", (int?)1);
                items.AddComponentParameter(20, "ColumnSpan", (int?)3);
                items.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(22, "div");
                    content.AddAttribute(23, "class", "tb-btn-container");

                    // The sign toggle exists only here; KeyPress maps no minus key, so without
                    // this button a value cannot be made negative.
                    if (AllowNegative)
                    {
                        content.OpenElement(24, "button");
                        content.AddAttribute(25, "type", "button");
                        content.AddAttribute(26, "class", "btnPlusMinus k-button k-button-flat");
                        content.AddAttribute(27, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked("plus-minus")));
                        content.AddMarkupContent(28, "<img style=\"width:16px;height:16px\" src=\"_content/miteRen.Common.UI/ico/raldarex-img-plus-minus.svg\">");
                        content.CloseElement();
                    }

                    content.OpenComponent<TelerikTextBox>(29);
                    content.AddComponentParameter(30, "Class", "key-pad-valueBox");
                    content.AddComponentParameter(31, "Password", PasswordMode);
                    content.AddComponentParameter(32, "Placeholder", ValueCaption);
                    content.AddComponentParameter(33, "Width", "100%");
                    // The box is disabled, so text changes only through the keypad buttons and
                    // KeyPress, never by typing into the box directly.
                    content.AddComponentParameter(34, "Enabled", false);
                    content.AddComponentParameter(35, "ReadOnly", ReadOnly);
                    content.AddComponentParameter(36, "Value", Value);
                    content.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Value = value));
                    content.AddComponentParameter(38, "ValueExpression", (Expression<Func<string?>>)(() => Value));
                    content.AddComponentReferenceCapture(39, reference => TextBox = (TelerikTextBox)reference);
                    content.CloseComponent();

                    content.OpenElement(40, "button");
                    content.AddAttribute(41, "type", "button");
                    content.AddAttribute(42, "class", "btnBackspace k-button k-button-flat");
                    content.AddAttribute(43, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked("backspace")));
                    content.AddMarkupContent(44, "<img style=\"width:100%;height:24px\" src=\"_content/miteRen.Common.UI/ico/raldarex-img-backspace.svg\">");
                    content.CloseElement();

                    content.CloseElement();
                }));
                items.CloseComponent();

                // digits 1-9
                for (int row = 2; row <= 4; row++)
                {
                    for (int column = 1; column <= 3; column++)
                    {
                        // Maps grid position to digit: row 3, column 2 gives (3 − 2) × 3 + 2 = 5.
                        // The string is declared inside the loop, so each button's lambda captures
                        // its own caption.
                        string caption = $"{(row - 2) * 3 + column}";

                        items.OpenComponent<GridLayoutItem>(45);
                        items.AddComponentParameter(46, "Row", (int?)row);
                        items.AddComponentParameter(47, "Column", (int?)column);
                        items.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(49, "button");
                            content.AddAttribute(50, "type", "button");
                            content.AddAttribute(51, "class", "numericBtnStyle numBtnStyleWhite k-button k-button-outline");
                            content.AddAttribute(52, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked(caption)));
                            content.AddContent(53, caption);
                            content.CloseElement();
                        }));
                        items.CloseComponent();
                    }
                }

                // clear or decimal comma
                items.OpenComponent<GridLayoutItem>(54);
                items.AddComponentParameter(55, "Row", (int?)5);
                items.AddComponentParameter(56, "Column", (int?)1);
                items.AddAttribute(57, "ChildContent", (RenderFragment)(content =>
                {
                    // With no decimals the slot holds a clear button that empties Value; with
                    // decimals it holds the comma, and only backspace removes characters.
                    if (NumberOfDecimals == 0)
                    {
                        content.OpenElement(58, "button");
                        content.AddAttribute(59, "type", "button");
                        content.AddAttribute(60, "class", "numericBtnStyle numBtnStyleRed k-button");
                        content.AddAttribute(61, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked("X")));
                        content.OpenComponent<Telerik.Blazor.Components.Common.Icon.TelerikIcon>(62);
                        content.AddComponentParameter(63, "Icon", FontIcon.X);
                        content.CloseComponent();
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(64, "button");
                        content.AddAttribute(65, "type", "button");
                        content.AddAttribute(66, "class", "numericBtnStyle numBtnStyleWhite k-button");
                        content.AddAttribute(67, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked(",")));
                        content.AddContent(68, ",");
                        content.CloseElement();
                    }
                }));
                items.CloseComponent();

                // zero
                items.OpenComponent<GridLayoutItem>(69);
                items.AddComponentParameter(70, "Row", (int?)5);
                items.AddComponentParameter(71, "Column", (int?)2);
                items.AddAttribute(72, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(73, "button");
                    content.AddAttribute(74, "type", "button");
                    content.AddAttribute(75, "class", "numericBtnStyle numBtnStyleWhite k-button");
                    content.AddAttribute(76, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked("0")));
                    content.AddContent(77, "0");
                    content.CloseElement();
                }));
                items.CloseComponent();

                // confirm
                items.OpenComponent<GridLayoutItem>(78);
                items.AddComponentParameter(79, "Row", (int?)5);
                items.AddComponentParameter(80, "Column", (int?)3);
                items.AddAttribute(81, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(82, "button");
                    content.AddAttribute(83, "type", "button");
                    content.AddAttribute(84, "class", "numericBtnStyle numBtnStyleGreen k-button");
                    content.AddAttribute(85, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonClicked("OK")));
                    // Stores the confirm button's reference for OnAfterRenderAsync.
                    content.AddElementReferenceCapture(86, element => ConfirmButton = element);
                    content.OpenComponent<Telerik.Blazor.Components.Common.Icon.TelerikIcon>(87);
                    content.AddComponentParameter(88, "Icon", FontIcon.Check);
                    content.CloseComponent();
                    content.CloseElement();
                }));
                items.CloseComponent();
            }));

            builder.CloseComponent();
            builder.CloseElement();

            // The style block is re-emitted with the component on every render, and one rule in it
            // depends on AllowNegative.
            builder.OpenElement(89, "style");
            builder.AddMarkupContent(90, """
                .portrait .tb-btn-container {
                    height: 48px;
                }

                .tb-btn-container {
                    position: relative;
                }

                .tb-btn-container .k-disabled {
                    opacity: 1;
                    font-weight: 400;
                }

                .portrait .tb-btn-container .k-disabled {
                    height: 48px !important;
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

                .portrait .btnBackspace {
                    height: 44px;
                    width: 44px;
                    right: 0px;
                    top: 1px;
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

                .portrait .btnPlusMinus {
                    height: 46px;
                    width: 46px;
                    top: 1px;
                    left: 1px;
                }

                .portrait .btnPlusMinus {
                    position: absolute;
                    z-index: 1;
                    height: 46px;
                    width: 46px;
                    top: 1px;
                    left: 1px;
                    padding: 0px !important;
                }

                .tb-btn-container .k-textbox input {
                    font-size: 16px;
                    padding-right: 35px;
                    padding-left:
                """ + " ");
            // Closes the padding-left declaration started in the markup above. 35px leaves room
            // for the sign toggle over the input's left edge, and 8px is used when the toggle is
            // not rendered.
            builder.AddContent(91, AllowNegative ? "35px" : "8px");
            builder.AddMarkupContent(92, """
                ;
                }

                .mobile .numericBtnStyle.k-button {
                    height: 100% !important;
                }

                .numericBtnStyle {
                    width: 100%;
                    height: 100%;
                    font-weight: 500;
                    font-family: "Open Sans";
                    font-size: 22px;
                    box-shadow: 0px 1px 1px #00000029 ;
                    border-radius: 50%;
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

                .numBtnStyleRed
                {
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

                .numBtnStyleGreen:hover
                {
                    background-color: #839218;
                    border-color: #839218;
                    border-width: 2px;
                    color: white;
                }
                .numBtnStyleGreen:focus {
                    box-shadow: 0 0 0px 2px #FBFBFB;
                }

                .key-pad-valueBox .k-input-inner {
                    text-align: center;
                }
                """);
            builder.CloseElement();
        }

        /// <summary>
        /// Runs after every render, so each value change moves focus back to the confirm button. It
        /// does this only when keyboard input is enabled, the pad is enabled and not read-only, and
        /// the device is not mobile.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
          await  base.OnAfterRenderAsync(firstRender);
            if (this.KeyboardEnabled && this.Enabled && !ReadOnly)
            {
                if (this.ConfirmButton != null && MobileHelper.IsMobile == false)
                {
                    // Waits 150 ms before focusing; any exception from FocusAsync is swallowed so
                    // a failed focus never breaks rendering.
                    await Task.Delay(150);

                    try
                    {
                        await this.ConfirmButton.GetValueOrDefault().FocusAsync();

                    }
                    catch
                    {

                    }
                }
            }
        }
            
        /// <summary>
        /// Runs once. A non-empty CustomValue replaces Value, and FirstInput false makes the first
        /// digit append to that initial text instead of replacing it.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (! string.IsNullOrEmpty(CustomValue))
                    Value = CustomValue;

            if (FirstInput == false)
                firstInput = FirstInput;
        }
       
        /// <summary>
        /// Central handler for every button and mapped key. It edits Value according to the action,
        /// then raises ValueChanged, except on the early returns.
        /// </summary>
        private async Task OnButtonClicked(string action)
        {
            if (!Enabled || ReadOnly)
                return;

            // Confirm and backspace on a null Value return without raising anything. An empty
            // string is not null, so confirming "" still builds a value and raises both callbacks.
            if (action=="OK"|| action == "backspace")
            {
                if (Value == null)
                    return;
            }

            // An empty or null Value becomes "-" and firstInput is cleared, so the next digit is
            // appended after the sign. For example, "-" then 4 gives "-4".
            if (action == "plus-minus")
            {
                if (string.IsNullOrEmpty(Value))
                {
                    Value = "-";
                    firstInput = false;
                }
                else
                {
                    // Recognises both the ASCII hyphen and the Unicode minus sign as an existing
                    // sign, but adding a sign always uses the ASCII hyphen.
                    if (Value.StartsWith("-") || Value.StartsWith("−"))
                        Value = Value.Substring(1);
                    else
                        Value = "-" + Value;
                }
                
            }
            else
            if (action == "backspace")
            {
                if (!string.IsNullOrEmpty(Value))
                {
                    // Drops the last character, for example "-5" becomes "-" and "0," becomes "0";
                    // an empty Value is left as is.
                    Value = Value[..^1];
                    firstInput = false;
                }
            }
            else
            if (action == "X")
            {
                Value = string.Empty;
            }
            else
            if (action == "OK")
            {
                // The value object is built from the current text before any reset, so the
                // callback receives what was entered even though the box is then cleared.
                var numericKeyPadValue = new NumericKeyPadValue(NumberOfDecimals) { ValueAsText = Value };
                if (MinValue != null)
                {
                    // Lifted comparisons with a null ValueAsDecimal are false, so an unset decimal
                    // is never clamped. With MinValue 5 and an entered 3, ValueAsDecimal becomes
                    // 5.
                    if (numericKeyPadValue.ValueAsDecimal < MinValue && numericKeyPadValue.ValueAsDecimal != null && MinValue != null)
                        numericKeyPadValue.ValueAsDecimal = MinValue;
                }

                if (MaxValue != null)
                {
                    if (numericKeyPadValue.ValueAsDecimal > MaxValue && numericKeyPadValue.ValueAsDecimal != null && MaxValue != null)
                        numericKeyPadValue.ValueAsDecimal = MaxValue;
                }

                // When the reset is off the confirmed text stays visible, but firstInput is still
                // set, so the next digit replaces it. For example, "12" then 3 gives "3".
                if (ResetOnValueConfirmed)
                    Value=null;

                firstInput = true;

                // OnValueConfirmed is awaited before ValueChanged is raised below.
                await OnValueConfirmed.InvokeAsync(numericKeyPadValue);
            }
            else
            {
                // Clearing happens before ValidateInput, so validation sees the emptied Value. A
                // first "0" with decimals enabled therefore becomes "0,".
                if (firstInput)
                {
                    Value = string.Empty;
                    firstInput = false;
                }
                // ValidateInput may return an empty string to reject the keystroke, or a longer
                // string such as "0," to replace a bare comma or zero.
                string validatedValue = ValidateInput(action);
                if (!string.IsNullOrEmpty(validatedValue))
                {
                    Value += validatedValue;
                }
            }

            await ValueChanged.InvokeAsync(Value);
        }

        /// <summary>
        /// Returns the text to append for a digit or comma given the current Value. It returns an
        /// empty string to block the input. The comma checks run before the precision check, and
        /// the precision check applies only to digits.
        /// </summary>
        private string ValidateInput(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            char firstChar = input[0];
            // A null Value yields -1, so it counts as having no comma.
            int commaIndex = Value?.IndexOf(',') ?? -1;
            bool commaExists = commaIndex >= 0;

            // Block second comma
            if (firstChar == ',' && commaExists)
                return string.Empty;

            // Handle comma at empty string => "0,"
            if (firstChar == ',' && string.IsNullOrEmpty(Value))
                return "0,";

            // Limit decimal precision
            if (commaExists && NumberOfDecimals > 0 && Char.IsDigit(firstChar))
            {
                // Counts the characters after the comma. For "12,3" the comma is at index 2, so 4
                // − 1 − 2 = 1 decimal; with NumberOfDecimals 2 one more digit is accepted, and at
                // "12,34" further digits are rejected.
                int decimalsEnteredCount = Value!.Length - 1 - commaIndex;
                if (decimalsEnteredCount >= NumberOfDecimals)
                    return string.Empty;
            }

            // Convert "0" at start into "0," if decimals allowed
            if (string.IsNullOrEmpty(Value) && firstChar == '0' && NumberOfDecimals > 0)
                return "0,";
            
            // A comma typed after a lone sign passes through, so "-" then comma gives "-,". With
            // NumberOfDecimals 0, zeros are never converted, so "0" then 0 gives "00".
            return input;
        }

       
        /// <summary>
        /// Uses the physical key Code, not the produced character, so digit keys map the same
        /// regardless of Shift or keyboard layout. Delete behaves like backspace.
        /// </summary>
        async Task KeyPress(KeyboardEventArgs args)
        {
            if (!KeyboardEnabled)
                return;

            // Only digit-row and numpad digit codes are accepted; the digit is taken from the last
            // character of the code, for example "Numpad7" gives "7".
            string[] validKeys = { "Numpad0", "Numpad1", "Numpad2", "Numpad3", "Numpad4", "Numpad5", "Numpad6", "Numpad7", "Numpad8", "Numpad9", "Digit0", "Digit1", "Digit2", "Digit3", "Digit4", "Digit5", "Digit6", "Digit7", "Digit8", "Digit9" };

            if (args.Code == "Enter" || args.Code == "NumpadEnter")            
                await OnButtonClicked("OK");            
            else
            if (args.Code == "Backspace" || args.Code == "Delete")            
                await OnButtonClicked("backspace");            
            else
            if (NumberOfDecimals > 0 && (args.Code == "Comma" || args.Code == "Period" || args.Code == "NumpadDecimal"))                   
                await OnButtonClicked(",");
            else
            if (validKeys.Contains(args.Code))
                await OnButtonClicked(args.Code[^1].ToString());
        }

        /// <summary>
        /// Focuses the value box once it has been captured, otherwise completes immediately.
        /// </summary>
        public Task FocusAsync()
        {
            return TextBox?.FocusAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Replaces the shown text from outside without raising ValueChanged. It sets firstInput so
        /// the next digit starts a fresh value, and schedules a re-render through the component's
        /// dispatcher.
        /// </summary>
        public Task SetValueAsync(string value)
        {
            Value = value;
            firstInput = true;
            return InvokeAsync(StateHasChanged);
        }
    }
}
