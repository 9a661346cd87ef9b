/*
 * Describes one tile in the register tile grid. It carries a main text and a second text, plus sub
 * and footer texts that each have a color (black by default) and a CSS class. It also holds an
 * image source, an enabled flag, a header color, an item type and a free-form parameter
 * dictionary.
 */
using System.Collections.Generic;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterDataGridTileItem
    {
        public string Id { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;
        public string TileHeaderHtmlColor { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public string Text2 { get; set; } = string.Empty;
        public string ImageSource { get; set; }
        public string TextColor { get; set; } = "#000000";
        public string TextClass { get; set; } = "tileText";
        public string SubText { get; set; } = string.Empty;
        public string SubTextColor { get; set; } = "#000000";
        public string SubTextClass { get; set; } = "tileText";
        public string FooterText { get; set; } = string.Empty;
        public string FooterTextColor { get; set; } = "#000000";
        public string FooterTextClass { get; set; } = "tileText";
        public string ItemType { get; set; } = string.Empty;
        public Dictionary<string, object> Param { get; set; } = new();

        /// <summary>
        /// Returns an empty string, not null, when Text has been set to null.
        /// </summary>
        public override string ToString()
        {
            return Text ?? "";
        }
    }
}
