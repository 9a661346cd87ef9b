/*
 * A price list with optional start and end dates and its items, starting empty.
 */
using System.Collections.Generic;

namespace miteRen.Common.DTOs
{
    public class PriceListDto : PriceListBaseDto
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<PriceListItemDto> Items { get; set; } = [];
    }
}
