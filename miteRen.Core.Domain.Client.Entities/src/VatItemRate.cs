/*
 * One rate of a VAT item, taking effect from StartDate.
 */
using miteRen.Common.Interfaces;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public class VatItemRate : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string VatItemId { get; set; } = string.Empty;
        public Decimal? Rate { get; set; }
        /// <summary>
        /// Nullable, so a rate with no start date stays null.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public VatItem? VatItem { get; set; }
    }
}
