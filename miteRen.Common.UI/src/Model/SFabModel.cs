/*
 * Describes a floating action button by its button type, click callback and rendered child
 * content.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Enumerations;

namespace miteRen.Common.UI.Model
{
    public class SFabModel
    {
        public ButtonType ButtonType { get; set; }
        public EventCallback OnClick { get; set; }
        public RenderFragment ChildContent { get; set; }
    }
}
