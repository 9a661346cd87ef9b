// Stand-in for Telerik UI for Blazor (not served): shared base, enums, constants, services, root component.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Blazor.Components;
using Telerik.Blazor.Services;

namespace Telerik.Blazor
{
    public enum ButtonType { Button, Submit, Reset }
    public enum GridSelectionMode { None, Single, Multiple }
    public enum TreeListSelectionMode { None, Single, Multiple }
    public enum ColumnTextAlign { Left, Center, Right }
    public enum GridFilterMode { None, FilterRow, FilterMenu }
    public enum FilterMenuType { Menu, CheckBoxList }
    public enum GridScrollMode { Scrollable, Virtual }
    public enum GridSelectAllMode { Current, All }
    public enum TextAreaResizeMode { None, Both, Horizontal, Vertical, Auto }
    public enum StackLayoutOrientation { Horizontal, Vertical }
    public enum StackLayoutVerticalAlign { Stretch, Top, Center, Bottom }
    public enum StackLayoutHorizontalAlign { Stretch, Left, Center, Right }
    public enum ToolBarOverflowMode { None, Menu, Scroll, Auto }
    public enum ToolBarItemOverflow { Auto, Always, Never }
    public enum EditorEditMode { Iframe, Div }
    public enum StepperStepType { Steps, Labels }
    public enum TooltipPosition { Top, Bottom, Left, Right }
    public enum TooltipShowEvent { Hover, Click }
    public enum PagerInputType { Buttons, Input }

    /// <summary>Theme names passed as strings to FillMode, ThemeColor, Size, Rounded.</summary>
    public static class ThemeConstants
    {
        public static class FillMode { public const string Solid = "solid", Flat = "flat", Outline = "outline", Clear = "clear", Link = "link"; }
        public static class Button
        {
            public static class FillMode { public const string Solid = "solid", Flat = "flat", Outline = "outline", Clear = "clear", Link = "link"; }
            public static class ThemeColor { public const string Base = "base", Primary = "primary", Secondary = "secondary", Error = "error", Success = "success", Warning = "warning", Info = "info"; }
            public static class Size { public const string Small = "sm", Medium = "md", Large = "lg"; }
            public static class Rounded { public const string Small = "sm", Medium = "md", Large = "lg", Full = "full"; }
        }
        public static class Loader
        {
            public static class Size { public const string Small = "sm", Medium = "md", Large = "lg"; }
            public static class ThemeColor { public const string Primary = "primary", Secondary = "secondary", Light = "light", Dark = "dark"; }
        }
    }

    /// <summary>Shows alerts in the modal host that TelerikRootComponent renders.</summary>
    public class DialogFactory
    {
        private readonly TelerikRootComponent _root;
        internal DialogFactory(TelerikRootComponent root) => _root = root;

        /// <summary>
        /// Only alerts exist here, unlike the library's DialogFactory, which also offers
        /// ConfirmAsync and PromptAsync.
        /// </summary>
        public Task AlertAsync(string text, string? title = null) => _root.ShowAlert(text, title);
    }

    internal sealed class DefaultTelerikStringLocalizer : ITelerikStringLocalizer
    {
        /// <summary>
        /// Every lookup returns the key itself, so components show resource names rather than the
        /// library's built-in English messages.
        /// </summary>
        public string this[string name] => name;
    }

    /// <summary>Culture-aware conversion shared by the inputs.</summary>
    internal static class Conv
    {
        public static T? To<T>(object? value)
        {
            if (value is T t) return t;
            var s = value?.ToString();
            if (string.IsNullOrEmpty(s)) return default;
            return BindConverter.TryConvertTo<T>(s, CultureInfo.CurrentCulture, out var r) ? r : default;
        }

        public static string? Text(object? value, string? format = null) => value switch
        {
            null => null,
            IFormattable f when format != null => format.Contains('{') ? string.Format(CultureInfo.CurrentCulture, format, value) : f.ToString(format, CultureInfo.CurrentCulture),
            IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
            _ => value.ToString()
        };

