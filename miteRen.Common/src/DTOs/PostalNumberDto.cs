/*
 * Postal code with city and country; Code, City and CountryAbbreviation carry GridColumn names,
 * while CodeUser and CountryCode have none and stay empty unless set.
 */
using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs
{
    public class PostalNumberDto
    {
        [GridColumn(Name = "PostalCode.Code")]
        public string Code { get; set; } = string.Empty;
        [GridColumn(Name = "PostalCode.City")]
        public string City { get; set; } = string.Empty;
        public string CodeUser { get; set; } = string.Empty;
        public string CountryCode { get; set; } = string.Empty;
        [GridColumn(Name = "PostalCode.Country")]
        public string CountryAbbreviation { get; set; } = string.Empty;
    }
}
