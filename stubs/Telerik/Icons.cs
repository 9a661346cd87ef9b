// Stand-in for Telerik UI for Blazor icons (not served): the FontIcon values the code names, rendered as
// a span with the k-i-* class.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.FontIcons
{
    public enum FontIcon
    {
        ArrowRotateCw = 1, ArrowSpeedUp, Ban, Cancel, CaretAltLeft, CaretAltRight, Check, ChevronDown, ChevronUp,
        CircleClose, Clipboard, Copy, Delete, Envelope, FilePdf, Home, InfoCircle, Pencil, Plus, Print, Refresh, Trash, X
    }
}

namespace Telerik.SvgIcons
{
    public interface ISvgIcon { string Name { get; } }
}

namespace Telerik.Blazor.Components.Common.Icon
{
    public class TelerikIcon : TelerikComponentBase
    {
        [Parameter] public object? Icon { get; set; }
        [Parameter] public string? IconClass { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public string? ThemeColor { get; set; }

        /// <summary>
        /// An SVG icon gets only a span with its classes in this stub, with no svg element inside,
        /// unlike Telerik, which draws the icon's SVG markup.
        /// </summary>
        internal static string CssOf(object? icon) => icon switch
        {
            null => "",
            Telerik.FontIcons.FontIcon f => "k-icon k-font-icon k-i-" + Regex.Replace(f.ToString(), "(?<=[a-z0-9])([A-Z])", "-$1").ToLowerInvariant(),
            Telerik.SvgIcons.ISvgIcon s => "k-icon k-svg-icon k-i-" + s.Name,
            _ => icon.ToString() ?? ""
        };

        internal static void Render(RenderTreeBuilder b, object? icon)
        {
            if (icon == null || icon is string { Length: 0 }) return;
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", CssOf(icon));
            b.CloseElement();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            Attrs(b, $"{CssOf(Icon)} {IconClass}".Trim() + (Size != null ? $" k-icon-{Size}" : "") + (ThemeColor != null ? $" k-color-{ThemeColor}" : ""));
            b.CloseElement();
        }
    }
}
