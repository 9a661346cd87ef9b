

/*
 * One discount entry described by From/To string pairs for legal persons, items, groups, super
 * groups and brand groups, with a quantity threshold, an optional percent and a description.
 */
namespace miteRen.Common.DTOs;

public class DiscountDto
{
    public string Id { get; set; } = string.Empty;

   
    public string GroupId { get; set; } = string.Empty;
   
    public string LegalPersonFrom { get; set; } = string.Empty;
   
    public string LegalPersonTo { get; set; } = string.Empty;
   
    public string ItemFrom { get; set; } = string.Empty;

 
    public string ItemTo { get; set; } = string.Empty;

   
    public string GroupFrom { get; set; } = string.Empty;

   
    public string GroupTo { get; set; } = string.Empty;

    public string SuperGroupFrom { get; set; } = string.Empty;
    
    public string SuperGroupTo { get; set; } = string.Empty;

    public string BrandGroupFrom { get; set; } = string.Empty;
    
    public string BrandGroupTo { get; set; } = string.Empty;

    public decimal ThresholdQuantity { get; set; }

    /// <summary>
    /// Nullable, so an entry can carry no percent at all. ThresholdQuantity defaults to zero when
    /// not set.
    /// </summary>
    public decimal? DiscountPercent { get; set; }

    public string Description { get; set; } = string.Empty;

}
