/*
 * Links a legal person to a main and a special offer price list by id; each instance gets a new Id
 * from GuidHelper.GetUUID.
 */
using miteRen.Common.Utils;


namespace miteRen.Common.DTOs
{
    public class PriceListLegalPersonDto
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string LegalPersonId { get; set; } = string.Empty;
        public string MainPriceListId { get; set; } = string.Empty;
        public string SpecilOfferPriceListId { get; set; } = string.Empty;
    }
}
