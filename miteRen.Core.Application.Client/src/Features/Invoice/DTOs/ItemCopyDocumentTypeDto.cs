using miteRen.Common.Enumerations;

namespace miteRen.Core.Application.Client.Features.Invoice.DTOs
{
    /// <summary>
    /// Data holder pairing a Name, empty by default, with an ItemCopyDocumentType value.
    /// </summary>
    public class ItemCopyDocumentTypeDto
    {
        public string Name { get; set; } = string.Empty;
        public ItemCopyDocumentType DocumentType { get; set; }
    }
}
