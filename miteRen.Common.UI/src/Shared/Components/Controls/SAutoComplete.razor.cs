/*
 * Wraps a Telerik autocomplete so that, besides the typed text, it tracks a selected item of T,
 * found by reading named properties through reflection. Typed edits go through OnValueChanged,
 * which drops the selection. A committed value goes to OnChanged, which looks the item up in Data,
 * and SetById, SetByObject and Clear set the selection from code. Each of these routes ends in
 * TriggerSelectedValueChanged, which raises SelectedValueChanged only on an actual change and then
 * re-renders. Suggestions come from the OnRead callback when one is given, otherwise from Data
 * filtered locally.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Utils;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Telerik.Blazor;
using System.Collections.Generic;
using System.Reflection;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    public class SAutoComplete<T> : ComponentBase
    {
        /// <summary>
        /// Emitted after the container on every render. Under a .mobile ancestor it makes the
        /// container a positioning box and pins the search suffix inside the input's right edge,
        /// with the 80px inner padding keeping typed text clear of it. Elsewhere display: contents
        /// lets the children lay out as if the wrapper div were absent.
        /// </summary>
        private const string AutoCompleteStyle =
            "<style>\r\n" +
            "    .s-autocomplete-container {\r\n" +
            "        display: contents;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .mobile .s-autocomplete-container {\r\n" +
            "        display: flex;\r\n" +
            "        position: relative;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .mobile .s-autocomplete-with-search > .k-autocomplete {\r\n" +
            "        padding-left: 0;\r\n" +
            "        padding-right: 0;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .mobile .s-autocomplete-with-search .k-input-inner {\r\n" +
            "        padding-right: 80px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .mobile .s-autocomplete-with-search > .k-autocomplete-suffix {\r\n" +
            "        position: absolute;\r\n" +
            "        top: 1px;\r\n" +
            "        bottom: 1px;\r\n" +
            "        right: 35px;\r\n" +
            "        left: auto;\r\n" +
            "        margin: 0;\r\n" +
            "        height: auto;\r\n" +
            "        width: 40px;\r\n" +
            "        padding: 0;\r\n" +
            "        display: flex;\r\n" +
            "        align-items: center;\r\n" +
            "        justify-content: center;\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// Holds the text shown while no item is selected; once SelectedValue is set, the
        /// DisplayValue getter ignores it.
        /// </summary>
        private string displayValue = string.Empty;

        [Parameter]
        public string Value { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<AutoCompleteReadEventArgs> OnRead { get; set; }

        [Parameter]
        public EventCallback OnSearchClicked { get; set; }

        [Parameter]
        public string DisplayField { get; set; } = string.Empty;

        /// <summary>
        /// Each instance gets a fresh identifier unless the parent supplies one.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        [Parameter]
        public string Width { get; set; } = string.Empty;

        [Parameter] 
        public IEnumerable<T> Data { get; set; } = [];
        
        /// <summary>
        /// Applied to Data before local reads and before every item lookup, so items it rejects can
        /// never be suggested or selected; the default keeps all items.
        /// </summary>
        [Parameter] 
        public Func<T, bool> DataFilter { get; set; } = item => true;

        [Parameter]
        public string ValueField { get; set; } = "Value";

        [Parameter]
        public StringFilterOperator FilterOperator { get; set; } = StringFilterOperator.Contains;

        [Parameter]
        public string IdField { get; set; } = "Id";

        [Parameter] 
        public string Placeholder { get; set; } = string.Empty;

        [Parameter]
        public T? SelectedValue { get; set; }

        [Parameter]
        public EventCallback<T?> SelectedValueChanged { get; set; }

        [Parameter]
        public string ButtonClass { get; set; } = string.Empty;

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public Func<T, string>? DisplayText { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public bool Filterable { get; set; }

        /// <summary>
        /// Captured during rendering, so it stays null until the first render has run.
        /// </summary>
        private TelerikAutoComplete<T>? TelerikAutoComplete { get; set; }

        public string DisplayValue
        {
            // With an item selected, the text comes from its DisplayField property through
            // reflection; a missing property or a null value yields an empty string rather than
            // the stored text.
            get 
            {
                if (SelectedValue == null) return displayValue;
                
                return typeof(T).GetProperty(DisplayField)?.GetValue(SelectedValue)?.ToString() ?? string.Empty;
            }

            set 
            { 
                displayValue = value; 
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The search button appears only when a handler is attached and the control is
            // editable and enabled; the container class follows the same flag so the mobile styles
            // apply.
            var showSearch = OnSearchClicked.HasDelegate && !ReadOnly && Enabled;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "s-autocomplete-container " + (showSearch ? "s-autocomplete-with-search" : string.Empty));

            builder.OpenComponent<TelerikAutoComplete<T>>(2);
            builder.AddComponentParameter(3, "Class", Class);
            builder.AddComponentParameter(4, "Value", DisplayValue);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValueChanged));
            builder.AddComponentParameter(6, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(24, "Enabled", Enabled);
            builder.AddComponentParameter(7, "Id", Id);
            builder.AddComponentParameter(8, "Width", Width);
            builder.AddComponentParameter(9, "OnRead", EventCallback.Factory.Create<AutoCompleteReadEventArgs>(this, OnReadInternal));
            builder.AddComponentParameter(10, "OnChange", EventCallback.Factory.Create<object>(this, OnChanged));
            builder.AddComponentParameter(11, "Filterable", Filterable);
            builder.AddComponentParameter(12, "FilterOperator", FilterOperator);
            builder.AddComponentParameter(13, "ValueField", ValueField);
            builder.AddComponentParameter(14, "Placeholder", Placeholder);
            // Each suggestion shows DisplayText when given, otherwise the ValueField property read
            // by reflection; for example, an item whose Value property is "Paris" renders Paris.
            builder.AddComponentParameter(15, "ItemTemplate", (RenderFragment<T>)(context => itemBuilder =>
            {
                if (DisplayText != null)
                    itemBuilder.AddContent(16, DisplayText(context));
                else
                    itemBuilder.AddContent(16, typeof(T).GetProperty(ValueField)?.GetValue(context)?.ToString() ?? string.Empty);
            }));
            builder.AddComponentReferenceCapture(17, component => TelerikAutoComplete = (TelerikAutoComplete<T>)component);
            builder.CloseComponent();

            if (showSearch)
            {
                builder.OpenElement(18, "span");
                builder.AddAttribute(19, "class", "k-autocomplete-suffix " + ButtonClass);
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClicked));
                builder.AddMarkupContent(21, "<img src=\"_content/miteRen.Common.UI/ico/search.svg\">");
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n\r\n\r\n");
            builder.AddMarkupContent(23, AutoCompleteStyle);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Value seeds the shown text only here; afterwards the text changes only through the
            // handlers and public methods below.
            DisplayValue = Value;
        }

        /// <summary>
        /// Runs on every text change from the inner control. Any typed edit discards the current
        /// selection, so SelectedValueChanged listeners receive null first and ValueChanged then
        /// receives the new text.
        /// </summary>
        private async Task OnValueChanged(object value)
        {
            DisplayValue = value?.ToString() ?? string.Empty;

            var oldValue = SelectedValue;
            SelectedValue = default;

            await TriggerSelectedValueChanged(oldValue);
            await ValueChanged.InvokeAsync(value?.ToString());
        }

        private async Task TriggerSelectedValueChanged(T? oldValue)
        {
            // Both null, or both set and equal by Equals, counts as no change; for a reference
            // type without an Equals override this means the same instance.
            var isUnchanged = (oldValue == null && SelectedValue == null)
                || (oldValue != null && SelectedValue != null && SelectedValue.Equals(oldValue));

            if (!isUnchanged)
                await SelectedValueChanged.InvokeAsync(SelectedValue);

            // Re-renders even when the selection is unchanged, so text set by the caller still
            // reaches the screen.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnReadInternal(AutoCompleteReadEventArgs args)
        {
            if (OnRead.HasDelegate)
                await OnRead.InvokeAsync(args);
            else
            {
                // Without an OnRead handler, the value of the first filter, when it is a plain
                // FilterDescriptor, is mirrored into the stored text before Data is filtered,
                // sorted and paged locally by ToDataSourceResult.
                if (args.Request.Filters.Any() && args.Request.Filters.FirstOrDefault() is FilterDescriptor filterDescriptor)
                    DisplayValue = filterDescriptor.Value?.ToString() ?? string.Empty;
                
                var result = Data.Where(DataFilter).ToDataSourceResult(args.Request);

                args.Data = result.Data;

                args.Total = result.Total;
            }
        }

        private Task OnChanged(object value)
        {
            // Called when the inner control commits a value; if it equals the selected item's
            // DisplayField, the selection stands and no event fires.
            if (SelectedValue != null && value.Equals(typeof(T).GetProperty(DisplayField)?.GetValue(SelectedValue)))
                return Task.CompletedTask;

            var oldValue = SelectedValue;

            // The committed value is matched against ValueField, not DisplayField, and only the
            // first matching item is taken.
            SelectedValue = Data.Where(DataFilter).FirstOrDefault(item => typeof(T).GetProperty(ValueField)?.GetValue(item)?.Equals(value) == true);

            // There are three outcomes. A match becomes the selection; unmatched non-empty text
            // clears both selection and text; empty text restores the previous selection and its
            // display, so committing "" after choosing an item keeps that item.
            if (SelectedValue == null && !string.IsNullOrEmpty(value.ToString()))
            {
                DisplayValue = string.Empty;
            }
            else
            {
                if (SelectedValue == null)
                    SelectedValue = oldValue;

                if (SelectedValue != null)
                    DisplayValue = typeof(T).GetProperty(DisplayField)?.GetValue(SelectedValue)?.ToString() ?? string.Empty;
            }

            return TriggerSelectedValueChanged(oldValue);
        }

        /// <summary>
        /// Selects the first filtered item whose IdField property Equals the given string, so the
        /// property must itself hold an equal string: an int 5 does not equal "5". No match leaves
        /// the selection null, and a null or empty Id clears both selection and text.
        /// </summary>
        public Task SetById(string Id)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                var oldValue = SelectedValue;

                SelectedValue = Data.Where(DataFilter).FirstOrDefault(item => typeof(T).GetProperty(IdField)?.GetValue(item)?.Equals(Id) == true);

                // The stored text takes the ValueField, although while the item stays selected the
                // getter still shows its DisplayField.
                if (SelectedValue != null)
                    DisplayValue = typeof(T).GetProperty(ValueField)?.GetValue(SelectedValue)?.ToString() ?? string.Empty;

                return TriggerSelectedValueChanged(oldValue);
            }
            else
            {
                var oldValue = SelectedValue;
                SelectedValue = default;
                DisplayValue = string.Empty;

                return TriggerSelectedValueChanged(oldValue);
            }
        }

        /// <summary>
        /// Accepts any object, including one not in Data; passing null clears the text.
        /// </summary>
        public Task SetByObject(T obj)
        {
            var oldValue = SelectedValue;
            SelectedValue = obj;

            if (SelectedValue != null)
                DisplayValue = typeof(T).GetProperty(ValueField)?.GetValue(SelectedValue)?.ToString() ?? string.Empty;
            else
                DisplayValue = string.Empty;

            return TriggerSelectedValueChanged(oldValue);
        }

        /// <summary>
        /// Before the first render there is no inner control, so this completes without focusing.
        /// </summary>
        public Task FocusAsync() => TelerikAutoComplete?.FocusAsync() ?? Task.CompletedTask;

        /// <summary>
        /// Also resets the local Value so later reads see empty text; the parent is not notified
        /// through ValueChanged.
        /// </summary>
        public Task Clear()
        {
            var oldValue = SelectedValue;
            SelectedValue = default;
            Value = string.Empty;
            DisplayValue = string.Empty;

            return TriggerSelectedValueChanged(oldValue);
        }
    }
}
