/*
 * Serial number value recorded for an item on a document, with the legal person, warehouse, date
 * and document type.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using System;

namespace miteRen.Core.Domain.Client.Entities
{
    public class SerialNumber : IEntityWithId<String>
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public string ItemCode { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string LegalPersonId { get; set; } = string.Empty;
        public DateTime? Date { get; set; }
        public string DocumentId { get; set; } = string.Empty;
        /// <summary>
        /// Together with DocumentId, this says which kind of document the serial number was
        /// recorded on.
        /// </summary>
        public SerialNumberDocumentType DocumentType { get; set; }
        public string WarehouseId { get; set; } = string.Empty;
        public LegalPerson? LegalPerson { get; set; }
    }
}
