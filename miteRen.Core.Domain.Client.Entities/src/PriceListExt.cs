/*
 * Extends PriceList with a special-offer flag and a map of price list items by item code, valid on
 * one date.
 */
using miteRen.Common.DTOs;

namespace miteRen.Core.Domain.Client.Entities
{
    public class PriceListExt : PriceList
    {
        /// <summary>
        /// Keeps rows valid on ForDate (today if null), where a null StartDate or EndDate leaves
        /// that side open. Duplicate ItemCodes among the kept rows make ToDictionary throw.
        /// </summary>
        public void CreatItemsMap(List<PriceListItemDto> ItemsList, DateTime? ForDate)
        {
            if (!ForDate.HasValue)
            {
                ForDate = DateTime.Today;
            }
            this.ItemsMap = ItemsList.Where(w => (w.StartDate <= ForDate || w.StartDate == null) && (w.EndDate >= ForDate || w.EndDate == null)).ToDictionary(k => k.ItemCode);
        }
        public bool IsSpecialOffer { get; set; } = false;

        public Dictionary<string, PriceListItemDto> ItemsMap { get; set; } = new Dictionary<string, PriceListItemDto>();

    }
}
