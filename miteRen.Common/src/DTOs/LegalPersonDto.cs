/*
 * Holds one legal person's identity, address, tax, contact, loyalty and pricing data, plus
 * read-only properties that combine stored fields for display. Properties marked with GridColumn
 * supply the named grid columns, and HasOpenAdvances reads the Advances list.
 */
using System.ComponentModel.DataAnnotations;
using miteRen.Common.Attributes.CodeTableSearch;
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs;

public class LegalPersonDto
{
    /// <summary>
    /// Joins with one space and trims the ends, so Address "Main St" with an empty StreetNumber
    /// gives "Main St" with no trailing space, and both empty give an empty string.
    /// </summary>
    [GridColumn(Name = "LegalPersons.Address")]
    public string FullAddress => (Address + " " + StreetNumber).Trim();

    /// <summary>
    /// Same join and trim as FullAddress, so PostCode "1000" with City "Town" gives "1000 Town",
    /// and an empty PostCode leaves just "Town".
    /// </summary>
    [GridColumn(Name = "LegalPersons.PostalCode")]
    public string FullPostalCode => (PostCode + " " + City).Trim();

    [GridColumn(Name = "LegalPersons.Id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Required rejects empty strings by default, so the empty initial value fails DataAnnotations
    /// validation until a name is set.
    /// </summary>
    [Required]
    [GridColumn(Name = "LegalPersons.Name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Unlike the other IdName properties, this always shows the brackets, giving "() Name" when Id
    /// is empty.
    /// </summary>
    public string IdName { get { return "(" + Id + ") " + Name; } }
        
    public string Address { get; set; } = string.Empty;

    public string StreetNumber { get; set; } = string.Empty;

    public string PostCode { get; set; } = string.Empty;

    public string City { get; set; } = string.Empty;

    public string CountryCode { get; set; } = string.Empty;

    [GridColumn(Name = "LegalPersons.VATNumber")]
    public string VatNumber { get; set; } = string.Empty;

    public string RegistrationNumber { get; set; } = string.Empty;

    public string IdentificationNumber { get; set; } = string.Empty;

    public string IBANNumber { get; set; } = string.Empty;

    public VATLiability VATLiability { get; set; }

    /// <summary>
    /// Non-nullable, so it reads 0 when unset, while Discount2 and Discount3 can be null.
    /// </summary>
    public decimal Discount { get; set; }

    public string PhoneNumber { get; set; } = string.Empty;

    public string GSM { get; set; } = string.Empty;

    public string EMail { get; set; } = string.Empty;

    public string GroupDiscount { get; set; } = string.Empty;

    public string LoyalityCardNumber { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so it can be null.
    /// </summary>
    public string TypeId { get; set; }

    public bool LoyalityCardValid { get; set; }

    /// <summary>
    /// Starts as an empty list, so HasOpenAdvances gives false rather than throwing until something
    /// assigns null.
    /// </summary>
    public List<AdvanceDto> Advances { get; set; } = [];

    public int? PaymentInDays { get; set; }

    public string AccountingBookGroupId { get; set; } = string.Empty;

    public string ClerkId { get; set; } = string.Empty;

    public string PriceSegmentId { get; set; } = string.Empty;

    public string ActionPriceSegmentId { get; set; } = string.Empty;

    public string DiscountGroupId { get; set; } = string.Empty;

    public decimal? Discount2 { get; set; }

    public decimal? Discount3 { get; set; }

    public CountryDto Country { get; set; }

    public LegalPersonTypeDto LegalPersonType { get; set; }

    public bool HasDisplayedAdvances { get; set; }
    /// <summary>
    /// Throws if Advances is set to null; an empty list gives false.
    /// </summary>
    public bool HasOpenAdvances => Advances.Any(w => w.Available > 0);
}
