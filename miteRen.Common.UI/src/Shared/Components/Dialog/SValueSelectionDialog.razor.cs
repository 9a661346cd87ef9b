/*
 * Lists Data as a column of buttons, one per item, reading each item's value and text by
 * reflection through the property names in ValueField and TextField. Clicking an item records it
 * as the selection, invokes ValueSelected and then TextSelected, and, when CloseOnSelection is
 * set, resolves the current FlexibleDialogService dialog as a submitted confirm. The selected item
 * carries a check icon, and its value is returned to the dialog host through GetComponentData. The
 * styles for the list are emitted inline after it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Common.UI.Shared.Components.Dialog
{
    public class SValueSelectionDialog<TItem, TValue> : ComponentBase, IComponentDataProvider
    {
        [Parameter]
        public List<TItem> Data { get; set; } = new();

        [Parameter]
        public string ValueField { get; set; } = string.Empty;

        [Parameter]
        public string TextField { get; set; } = string.Empty;

        [Parameter]
        public TValue? Value { get; set; }

        [Parameter]
        public EventCallback<TValue?> ValueSelected { get; set; }

        [Parameter]
        public EventCallback<string> TextSelected { get; set; }

        [Parameter]
        public bool CloseOnSelection { get; set; } = true;

        /// <summary>
        /// Starts as Value on each parameter set and is replaced by clicks; it drives both the
        /// highlighting and GetComponentData.
        /// </summary>
        private TValue? SelectedValue { get; set; }

        [Inject]
        private FlexibleDialogService DialogService { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "s-value-selection-list");

            // Value and text are resolved again by reflection for every item on each render; an
            // empty Data renders only the container.
            foreach (var item in Data)
            {
                var itemValue = GetItemValue(item);
                var itemText = GetItemText(item);

                __builder.OpenElement(2, "button");
                __builder.AddAttribute(3, "type", "button");
                __builder.AddAttribute(4, "class", "s-value-selection-item " + (IsSelected(itemValue) ? "s-value-selection-item-selected" : string.Empty));
                // itemValue and itemText are fresh locals in each iteration, so every button's
                // lambda keeps its own item's value and text.
                __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectValue(itemValue, itemText)));

                __builder.OpenElement(6, "span");
                __builder.AddAttribute(7, "class", "s-value-selection-item-text");
                __builder.AddContent(8, itemText);
                __builder.CloseElement();

                if (IsSelected(itemValue))
                {
                    __builder.AddMarkupContent(9, "<span class=\"raldarex-img-check-mark s-value-selection-item-icon\" aria-hidden=\"true\"></span>");
                }

                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n\r\n\r\n");
            __builder.AddMarkupContent(11, "<style>\r\n    .s-value-selection-dialog-content {\r\n        padding: 0 !important;\r\n        max-height: calc(90vh - 56px);\r\n        overflow-y: auto;\r\n    }\r\n\r\n    .s-value-selection-list {\r\n        width: 100%;\r\n    }\r\n\r\n    .s-value-selection-item {\r\n        width: 100%;\r\n        min-height: 48px;\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 12px;\r\n        padding: 12px 16px;\r\n        border: 0;\r\n        border-bottom: 1px solid #E6E6E6;\r\n        background-color: #FFFFFF;\r\n        color: #121212;\r\n        font-family: \"Open Sans\", sans-serif;\r\n        font-size: 16px;\r\n        font-weight: var(--flexible-dialog-font-weight, 400);\r\n        line-height: 24px;\r\n        text-align: left;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .s-value-selection-item:hover,\r\n    .s-value-selection-item:focus {\r\n        background-color: #F2FAFF;\r\n        outline: none;\r\n    }\r\n\r\n    .s-value-selection-item-selected {\r\n        background-color: #EFF9FF;\r\n        color: #045287;\r\n        font-weight: var(--flexible-dialog-font-weight, 500);\r\n    }\r\n\r\n    .s-value-selection-item-text {\r\n        min-width: 0;\r\n        flex: 1;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n    }\r\n\r\n    .portrait .s-value-selection-item-text {\r\n        color: #023444;\r\n    }\r\n\r\n    .s-value-selection-item-icon {\r\n        flex: 0 0 auto;\r\n        color: #045287;\r\n        font-size: 24px;\r\n    }\r\n</style>");
        }

        protected override void OnParametersSet()
        {
            // A parent re-render applies Value again, which replaces a clicked selection unless
            // the parent has stored it through ValueSelected.
            SelectedValue = Value;
        }

        private async Task SelectValue(TValue? value, string text)
        {
            // Set before the callbacks run, so GetComponentData already returns the new value if
            // the dialog closes as a result.
            SelectedValue = value;

            if (ValueSelected.HasDelegate)
            {
                await ValueSelected.InvokeAsync(value);
            }

            if (TextSelected.HasDelegate)
            {
                await TextSelected.InvokeAsync(text);
            }

            // Closing happens only when the service holds a context with a SetResult delegate;
            // otherwise the dialog stays open with the new selection.
            if (CloseOnSelection && DialogService.DialogContext?.SetResult != null)
            {
                await DialogService.DialogContext.SetResult(new SDialogButton
                {
                    ButtonId = SDialogButtonId.btnConfirm,
                    Submit = true
                });
            }
        }

        /// <summary>
        /// Gives the dialog host the boxed selection, which is null or default when nothing has
        /// been chosen.
        /// </summary>
        public Task<object?> GetComponentData()
        {
            return Task.FromResult<object?>(SelectedValue);
        }

        private bool IsSelected(TValue? value)
        {
            // Uses the default equality comparer, so null matches null; for example, with TValue
            // int? and Value null, items whose value cannot be resolved also show as selected.
            return EqualityComparer<TValue?>.Default.Equals(value, SelectedValue);
        }

        private TValue? GetItemValue(TItem item)
        {
            var value = GetPropertyValue(item, ValueField);

            // An exact type match is used directly; anything else goes through conversion, and a
            // failed conversion yields default.
            if (value is TValue typedValue)
            {
                return typedValue;
            }

            return TryConvertValue(value, out var convertedValue) ? convertedValue : default;
        }

        private string GetItemText(TItem item)
        {
            // A missing property or a null property value shows as empty text.
            return GetPropertyValue(item, TextField)?.ToString() ?? string.Empty;
        }

        private static object? GetPropertyValue(TItem item, string propertyName)
        {
            if (item is null)
            {
                return null;
            }

            // A blank field name uses the item itself; a List<string> with both fields empty
            // therefore uses each string as both value and text.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return item;
            }

            // Looks up a public instance property by its exact, case-sensitive name on the runtime
            // type; an unknown name gives null.
            var propertyInfo = item.GetType().GetProperty(propertyName);

            return propertyInfo?.GetValue(item);
        }

        private static bool TryConvertValue(object? value, out TValue? convertedValue)
        {
            convertedValue = default;

            if (value is null)
            {
                return false;
            }

            // Nullable targets are unwrapped, so int? converts as int.
            var targetType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

            try
            {
                if (targetType.IsEnum)
                {
                    // Strings are first parsed as enum member names, for example "Red"; otherwise
                    // the value is treated as the underlying number.
                    if (value is string stringValue && Enum.TryParse(targetType, stringValue, out var enumValue))
                    {
                        convertedValue = (TValue)enumValue;
                        return true;
                    }

                    convertedValue = (TValue)Enum.ToObject(targetType, value);
                    return true;
                }

                // Handles IConvertible values, for example a long 5 to int 5; text such as "abc"
                // converted to int throws and is caught below.
                convertedValue = (TValue)Convert.ChangeType(value, targetType);
                return true;
            }
            catch
            {
                // Any conversion exception ends as false, which makes GetItemValue return default
                // for that item.
                return false;
            }
        }
    }
}
