namespace miteRen.Common.DTOs.BranchOffice
{
    /// <summary>
    /// Data transfer object representing a branch office/location.
    /// </summary>
    [Serializable]
    public class BranchOfficeDto
    {
        /// <summary>
        /// Display name combining title and city.
        /// </summary>
        public string IdName
        {
            get
            {
                // An office without an Id shows an empty name even when Title and City are set.
                if (string.IsNullOrEmpty(Id)) { return string.Empty; }
                // Title alone when City is null or empty, otherwise the city in parentheses, e.g.
                // Title "Main" and City "Koper" give "Main (Koper)".
                return string.IsNullOrEmpty(City) ? Title : $"{Title} ({City})";
            }
        }

        /// <summary>
        /// Unique branch office identifier.
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Display title.
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Primary name.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Secondary name.
        /// </summary>
        public string Name2 { get; set; } = string.Empty;

        /// <summary>
        /// Street address.
        /// </summary>
        public string Address { get; set; } = string.Empty;

        /// <summary>
        /// City name.
        /// </summary>
        public string City { get; set; } = string.Empty;

        /// <summary>
        /// Postal code.
        /// </summary>
        public string PostalCode { get; set; } = string.Empty;

        /// <summary>
        /// Contact phone number.
        /// </summary>
        public string PhoneNumber { get; set; } = string.Empty;

        /// <summary>
        /// Contact email address.
        /// </summary>
        public string Email { get; set; } = string.Empty;

        /// <summary>
        /// Website URL.
        /// </summary>
        public string Webpage { get; set; } = string.Empty;
    }
}
