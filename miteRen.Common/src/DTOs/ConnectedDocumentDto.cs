/*
 * Value type that names a linked source document by type, number and year; the constructor fills
 * all three, but DocumentType is nullable when assigned later.
 */
using System.Xml.Serialization;
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs
{
    public struct ConnectedDocumentDto
    {
        public ConnectedDocumentDto(ItemCopyDocumentType documentType, string number, int year)
        {
            DocumentType = documentType;
            Number = number;
            Year = year;
        }
        
        public ItemCopyDocumentType? DocumentType { get; set; }

        public string Number { get; set; }

        public int Year { get; set; }
        
    }
}
