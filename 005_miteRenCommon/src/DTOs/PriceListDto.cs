using System.Collections.Generic;

namespace miteRen.Common.DTOs
{
    /// <summary>
    /// Item list defaults to empty, never null.
    /// </summary>
    public class PriceListDto : PriceListBaseDto
    {
        public List<PriceListItemDto> Items { get; set; } = [];
    }
}
