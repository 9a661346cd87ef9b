using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities.DeliveryNote
{
    /// <summary>
    /// Record of one printed copy of a delivery note.
    /// </summary>
    public class DeliveryNotePrintCopy : IEntityWithId<string>
    {
        /// <summary>
        /// A new identifier is generated on construction, so assign Id when loading a stored copy.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        
        public string Description { get; set; } = string.Empty;
        
        /// <summary>
        /// CopyNumber and CreatedDate are nullable and stay null if never set.
        /// </summary>
        public int? CopyNumber { get; set; }
        
        public DateTime? CreatedDate { get; set; }
        
        public string DeliveryNoteId { get; set; } = string.Empty;

        /// <summary>
        /// A backing reference to the delivery note the print copy belongs to.
        /// </summary>
        public DeliveryNote DeliveryNote { get; set; }
    }
}
