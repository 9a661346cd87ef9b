/*
 * Named, storable tile layout whose Schema content is kept as a string and switched on or off with
 * Active.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public sealed class TileSchema : IEntityWithId<String>
    {
        public String Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;    
        public string Schema { get; set; } = string.Empty;
        /// <summary>
        /// Property initializers run first, so Id is briefly empty and then replaced here with a
        /// new UUID; every new schema also starts active.
        /// </summary>
        public TileSchema()
        {
            Id = GuidHelper.GetUUID();
            Active = true;
        }
        public Boolean Active { get; set; }
    }
}
