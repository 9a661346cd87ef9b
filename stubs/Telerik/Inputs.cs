// Stand-in for Telerik UI for Blazor inputs (not served): plain HTML inputs bound both ways.
using System.Collections;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components.Editor;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace Telerik.Blazor
{
    public enum StringFilterOperator { StartsWith, EndsWith, Contains, DoesNotContain, IsEqualTo, IsNotEqualTo }
}

namespace Telerik.Blazor.Components
{
    /// <summary>Value, ValueChanged, OnChange and the common input parameters.</summary>
    public abstract class TelerikInputBase<T> : TelerikComponentBase
    {
        [Parameter] public T? Value { get; set; }
        [Parameter] public EventCallback<T> ValueChanged { get; set; }
        [Parameter] public Expression<Func<T>>? ValueExpression { get; set; }
        [Parameter] public EventCallback<object> OnChange { get; set; }
        [Parameter] public EventCallback<FocusEventArgs> OnBlur { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Width { get; set; }
        /// <summary>
        /// DebounceDelay is ignored in this stub, so ValueChanged runs on every keystroke, unlike
        /// Telerik, which waits this many milliseconds after typing stops before it updates the
        /// value.
        /// </summary>
        [Parameter] public int DebounceDelay { get; set; } = 150;
        [Parameter] public string? AutoComplete { get; set; }
        [Parameter] public string? InputMode { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public string? Label { get; set; }

        protected ElementReference Element;
        // What the user typed, shown while the field has focus; the formatted value comes back on change/blur.
        private string? _typed;

        public Task FocusAsync() => Element.FocusAsync().AsTask();

        protected virtual string InputType => "text";
        protected virtual string? Shown => Conv.Text(Value);
        protected virtual T? Parse(string? text) => Conv.To<T>(text);

        protected async Task SetValue(T? value)
        {
            if (EqualityComparer<T>.Default.Equals(value!, Value!)) return;
            Value = value;
            await ValueChanged.InvokeAsync(value!);
        }

        protected void Input(RenderTreeBuilder b, string cls, string element = "input")
        {
            // Telerik's Label floats over the input; here its text stands above the input, both in one label element.
            if (Label != null)
            {
                b.OpenElement(17, "label");
                b.AddAttribute(18, "class", "k-floating-label-container");
                b.AddAttribute(19, "style", "display:inline-flex;flex-direction:column;" + StyleOf("width", Width));
                b.AddContent(20, Label);
            }
            b.OpenElement(0, element);
            Attrs(b, cls, StyleOf("width", Width));
            if (element == "input") b.AddAttribute(5, "type", InputType);
            b.AddAttribute(6, "value", _typed != null && EqualityComparer<T>.Default.Equals(Parse(_typed)!, Value!) ? _typed : Shown);
            b.AddAttribute(7, "placeholder", Placeholder);
            b.AddAttribute(8, "title", Title);
            b.AddAttribute(9, "disabled", !Enabled);
            b.AddAttribute(10, "readonly", ReadOnly);
            b.AddAttribute(11, "autocomplete", AutoComplete);
            b.AddAttribute(12, "inputmode", InputMode);
            b.AddAttribute(13, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValue(Parse(_typed = e.Value?.ToString()))));
            // As @bind does: the page's text is taken as rendered, so a render of text typed earlier does not overwrite it.
            b.SetUpdatesAttributeName("value");
            b.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e => { _typed = null; await OnChange.InvokeAsync(Value); }));
            b.AddAttribute(15, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => { _typed = null; return OnBlur.InvokeAsync(e); }));
            b.AddElementReferenceCapture(16, e => Element = e);
            b.CloseElement();
            if (Label != null) b.CloseElement();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Input(b, "k-input k-textbox");
    }

    public class TelerikTextBox : TelerikInputBase<string>
    {
        [Parameter] public bool Password { get; set; }
        [Parameter] public int? MaxLength { get; set; }
        protected override string InputType => Password ? "password" : "text";
        protected override string? Parse(string? text) => MaxLength is int m && text?.Length > m ? text[..m] : text;
    }

    public class TelerikTextArea : TelerikInputBase<string>
    {
        [Parameter] public TextAreaResizeMode ResizeMode { get; set; }
        /// <summary>
        /// Rows is ignored in this stub, so the textarea keeps the browser's default height, unlike
        /// Telerik, which sets the number of visible rows from it.
        /// </summary>
        [Parameter] public int? Rows { get; set; }
        [Parameter] public int? MaxLength { get; set; }
        protected override string? Parse(string? text) => text;

        protected override void BuildRenderTree(RenderTreeBuilder b)
            => Input(b, "k-input k-textarea k-resize-" + ResizeMode.ToString().ToLowerInvariant(), "textarea");
    }

    public class TelerikNumericTextBox<T> : TelerikInputBase<T>
    {
        // Only bounds the caller passes clamp the value.
        private bool _hasMin, _hasMax;
        private T? _min, _max;
        [Parameter] public T? Min { get => _min; set { _min = value; _hasMin = true; } }
        [Parameter] public T? Max { get => _max; set { _max = value; _hasMax = true; } }
        [Parameter] public T? Step { get; set; }
        [Parameter] public string? Format { get; set; }
        [Parameter] public int? Decimals { get; set; }
        /// <summary>
        /// Step, Decimals and Arrows are ignored in this stub: no spin buttons are drawn and typed
        /// numbers are not rounded, unlike Telerik, which shows arrows by default, steps by Step
        /// and rounds to Decimals.
        /// </summary>
        [Parameter] public bool Arrows { get; set; } = true;
        protected override string? Shown => Conv.Text(Value, Format);
        protected override T? Parse(string? text)
        {
            var v = Conv.To<T>(text);
            if (v is IComparable c)
            {
                if (_hasMin && Min != null && c.CompareTo(Min) < 0) v = Min;
                if (_hasMax && Max != null && c.CompareTo(Max) > 0) v = Max;
            }
            return v;
        }
        protected override void BuildRenderTree(RenderTreeBuilder b) => Input(b, "k-input k-numerictextbox");
    }

    public class TelerikDatePicker<T> : TelerikInputBase<T>
    {
        [Parameter] public string? Format { get; set; }
        /// <summary>
        /// Format, Min and Max are ignored in this stub: the browser's own date input shows its own
        /// format and accepts any date, unlike Telerik, which formats by Format and keeps the value
        /// between Min and Max.
        /// </summary>
        [Parameter] public DateTime Min { get; set; } = new(1900, 1, 1);
        [Parameter] public DateTime Max { get; set; } = new(2099, 12, 31);
        [Parameter] public RenderFragment? RightContent { get; set; }
        protected virtual string IsoFormat => "yyyy-MM-dd";
        protected override string InputType => "date";
        protected override string? Shown => Value is DateTime d ? d.ToString(IsoFormat, CultureInfo.InvariantCulture)
            : Value is TimeOnly t ? t.ToString(IsoFormat, CultureInfo.InvariantCulture) : null;
        protected override T? Parse(string? text)
        {
            if (string.IsNullOrEmpty(text)) return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(TimeOnly)) return TimeOnly.TryParse(text, CultureInfo.InvariantCulture, out var to) ? (T)(object)to : default;
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return default;
            if (InputType == "time" && Value is DateTime old) d = old.Date + d.TimeOfDay;
            return (T)(object)d;
        }
        protected override void BuildRenderTree(RenderTreeBuilder b) => Input(b, "k-input k-datepicker");
    }

    public class TelerikDateTimePicker<T> : TelerikDatePicker<T>
    {
        protected override string IsoFormat => "yyyy-MM-ddTHH:mm";
        protected override string InputType => "datetime-local";
    }

    public class TelerikDateInput<T> : TelerikDatePicker<T> { }

    public class TelerikTimePicker<T> : TelerikDatePicker<T>
    {
        protected override string IsoFormat => "HH:mm";
        protected override string InputType => "time";
    }

    public class TelerikCheckBox<T> : TelerikInputBase<T>
    {
        /// <summary>
        /// Indeterminate is ignored in this stub, so the box never shows the mixed state, unlike
        /// Telerik, which draws it when Indeterminate is true.
        /// </summary>
        [Parameter] public bool Indeterminate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Check(b, "k-checkbox");

        protected void Check(RenderTreeBuilder b, string cls)
        {
            b.OpenElement(0, "input");
            Attrs(b, cls);
            b.AddAttribute(5, "type", "checkbox");
            b.AddAttribute(6, "checked", Value is true);
            b.AddAttribute(7, "disabled", !Enabled || ReadOnly);
            b.AddAttribute(8, "title", Title);
            b.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                await SetValue((T)(object)(e.Value is true || "true".Equals(e.Value?.ToString(), StringComparison.OrdinalIgnoreCase)));
                await OnChange.InvokeAsync(Value);
            }));
            b.AddElementReferenceCapture(10, e => Element = e);
            b.CloseElement();
        }
    }

    public class TelerikSwitch<T> : TelerikCheckBox<T>
    {
        [Parameter] public string? OnLabel { get; set; }
        [Parameter] public string? OffLabel { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "label");
            b.AddAttribute(1, "class", "k-switch k-switch-md " + (Value is true ? "k-switch-on" : "k-switch-off"));
            Check(b, "k-switch-input");
            b.OpenElement(2, "span");
            b.AddAttribute(3, "class", "k-switch-label");
            b.AddContent(4, Value is true ? OnLabel : OffLabel);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class TelerikColorPicker : TelerikInputBase<string>
    {
        /// <summary>
        /// ValueFormat is ignored in this stub, so the value is whatever the browser's color input
        /// gives, unlike Telerik, which writes the value in the format ValueFormat names.
        /// </summary>
        [Parameter] public string? ValueFormat { get; set; }
        protected override string InputType => "color";
        protected override string? Parse(string? text) => text;
        protected override void BuildRenderTree(RenderTreeBuilder b) => Input(b, "k-colorpicker");
    }

    /// <summary>HTML editor: the markup is edited as text.</summary>
    public class TelerikEditor : TelerikInputBase<string>
    {
        [Parameter] public string? Height { get; set; }
        /// <summary>
        /// Tools and EditMode are ignored in this stub, so there is no toolbar and no formatted
        /// view, unlike Telerik, which renders a toolbar of the given tools over the formatted
        /// content.
        /// </summary>
        [Parameter] public List<IEditorTool>? Tools { get; set; }
        [Parameter] public EditorEditMode EditMode { get; set; }
        protected override string? Parse(string? text) => text;
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-editor");
            b.AddAttribute(2, "style", StyleOf("height", Height));
            Input(b, "k-editor-content k-textarea", "textarea");
            b.CloseElement();
        }
    }

    /// <summary>Items of a list bound by TextField / ValueField.</summary>
    public abstract class TelerikListBase<TItem, TValue> : TelerikInputBase<TValue>
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public string? TextField { get; set; }
        [Parameter] public string? ValueField { get; set; }

        protected string? TextOf(TItem item) => Conv.Text(Conv.Field(item, TextField ?? (typeof(TItem) == typeof(string) ? null : "Text")));
        protected TValue? ValueOf(TItem item) => typeof(TValue).IsAssignableFrom(typeof(TItem)) && ValueField == null
            ? (TValue?)(object?)item : Conv.To<TValue>(Conv.Field(item, ValueField ?? "Value"));
    }

    public class TelerikDropDownList<TItem, TValue> : TelerikListBase<TItem, TValue>
    {
        [Parameter] public string? DefaultText { get; set; }
        [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
        [Parameter] public RenderFragment<TItem>? ValueTemplate { get; set; }
        [Parameter] public RenderFragment? DropDownListSettings { get; set; }
        /// <summary>
        /// Filterable is ignored in this stub, so no filter box appears, unlike Telerik, which adds
        /// one to the popup for narrowing the items.
        /// </summary>
        [Parameter] public bool Filterable { get; set; }

        public void Rebind() => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Data?.ToList() ?? new List<TItem>();
            b.OpenElement(0, "select");
            Attrs(b, "k-dropdownlist k-picker", StyleOf("width", Width));
            b.AddAttribute(5, "disabled", !Enabled || ReadOnly);
            b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var i = int.TryParse(e.Value?.ToString(), out var n) ? n : -1;
                await SetValue(i >= 0 && i < items.Count ? ValueOf(items[i]) : default);
                await OnChange.InvokeAsync(Value);
            }));
            b.AddElementReferenceCapture(7, e => Element = e);
            // A value that no item has shows the default text, or nothing (not the first item, as a bare select would).
            if (DefaultText != null || Placeholder != null || !items.Any(i => EqualityComparer<TValue>.Default.Equals(ValueOf(i)!, Value!)))
            {
                b.OpenElement(8, "option");
                b.AddAttribute(9, "value", "-1");
                b.AddContent(10, DefaultText ?? Placeholder);
                b.CloseElement();
            }
            for (var i = 0; i < items.Count; i++)
            {
                var selected = EqualityComparer<TValue>.Default.Equals(ValueOf(items[i])!, Value!);
                // As Telerik shows them: the selected item through the value template, each other through the item
                // template, else its text. An option holds text only, so a template gives its text content.
                var template = selected && ValueTemplate != null ? ValueTemplate : ItemTemplate;
                b.OpenElement(11, "option");
                b.AddAttribute(12, "value", i.ToString(CultureInfo.InvariantCulture));
                b.AddAttribute(13, "selected", selected);
                b.AddContent(14, template != null ? TextContent(template(items[i])) : TextOf(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
        }

        private static string TextContent(RenderFragment fragment)
        {
            using var builder = new RenderTreeBuilder();
            fragment(builder);
            var frames = builder.GetFrames();
            return string.Concat(frames.Array.Take(frames.Count).Select(f => f.FrameType switch
            {
                RenderTreeFrameType.Text => f.TextContent,
                RenderTreeFrameType.Markup => Regex.Replace(f.MarkupContent, "<[^>]*>", ""),
                _ => null
            }));
        }
    }

    public class TelerikRadioGroup<TItem, TValue> : TelerikListBase<TItem, TValue>
    {
        [Parameter] public RadioGroupLayout Layout { get; set; }
        private readonly string _name = Guid.NewGuid().ToString("N");

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ul");
            Attrs(b, "k-radio-list " + (Layout == RadioGroupLayout.Horizontal ? "k-list-horizontal" : "k-list-vertical"));
            foreach (var item in Data ?? Enumerable.Empty<TItem>())
            {
                var value = ValueOf(item);
                b.OpenElement(5, "li");
                b.AddAttribute(6, "class", "k-radio-list-item");
                b.OpenElement(7, "label");
                b.OpenElement(8, "input");
                b.AddAttribute(9, "type", "radio");
                b.AddAttribute(10, "class", "k-radio");
                b.AddAttribute(11, "name", _name);
                b.AddAttribute(12, "checked", EqualityComparer<TValue>.Default.Equals(value!, Value!));
                b.AddAttribute(13, "disabled", !Enabled);
                b.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async _ =>
                {
                    await SetValue(value);
                    await OnChange.InvokeAsync(Value);
                }));
                b.CloseElement();
                b.AddContent(15, TextOf(item));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public enum RadioGroupLayout { Vertical, Horizontal }

    public class AutoCompleteReadEventArgs
    {
        public DataSourceRequest Request { get; set; } = new();
        public IEnumerable? Data { get; set; }
        public int Total { get; set; }
    }

    /// <summary>Text input with a suggestion list from Data or OnRead, filtered by the typed text when Filterable.</summary>
    public class TelerikAutoComplete<TItem> : TelerikInputBase<string>
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public string? ValueField { get; set; }
        [Parameter] public EventCallback<AutoCompleteReadEventArgs> OnRead { get; set; }
        [Parameter] public bool Filterable { get; set; }
        [Parameter] public StringFilterOperator FilterOperator { get; set; } = StringFilterOperator.StartsWith;
        [Parameter] public int MinLength { get; set; } = 1;
        [Parameter] public int PageSize { get; set; } = 50;
        [Parameter] public int ItemHeight { get; set; }
        [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
        [Parameter] public RenderFragment? HeaderTemplate { get; set; }
        [Parameter] public RenderFragment? FooterTemplate { get; set; }
        [Parameter] public RenderFragment? AutoCompleteSettings { get; set; }
        private List<TItem> _read = new();
        private bool _open;

        protected override string? Parse(string? text) => text;

        /// <summary>Shows the suggestions for the current text.</summary>
        public void Open() => InvokeAsync(async () => { await Suggest(Value); _open = true; StateHasChanged(); });

        public void Close() { _open = false; InvokeAsync(StateHasChanged); }

        // The ValueField, "Value" where the item has one, else the item's own text.
        private string? TextOf(TItem item) => item is string s ? s
            : ValueField == null && typeof(TItem).GetProperty("Value") == null ? item?.ToString() : Conv.Text(Conv.Field(item, ValueField ?? "Value"));

        private DataSourceRequest Request(string? text)
        {
            var request = new DataSourceRequest { Page = 1, PageSize = PageSize };
            if (Filterable && !string.IsNullOrEmpty(text))
                request.Filters.Add(new FilterDescriptor(typeof(TItem) == typeof(string) ? "" : ValueField ?? "Value",
                    Enum.Parse<FilterOperator>(FilterOperator.ToString()), text));
            return request;
        }

        private async Task Suggest(string? text)
        {
            await SetValue(text);
            _open = (text?.Length ?? 0) >= MinLength;
            if (!_open || !OnRead.HasDelegate) return;
            var args = new AutoCompleteReadEventArgs { Request = Request(text) };
            await OnRead.InvokeAsync(args);
            _read = args.Data?.Cast<TItem>().ToList() ?? new();
        }

        // Without OnRead the list is the current Data, which the caller may fill after the keystroke.
        private List<TItem> Suggestions => OnRead.HasDelegate ? _read
            : (Data ?? Enumerable.Empty<TItem>()).ToDataSourceResult(Request(Value)).Data.Cast<TItem>().ToList();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-autocomplete");
            b.AddAttribute(2, "style", "position:relative;display:inline-block;" + StyleOf("width", Width));
            b.OpenElement(3, "input");
            Attrs(b, "k-input");
            b.AddAttribute(5, "value", Value);
            b.AddAttribute(6, "placeholder", Placeholder);
            b.AddAttribute(7, "readonly", ReadOnly);
            b.AddAttribute(8, "disabled", !Enabled);
            b.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Suggest(e.Value?.ToString())));
            b.SetUpdatesAttributeName("value");
            b.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnChange.InvokeAsync(Value)));
            b.AddAttribute(22, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, () => _open = false));
            b.AddElementReferenceCapture(11, e => Element = e);
            b.CloseElement();
            var suggestions = _open ? Suggestions : new();
            if (suggestions.Count > 0)
            {
                b.OpenElement(12, "ul");
                b.AddAttribute(13, "class", "k-list-ul k-popup");
                b.AddAttribute(14, "style", "position:absolute;left:0;right:0;z-index:100;");
                // A pick keeps the focus in the input, so its blur does not close the list first.
                b.AddEventPreventDefaultAttribute(23, "onmousedown", true);
                b.AddContent(20, HeaderTemplate);
                foreach (var item in suggestions)
                {
                    b.OpenElement(15, "li");
                    b.AddAttribute(16, "class", "k-list-item");
                    b.AddAttribute(17, "onclick", EventCallback.Factory.Create(this, async () =>
                    {
                        _open = false;
                        await SetValue(TextOf(item));
                        await OnChange.InvokeAsync(Value);
                    }));
                    if (ItemTemplate != null) b.AddContent(18, ItemTemplate(item)); else b.AddContent(19, TextOf(item));
                    b.CloseElement();
                }
                b.AddContent(21, FooterTemplate);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Settings holders: they carry popup sizes only, nothing to draw.</summary>
    public class DropDownListSettings : ComponentBase { [Parameter] public RenderFragment? ChildContent { get; set; } }
    public class AutoCompleteSettings : ComponentBase { [Parameter] public RenderFragment? ChildContent { get; set; } }
    public class DropDownListPopupSettings : ComponentBase
    {
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? MaxHeight { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Class { get; set; }
    }
    public class AutoCompletePopupSettings : DropDownListPopupSettings { }

    public class TelerikValidationMessage<T> : ComponentBase
    {
        [Parameter] public Expression<Func<T>>? For { get; set; }
        /// <summary>
        /// Class is ignored in this stub, so the message renders without it, unlike Telerik, which
        /// adds this class to the message element.
        /// </summary>
        [Parameter] public string? Class { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<T>>(0);
            b.AddComponentParameter(1, "For", For);
            b.CloseComponent();
        }
    }
}

namespace Telerik.Blazor.Components.Editor
{
    public interface IEditorTool { }
    public class EditorButtonGroup : IEditorTool { public EditorButtonGroup(params IEditorTool[] tools) => Tools = tools; public IEditorTool[] Tools { get; } }
    public class Bold : IEditorTool { }
    public class Italic : IEditorTool { }
    public class Underline : IEditorTool { }
    public class Format : IEditorTool { }
    public class AlignLeft : IEditorTool { }
    public class AlignCenter : IEditorTool { }
    public class AlignRight : IEditorTool { }
    public class AlignJustify : IEditorTool { }
    public class UnorderedList : IEditorTool { }
    public class OrderedList : IEditorTool { }
    public class Indent : IEditorTool { }
    public class Outdent : IEditorTool { }
    public class CreateLink : IEditorTool { }
    public class Unlink : IEditorTool { }
}
