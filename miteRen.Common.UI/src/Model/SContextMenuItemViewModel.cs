/*
 * Holds the data for one context-menu entry: display text, CSS classes, icon, enabled state, item
 * kind and danger flag, plus a click callback that receives the item itself.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace miteRen.Common.UI.Model
{
    public class SContextMenuItemViewModel
    {
        public object Icon { get; set; }
        public string Id { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
        public string IconClass { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public SContextMenuItemType Type { get; set; }
        public bool IsDanger { get; set; } = false;
        public EventCallback<SContextMenuItemViewModel> OnClick { get; set; }
    }
}
