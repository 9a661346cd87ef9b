/*
 * VAT item that owns a list of dated rates in VatRates.
 */
using miteRen.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace miteRen.Core.Domain.Client.Entities
{
    public class VatItem : IEntityWithId<String>
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list; each entry points back through VatItemId.
        /// </summary>
        public List<VatItemRate> VatRates { get; set; } = new List<VatItemRate>();
    }
}
