/*
 * Wraps an ItemDto as a register data grid row and adds an inventory amount, a localized item-type
 * label and an id column. GetValue reads property values by name, and a dotted path reaches into
 * the wrapped item. The parameterless constructor leaves both localizers null, so ItemType then
 * returns empty strings.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.Extensions;

using System;
using System.Linq;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterDataGridItem
    {
        private readonly ClientLocalizer Loc;
        private readonly CommonLocalizer CommonLoc;

        public RegisterDataGridItem(ClientLocalizer loc, CommonLocalizer commonLoc, ItemDto item)
        {
            Loc = loc;
            CommonLoc = commonLoc;
            Item = item;
        }
        public RegisterDataGridItem()
        {
        }
        /// <summary>
        /// A missing Item gives an empty string. Otherwise the single-letter Type code picks a
        /// localized label, and any unlisted code, including a null Type, falls back to the generic
        /// item label.
        /// </summary>
        public string ItemType
        {
            get
            {
                if (Item == null)
                {
                    return string.Empty;
                }

                return Item?.Type switch
                {
                    "S" => Loc?.GetItemsTypesService() ?? string.Empty,
                    "N" => Loc?.GetItemsTypesCompound() ?? string.Empty,
                    "B" => Loc?.GetItemsTypesVoucher() ?? string.Empty,
                    "V" => Loc?.GetItemsTypesAdvance() ?? string.Empty,
                    _ => Loc?.GetItemsTypesItem() ?? string.Empty
                };
            }
        }
        public ItemDto Item { get; set; }
        public string BarcodeOrId
        {
            get
            {
                if (Item == null)
                {
                    return string.Empty;
                }

                return Item.Id;
            }
        }
        public decimal? Inventory { get; set; }

        /// <summary>
        /// A name without dots is compared exactly against this object's own properties, and an
        /// unknown name yields null. A path such as "Item.Price" drops the "Item." prefix and
        /// passes "Price" to the wrapped ItemDto. Any other dotted path returns null.
        /// </summary>
        public object GetValue(string PropertyName)
        {
            var split = PropertyName.Split('.');
            if (split.Length == 1)
            {
                return this.GetAllProperties().FirstOrDefault(f => f.Name.Equals(PropertyName))?.GetValue(this);
            }
            else if (split.Length != 0 && split.First().Equals(nameof(Item)))
            {
                return Item?.GetValue(PropertyName[(split.First().Length + 1)..]);
            }
            else { return null; }
        }
        public override string ToString()
        {
            if (Item == null)
            {
                return string.Empty;
            }

            return $"{Item.IdName}: {Inventory}";
        }

    }
}
