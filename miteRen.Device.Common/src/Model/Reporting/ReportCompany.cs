/*
 * Holds a company's and its branch office's details as flat report fields. Each field is tagged
 * with ReportItemFieldMetadata giving category "250", a code, and localizer keys for its label and
 * description. Every string property starts as string.Empty, so an unset field reads as blank text
 * rather than null, and the one bool starts false. The class declares no base type. ReportDataList
 * expands only properties whose type derives from ReportItemBase, so it lists a property of this
 * type as one descriptor and does not walk into these fields.
 */
using miteRen.Device.Common.DataAnnotations;
// ReSharper disable InconsistentNaming

namespace miteRen.Device.Common.Model.Reporting;

/// <summary>
/// Codes run from 251 to 267 for the company fields and from 400 to 410 for the branch office and
/// warehouse fields. Declaration order does not follow the codes: VATLiability carries 266 yet
/// comes first.
/// </summary>
public class ReportCompany
{
    /// <summary>
    /// Stored as a plain bool, unlike ReportCustomer, which derives its flag from a VATLiability
    /// enumeration on each read.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "266", LabelLocalizerField = "ReportItemLabels.Company.VATLiability", DescriptionLocalizerField = "ReportItemDesctriptions.Company.VATLiablility")]
    public bool VATLiability { get; set; }

    /// <summary>
    /// Id takes 251, the start of a run that rises by one per property down to RegistrationNumber
    /// at 265.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "251", LabelLocalizerField = "ReportItemLabels.Company.Id", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// VATNumber is independent of VATLiability, so a value can be present whatever the bool holds.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "252", LabelLocalizerField = "ReportItemLabels.Company.VATNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.VATNumber")]
    public string VATNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "253", LabelLocalizerField = "ReportItemLabels.Company.Name", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Name")]
    public string Name { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "254", LabelLocalizerField = "ReportItemLabels.Company.Address", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Address")]
    public string Address { get; set; } = string.Empty;

    /// <summary>
    /// The property is named PostalCode, but its localizer keys use the segment Company.PostCode.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "255", LabelLocalizerField = "ReportItemLabels.Company.PostCode", DescriptionLocalizerField = "ReportItemDesctriptions.Company.PostCode")]
    public string PostalCode { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "256", LabelLocalizerField = "ReportItemLabels.Company.LongName", DescriptionLocalizerField = "ReportItemDesctriptions.Company.LongName")]
    public string LongName { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "257", LabelLocalizerField = "ReportItemLabels.Company.StreetNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.StreetNumber")]
    public string StreetNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "258", LabelLocalizerField = "ReportItemLabels.Company.City", DescriptionLocalizerField = "ReportItemDesctriptions.Company.City")]
    public string City { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "259", LabelLocalizerField = "ReportItemLabels.Company.Website", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Website")]
    public string Website { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "260", LabelLocalizerField = "ReportItemLabels.Company.Email", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Email")]
    public string Email { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "261", LabelLocalizerField = "ReportItemLabels.Company.TelephoneNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.TelephoneNumber")]
    public string TelephoneNumber { get; set; } = string.Empty;

    /// <summary>
    /// Held as free text, and nothing here checks its format, so any string, including empty, is
    /// accepted.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "262", LabelLocalizerField = "ReportItemLabels.Company.IBANBankNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.IBANBankNumber")]
    public string IBANBankNumber { get; set; } = string.Empty;

    /// <summary>
    /// CountryCode (263) and Country (264) are separate strings, and nothing here keeps them
    /// consistent with each other.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "263", LabelLocalizerField = "ReportItemLabels.Company.CountryCode", DescriptionLocalizerField = "ReportItemDesctriptions.Company.CountryCode")]
    public string CountryCode { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "264", LabelLocalizerField = "ReportItemLabels.Company.Country", DescriptionLocalizerField = "ReportItemDesctriptions.Company.Country")]
    public string Country { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "265", LabelLocalizerField = "ReportItemLabels.Company.RegistrationNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.RegistrationNumber")]
    public string RegistrationNumber { get; set; } = string.Empty;

    /// <summary>
    /// Stored as set, whereas ReportCustomer computes its own IdentificationNumber from country and
    /// VAT; both use the Company.IdentificationNumber localizer keys.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "267", LabelLocalizerField = "ReportItemLabels.Company.IdentificationNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.IdentificationNumber")]
    public string IdentificationNumber { get; set; } = string.Empty;
    
    /// <summary>
    /// Branch office fields stay in category 250 and take codes 400 to 408, with localizer keys
    /// nested under Company.BranchOffice.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "400", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Id", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Id")]
    public string BranchOfficeId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "401", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Name", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Name")]
    public string BranchOfficeName { get; set; } = string.Empty;
    
    /// <summary>
    /// A second name line with its own code, 402, and localizer keys ending in Name2.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "402", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Name2", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Name2")]
    public string BranchOfficeName2 { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "403", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Address", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Address")]
    public string BranchOfficeAddress { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "404", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.City", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.City")]
    public string BranchOfficeCity { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "405", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.PostalCode", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.PostalCode")]
    public string BranchOfficePostalCode { get; set; } = string.Empty;

    /// <summary>
    /// Named PhoneNumber at branch level, versus TelephoneNumber for the company, and each has its
    /// own key segment.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "406", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.PhoneNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.PhoneNumber")]
    public string BranchOfficePhoneNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "407", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Email", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Email")]
    public string BranchOfficeEmail { get; set; } = string.Empty;

    /// <summary>
    /// Named Webpage here, while the company-level counterpart is Website under code 259.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "408", LabelLocalizerField = "ReportItemLabels.Company.BranchOffice.Webpage", DescriptionLocalizerField = "ReportItemDesctriptions.Company.BranchOffice.Webpage")]
    public string BranchOfficeWebpage { get; set; } = string.Empty;

    /// <summary>
    /// WarehouseId and WarehouseName continue the code run at 409 and 410, but their localizer keys
    /// sit directly under Company rather than under Company.BranchOffice.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "409", LabelLocalizerField = "ReportItemLabels.Company.WarehouseId", DescriptionLocalizerField = "ReportItemDesctriptions.Company.WarehouseId")]
    public string WarehouseId { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "250", CodeId = "410", LabelLocalizerField = "ReportItemLabels.Company.WarehouseName", DescriptionLocalizerField = "ReportItemDesctriptions.Company.WarehouseName")]
    public string WarehouseName { get; set; } = string.Empty;
}
