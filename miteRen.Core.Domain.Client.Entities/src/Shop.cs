/*
 * Shop record belonging to a legal person, with two name lines, an address and a post number.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public class Shop : IEntityWithId<String>
    {
        /// <summary>
        /// Generated UUID used as the entity key; ShopId is a separate string field that starts
        /// empty.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();

        public string ShopId { get; set; } = string.Empty;

        public string LegalPersonId { get; set; } = string.Empty;

        public string Name1 { get; set; } = string.Empty;
        public string Name2 { get; set; } = string.Empty;

        public string Address { get; set; } = string.Empty;

        public string PostNumber { get; set; } = string.Empty;
        public LegalPerson? LegalPerson { get; set; }
    }
}
