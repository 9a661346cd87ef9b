using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Discount (Popust)
/// </summary>
public class Discount : IEntityWithId<string>
{
    /// <summary>
    /// The Id has no default, so it must be set before the discount is stored.
    /// </summary>
    public string Id { get;   set; } = string.Empty;
    /// <summary>
    /// Šifra popustne skupine (Discounrt group) - unica za skupino
    /// </summary>
    public  string GroupId { get; set; } = string.Empty;

    /// <summary>
    /// Od šifra partnerja
    /// </summary>
    public string LegalPersonFrom { get; set; } = string.Empty;
    /// <summary>
    /// Do šifra partnerja
    /// </summary>
    public string LegalPersonTo { get; set; } = string.Empty;

    /// <summary>
    /// Od šifra artikla
    /// </summary>
    public string ItemFrom { get; set; } = string.Empty;
    /// <summary>
    /// Do šifra artikla
    /// </summary>
    public string ItemTo { get; set; } = string.Empty;

    /// <summary>
    /// Od šifra skupine artiklov
    /// </summary>
    public string GroupFrom { get; set; } = string.Empty;
    /// <summary>
    /// Do šifra skupine artiklov
    /// </summary>
    public string GroupTo { get; set; } = string.Empty;

    /// <summary>
    /// Od šifra  supermarketske skupine artiklov
    /// </summary>
    public string SuperGroupFrom { get; set; } = string.Empty;
    /// <summary>
    /// Do šifra  supermarketske skupine artiklov
    /// </summary>
    public string SuperGroupTo { get; set; } = string.Empty;

    /// <summary>
    /// Od šifra  blagovne skupine artiklov
    /// </summary>
    public string BrandGroupFrom { get; set; } = string.Empty;
    /// <summary>
    /// Do šifra blagovne skupine artiklov 
    /// </summary>
    public string BrandGroupTo { get; set; } = string.Empty;

    /// <summary>
    /// Opis 
    /// </summary>
    public string Description { get; set; } = "";

    /// <summary>
    /// Prag količine za popust
    /// </summary>
    public decimal ThresholdQuantity { get; set; }
    /// <summary>
    /// Odstotek popusta da v kolkor je ThresholdQuantity dosežen
    /// </summary>
    public decimal DiscountPercent { get; set; }
}
