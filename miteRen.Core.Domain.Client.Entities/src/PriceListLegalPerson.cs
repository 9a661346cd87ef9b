using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities
{
    /// <summary>
    /// Shema cen
    /// </summary>
    public class PriceListLegalPerson : IEntityWithId<string>
    {
        /// <summary>
        /// The Id has no default, so it must be set before the row is stored.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// Sifra poslovnega partnerja
        /// </summary>
        public string LegalPersonId { get; set; } = string.Empty;
        /// <summary>
        /// Veljavna lista cen
        /// </summary>
        public string MainPriceListId { get; set; } = string.Empty;
        /// <summary>
        /// Veljavna lista akcijskih cen
        /// </summary>
        public string SpecilOfferPriceListId { get; set; } = string.Empty;
    }
}