        public static object? Field(object? item, string? field)
        {
            if (item == null || string.IsNullOrEmpty(field)) return item;
            foreach (var part in field.Split('.'))
            {
                if (item == null) return null;
                item = item.GetType().GetProperty(part)?.GetValue(item);
            }
            return item;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class TelerikServiceCollectionExtensions
    {
        public static IServiceCollection AddTelerikBlazor(this IServiceCollection services)
        {
            services.AddSingleton<ITelerikStringLocalizer, Telerik.Blazor.DefaultTelerikStringLocalizer>();
            return services;
        }
    }
}

namespace Telerik.Blazor.Services
{
    public interface ITelerikStringLocalizer
    {
        string this[string name] { get; }
    }
}

namespace Telerik.Blazor.Components
{
    public enum SplitterOrientation { Horizontal, Vertical }
    public enum CardOrientation { Horizontal, Vertical }
    public enum CardActionsLayout { Stretch, Start, Center, End }

    /// <summary>Base of every stand-in component: class, id, style and any other HTML attributes.</summary>
    public abstract class TelerikComponentBase : ComponentBase
    {
        [Parameter] public string? Class { get; set; }
        [Parameter] public string? Id { get; set; }
        /// <summary>
        /// Unknown attributes are passed on to the rendered element here. Most of the library's
        /// components do not accept arbitrary HTML attributes and throw for them.
        /// </summary>
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? AdditionalAttributes { get; set; }

        protected void Attrs(RenderTreeBuilder b, string baseClass, string? style = null)
        {
            b.AddMultipleAttributes(1, AdditionalAttributes?.Where(a => a.Key != "class" && a.Key != "style"));
            var extra = AdditionalAttributes != null && AdditionalAttributes.TryGetValue("class", out var c) ? " " + c : "";
            b.AddAttribute(2, "class", $"telerik-blazor {baseClass} {Class}{extra}".TrimEnd());
            if (!string.IsNullOrEmpty(Id)) b.AddAttribute(3, "id", Id);
            var st = (style ?? "") + (AdditionalAttributes != null && AdditionalAttributes.TryGetValue("style", out var s) ? s : "");
            if (st.Length > 0) b.AddAttribute(4, "style", st);
        }

        protected static string StyleOf(string name, string? value) => string.IsNullOrEmpty(value) ? "" : $"{name}:{value};";

        public void Refresh() => StateHasChanged();
    }

    /// <summary>Root of the layout: cascades the DialogFactory and hosts its alerts.</summary>
    public class TelerikRootComponent : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private readonly List<(string Text, string? Title, TaskCompletionSource Done)> _alerts = new();
        private DialogFactory? _factory;

        internal Task ShowAlert(string text, string? title)
        {
            var tcs = new TaskCompletionSource();
            _alerts.Add((text, title, tcs));
            InvokeAsync(StateHasChanged);
            return tcs.Task;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            _factory ??= new DialogFactory(this);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "telerik-blazor k-animation-container-shown");
            b.OpenComponent<CascadingValue<DialogFactory>>(2);
            b.AddComponentParameter(3, "Value", _factory);
            b.AddComponentParameter(4, "IsFixed", true);
            b.AddComponentParameter(5, "ChildContent", ChildContent);
            b.CloseComponent();
            foreach (var alert in _alerts.ToList())
            {
                b.OpenRegion(6);
                WindowMarkup.Modal(b, "k-dialog k-alert", alert.Title, c => c.AddContent(0, alert.Text), f =>
                {
                    f.OpenElement(0, "button");
                    f.AddAttribute(1, "class", "k-button k-button-solid-primary");
                    f.AddAttribute(2, "onclick", EventCallback.Factory.Create(this, () => { _alerts.Remove(alert); alert.Done.TrySetResult(); }));
                    f.AddContent(3, "OK");
                    f.CloseElement();
                });
                b.CloseRegion();
            }
            b.CloseElement();
        }
    }
}
