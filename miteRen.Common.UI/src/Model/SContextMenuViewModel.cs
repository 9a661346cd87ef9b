/*
 * Describes a context menu as an ordered list of items plus a CSS class.
 */
using System.Collections.Generic;

namespace miteRen.Common.UI.Model
{
    public class SContextMenuViewModel
    {
        public List<SContextMenuItemViewModel> Items { get; set; } = [];
        public string Class { get; set; } = string.Empty;
    }
}
