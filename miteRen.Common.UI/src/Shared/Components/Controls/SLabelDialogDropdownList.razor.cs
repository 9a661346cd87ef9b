/*
 * Shows a labelled button with the text of the Data item whose value matches Value, and opens a
 * value-selection dialog through FlexibleDialogService when the button is clicked. A result that
 * is not cancelled and whose Data is a TValue becomes the new Value and is reported through
 * ValueChanged. ValueField and TextField name properties that are read from each item by
 * reflection, and an empty name means the item itself is used. Item values that are not already
 * TValue are converted, and items that cannot be converted fall back to default. Clicks on the
 * surrounding paragraph go to FieldClick, but button clicks stop propagating and only open the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SLabelDialogDropdownList<TItem, TValue> : ComponentBase
    {
        /// <summary>
        /// The whole stylesheet is emitted as markup after the field on every render of every
        /// instance.
        /// </summary>
        private const string DialogDropdownStyles =
            "<style>\r\n    .s-dialog-dropdown-field {\r\n        position: relative;\r\n        width: 100%;\r\n        max-width: 100%;\r\n        height: 30px;\r\n        min-height: 30px;\r\n        display: flex;\r\n        align-items: center;\r\n        box-sizing: border-box;\r\n        padding: 0 34px 0 8px;\r\n        border: 1px solid #E6E6E6;\r\n        border-radius: 4px;\r\n        background-color: #FFFFFF;\r\n        color: #121212;\r\n        font-family: \"Open Sans\", sans-serif;\r\n        font-size: 14px;\r\n        line-height: 20px;\r\n        text-align: left;\r\n        cursor: pointer;\r\n    }\r\n\r\n"
            + "    .s-dialog-dropdown-field:hover,\r\n    .s-dialog-dropdown-field:focus {\r\n        border-color: #0072BC;\r\n        outline: none;\r\n    }\r\n\r\n"
            + "    .s-dialog-dropdown-field:disabled {\r\n        cursor: default;\r\n        opacity: 0.75;\r\n    }\r\n\r\n"
            + "    .s-dialog-dropdown-value {\r\n        min-width: 0;\r\n        flex: 1;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n    }\r\n\r\n"
            + "    .s-dialog-dropdown-icon {\r\n        position: absolute;\r\n        right: 8px;\r\n        color: #717173;\r\n        font-size: 16px;\r\n        pointer-events: none;\r\n    }\r\n\r\n"
            + "    .portrait .s-dialog-dropdown-field {\r\n        min-height: 48px;\r\n    }\r\n\r\n"
            + "    .mobile .s-dialog-dropdown-field {\r\n        min-width: 40px;\r\n        min-height: 40px;\r\n        height: 40px !important;\r\n    }\r\n</style>";

        [Parameter]
        public List<TItem> Data { get; set; } = new();

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public string DialogTitle { get; set; } = string.Empty;

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public string ValueField { get; set; } = string.Empty;

        [Parameter]
        public string TextField { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string FieldClass { get; set; } = string.Empty;

        [Parameter]
        public string LabelClass { get; set; } = string.Empty;

        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        [Parameter]
        public string Width { get; set; } = string.Empty;

        [Parameter]
        public string DefaultText { get; set; } = string.Empty;

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public Expression<Func<TValue>> For { get; set; }

        [Inject]
        private FlexibleDialogService DialogService { get; set; }

        /// <summary>
        /// Set only once in OnInitialized, so changing For on a later render does not update the
        /// required marker.
        /// </summary>
        private bool IsRequired { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
            builder.AddAttribute(2, "class", "label-input " + Class);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "input-label-container");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "input-label " + LabelClass);
            builder.AddContent(7, Label);
            if (IsRequired)
            {
                builder.AddMarkupContent(8, "<span class=\"field-required\">*</span>");
            }
            builder.AddMarkupContent(9, "<div class=\"input-background-gray\"></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "\r\n\r\n    ");

            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "id", Id);
            builder.AddAttribute(13, "type", "button");
            builder.AddAttribute(14, "class", "k-input k-dropdown s-field-width s-dialog-dropdown-field " + FieldClass);
            builder.AddAttribute(15, "style", GetStyle());
            // Either flag disables the button, and OpenDialog checks the same condition again
            // before showing the dialog.
            builder.AddAttribute(16, "disabled", !Enabled || ReadOnly);
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
            // Stops the browser click from bubbling up to the paragraph, so opening the dialog
            // does not also raise FieldClick.
            builder.AddEventStopPropagationAttribute(18, "onclick", true);

            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "s-dialog-dropdown-value");
            builder.AddContent(21, GetSelectedText(Value));
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n        <span class=\"raldarex-img-down s-dialog-dropdown-icon\" aria-hidden=\"true\"></span>");
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(23, "\r\n\r\n\r\n");
            builder.AddMarkupContent(24, DialogDropdownStyles);
        }

        protected override void OnInitialized()
        {
            // Recognises only a direct property access such as () => model.Name where Name has
            // [Required]; fields and any expression that is not a plain member access leave
            // IsRequired false.
            if (For?.Body is MemberExpression memberExpression
                && memberExpression.Member is PropertyInfo property
                && property.GetCustomAttribute<RequiredAttribute>() != null)
            {
                IsRequired = true;
            }
        }

        private string GetSelectedText(TValue value)
        {
            // TryGetSelectedText already sets DefaultText when nothing matches, so both paths
            // agree; unmatched and unset values show DefaultText.
            if (!TryGetSelectedText(value, out var selectedText))
            {
                return DefaultText;
            }

            return selectedText;
        }

        private bool TryGetSelectedText(TValue value, out string selectedText)
        {
            // Linear scan where the first match wins, so if two items share a value, the earlier
            // item's text is shown.
            foreach (var item in Data)
            {
                if (ValuesEqual(GetItemValue(item), value))
                {
                    selectedText = GetItemText(item);
                    return true;
                }
            }

            selectedText = DefaultText;
            return false;
        }

        private async Task OpenDialog()
        {
            if (!Enabled || ReadOnly)
            {
                return;
            }

            // When DialogTitle is blank the Label is used as the title, and the current Value is
            // passed along with the field names.
            var result = await DialogService.ShowValueSelection(
                string.IsNullOrWhiteSpace(DialogTitle) ? Label : DialogTitle,
                Data,
                Value,
                ValueField,
                TextField);

            // A null or cancelled result leaves Value unchanged, and so does a result whose Data
            // is not a TValue; for a reference-type TValue this includes null Data, so null can
            // never be selected here.
            if (result != null && !result.Cancelled)
            {
                if (result.Data is TValue selectedValue)
                {
                    await OnDialogValueSelected(selectedValue);
                }
            }
        }

        private async Task OnDialogValueSelected(TValue selectedValue)
        {
            // Value is stored locally before notifying the parent, so the button text updates even
            // when the parent does not bind back; the re-render is then requested through
            // InvokeAsync.
            Value = selectedValue;
            await ValueChanged.InvokeAsync(selectedValue);
            await InvokeAsync(StateHasChanged);
        }

        private Task OnFieldClick(MouseEventArgs args)
        {
            return FieldClick.InvokeAsync((args, this));
        }

        private string GetStyle()
        {
            if (!string.IsNullOrWhiteSpace(Width))
            {
                // Width is used verbatim as CSS, so "200px" gives "width: 200px".
                return $"width: {Width}";
            }

            return string.Empty;
        }

        private TValue GetItemValue(TItem item)
        {
            var value = GetPropertyValue(item, ValueField);

            if (value is TValue typedValue)
            {
                return typedValue;
            }

            // An item whose value can neither be cast nor converted yields default, so it will
            // match when Value itself is default, for example 0 for int.
            if (TryConvertValue(value, out var convertedValue))
            {
                return convertedValue;
            }

            return default;
        }

        private string GetItemText(TItem item)
        {
            // A missing property or a null value shows as an empty string.
            return GetPropertyValue(item, TextField)?.ToString() ?? string.Empty;
        }

        private static object GetPropertyValue(TItem item, string propertyName)
        {
            if (item == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return item;
            }

            // The lookup uses the item's runtime type and public properties; a name that does not
            // exist yields null.
            return item.GetType().GetProperty(propertyName)?.GetValue(item);
        }

        private static bool ValuesEqual(TValue first, TValue second)
        {
            // Strings are compared case-sensitively by code point, so "abc" does not equal "ABC".
            if (first is string firstString && second is string secondString)
            {
                return string.Equals(firstString, secondString, StringComparison.Ordinal);
            }

            return EqualityComparer<TValue>.Default.Equals(first, second);
        }

        private static bool TryConvertValue(object value, out TValue convertedValue)
        {
            convertedValue = default;

            if (value == null)
            {
                return false;
            }

            // Nullable targets convert to their underlying type, for example int? becomes int, so
            // Convert and Enum work on the real type.
            var valueType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

            try
            {
                if (valueType.IsEnum)
                {
                    // A string is first tried as an enum member name, such as "Red".
                    if (value is string enumName && Enum.TryParse(valueType, enumName, out var enumValue))
                    {
                        convertedValue = (TValue)enumValue;
                        return true;
                    }

                    // Any other value is treated as the enum's number; types that Enum.ToObject
                    // rejects throw and end in the catch below.
                    convertedValue = (TValue)Enum.ToObject(valueType, value);
                    return true;
                }

                // Handles cases such as long 5 becoming int 5 or the string "12" becoming 12.
                convertedValue = (TValue)Convert.ChangeType(value, valueType);
                return true;
            }
            catch
            {
                // Every conversion exception, such as a FormatException for "abc" or an
                // OverflowException for 5000000000 into int, turns into a failed conversion, and
                // the caller then uses default.
                return false;
            }
        }
    }
}
