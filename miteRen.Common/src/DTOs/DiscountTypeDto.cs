using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs
{
    /// <summary>
    /// Code-table row for a discount type; the GridColumn names are keys for the search grid
    /// columns, not display text.
    /// </summary>
    public class DiscountTypeDto
    {
        [GridColumn(Name = "DiscountType.Code")]
        public required string Code { get; set; }
        [GridColumn(Name = "DiscountType.Description")]
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// Describes the source of discount<br />
        /// Can be empty or left unused<br />
        /// Ex. Coupon, Event, Special promotion
        /// </summary>
        [GridColumn(Name = "DiscountType.DiscountSource")]
        public string DiscountSource { get; set; } = string.Empty;
        /// <summary>
        /// Stored as free text; nothing here limits which units are allowed.
        /// </summary>
        [GridColumn(Name = "DiscountType.DiscountValueUnit")]
        public string DiscountValueUnit { get; set; } = string.Empty;
    }
}
