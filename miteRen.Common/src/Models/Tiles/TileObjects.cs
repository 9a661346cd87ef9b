/*
 * Plain data classes for a tile grid: TileItem holds id, text, styling and position, GridTileItem
 * adds item fields such as price, unit and barcode, GroupTileItem adds a group key and type, and
 * TileDataSchema bundles both lists.
 */
using System;
using System.Collections.Generic;

namespace miteRen.Common.Models.Tiles
{
    public class GridTileItem : TileItem
    {
        public int GroupID { get; set; } = 0;
        public string SifraArtikla { get; set; } = string.Empty;
        /// <summary>
        /// Cena reads and writes the private _Cena field, which starts at 0.
        /// </summary>
        public decimal Cena { get => _Cena; set => _Cena = value; }

        public string Enota { get; set; } = string.Empty;
        private decimal _Cena = 0;

        public string Name2 { get; set; } = string.Empty;
        public string Barcode { get; set; } = string.Empty;
        public string SupplierItemCode { get; set; } = string.Empty;

        public bool IsFirst { get; set; } = false;
        public bool IsLast { get; set; } = false;

        /// <summary>
        /// Puts the code in brackets before the text: code "A1" and text "Milk" give "(A1) Milk".
        /// </summary>
        public override string ToString()
        {
            return string.Format("({0}) {1}", SifraArtikla, Text);
        }
    }

    public class GroupTileItem : TileItem
    {
        public string GroupID { get; set; } = "";
        public int Type { get; set; } = 0;
    }

    public class TileDataSchema
    {
        public List<GroupTileItem> GroupItems { get; set; } = new List<GroupTileItem>();
        public List<GridTileItem> Items { get; set; } = new List<GridTileItem>();
    }

    public class TileItem
    {
        public int Id { get; set; } = 0;
        public string Text { get; set; } = string.Empty;
        public string TileHeaderHtmlColor { get; set; } = "#11FFFF";
        public string TextClass { get; set; } = "tileText";
        public int Position { get; set; } = 0;

        /// <summary>
        /// Id 5 and text "Tea" give "(5) Tea".
        /// </summary>
        public string IdText => $"({Id}) {Text}";

        public override string ToString()
        {
            // Gives an empty string when Text is null.
            return Text ?? "";
        }
    }
}
