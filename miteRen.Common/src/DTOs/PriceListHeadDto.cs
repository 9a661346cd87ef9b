/*
 * Groups the main price list id, per legal person price list assignments and all price lists; both
 * lists start empty.
 */
using System.Collections.Generic;

namespace miteRen.Common.DTOs
{
    public class PriceListHeadDto
    {
        public string MainPricelist { get; set; } = string.Empty;
        public List<PriceListLegalPersonDto> LegalPersonPricelist { get; set; } = [];
        public List<PriceListDto> Pricelists { get; set; } = new List<PriceListDto>();
    }
}
