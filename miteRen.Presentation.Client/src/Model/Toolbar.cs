/*
 * Describes a toolbar and its buttons for Blazor components; button text and the primary-color
 * flag are delegates, so they are computed each time they are read.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Model
{
    public class ToolbarModel
    {
        public bool Floating { get; set; } = false;

        public List<ToolbarButtonModel> ButtonModels { get; set; } = new List<ToolbarButtonModel>();
    }

    public class ToolbarButtonModel
    {
        public string Class { get; set; } = string.Empty;
        public string Style { get; set; } = string.Empty;
        public Func<string> Text { get; set; } = () => string.Empty;
        public Func<bool> UsePrimaryColor { get; set; } = () => false;
        public string IconPath { get; set; } = string.Empty;
        /// <summary>
        /// If this is never set, it keeps the default EventCallback, which has no delegate.
        /// </summary>
        public EventCallback OnClick { get; set; }
        public RenderFragment? ChildContent { get; set; }
    }
}
