/*
 * A plain holder of a company's name, address, contact, bank, registration and tax details, and of
 * its default price lists and discount groups, with no logic of its own.
 */
namespace miteRen.Common.DTOs;

using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;

public class CompanyInfoDto
{
    public string Name { get; set; } = string.Empty;

    public string LongName { get; set; } = string.Empty;

    /// <summary>
    /// Address and StreetNumber are separate strings; nothing here combines them into one line.
    /// </summary>
    public string Address { get; set; } = string.Empty;

    public string StreetNumber { get; set; } = string.Empty;

    public string PostalCode { get; set; } = string.Empty;

    public string City { get; set; } = string.Empty;

    public string Website { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string TelephoneNumber { get; set; } = string.Empty;

    public string IBANBankNumber { get; set; } = string.Empty;

    public string CountryCode { get; set; } = string.Empty;

    public string RegistrationNumber { get; set; } = string.Empty;

    public string IdentificationNumber { get; set; } = string.Empty;

    public string VATNumber { get; set; } = string.Empty;

    /// <summary>
    /// The only non-string member; it defaults to false when not set.
    /// </summary>
    public bool VATLiability { get; set; }

    /// <summary>
    /// The price list and discount group fields are free strings, and nothing here checks them
    /// against any price list or group.
    /// </summary>
    public string RegularPriceList { get; set; } = string.Empty;

    public string SpecialOfferPriceList { get; set; } = string.Empty;

    public string LoyaltyCardPriceList { get; set; } = string.Empty;

    public string BranchPriceList { get; set; } = string.Empty;

    public string SpecialOfferBranchPriceList { get; set; } = string.Empty;

    public string LoyalityDiscountGroup { get; set; } = string.Empty;

    public string RegularDiscountGroup { get; set; } = string.Empty;

}
