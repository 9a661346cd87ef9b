using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities.DeliveryNote
{
    /// <summary>
    /// Advance payment linked to a delivery note, identified by AdvanceNumber and AdvanceYear.
    /// </summary>
    public class DeliveryNoteAdvance : IEntityWithId<string>
    {
        /// <summary>
        /// Every new instance gets a fresh identifier, so set Id explicitly when loading an
        /// existing advance.
        /// </summary>
        public string Id { get; set; } = GuidHelper.GetUUID();
        
        public string AdvanceNumber { get; set; } = string.Empty;
        
        public int AdvanceYear { get; set; }
        
        public string DeliveryNoteId { get; set; } = string.Empty;
        
        public decimal Amount { get; set; }
        
        /// <summary>
        /// Change status of object, with flag enumeration type.
        /// </summary>
        public ChangeStatus ChangeStatus { get; set; }
        

        /// <summary>
        /// Gets or sets delivery note to which advance belongs to.
        /// </summary>
        public DeliveryNote DeliveryNote { get; set; }
    }
}
