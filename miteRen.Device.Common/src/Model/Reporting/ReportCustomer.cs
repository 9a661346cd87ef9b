/*
 * Exposes a customer's details as report fields in category "200" with codes 201 to 209, mixing
 * stored values with read-only ones. The VAT flag, the prefixed identification number and the
 * country name are recomputed from VATLiability and Country on every read. Country may be null,
 * and each computed member then falls back, to an empty name or the "SI" prefix, rather than
 * throwing.
 */
using miteRen.Device.Common.DataAnnotations;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportCustomer
{
    /// <summary>
    /// True only when the liability is VATLiability.Yes; every other value gives false.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "206", LabelLocalizerField = "ReportItemLabels.Customers.VatLiability", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.VatLiability")]
    public bool VATLiabilityBool => VATLiability == VATLiability.Yes;
    
    /// <summary>
    /// Carries no report metadata of its own; its report-facing forms are VATLiabilityBool and
    /// IdentificationNumber, so assigning it changes both on the next read.
    /// </summary>
    public VATLiability VATLiability { get; set; }
    
    /// <summary>
    /// Empty unless the liability is Yes. The prefix is Country.Abbreviation, or "SI" when
    /// Country or its abbreviation is null. For example, abbreviation "DE" and VAT "123" give
    /// "DE123".
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "207", LabelLocalizerField = "ReportItemLabels.Company.IdentificationNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Company.IdentificationNumber")]
    public string IdentificationNumber => VATLiability == VATLiability.Yes
        ? $"{Country?.Abbreviation ?? "SI"}{VAT}"
        : string.Empty;
    
    /// <summary>
    /// Nullable and without metadata; only its Name and Abbreviation are read in this class.
    /// </summary>
    public CountryDto? Country { get; set; }

    /// <summary>
    /// A null Country gives an empty string here, never null.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "209", LabelLocalizerField = "ReportItemLabels.Customers.Country", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.Country")]
    public string CountryName => Country?.Name ?? string.Empty;

    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "201", LabelLocalizerField = "ReportItemLabels.Customers.Id", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.Id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Used unchanged as the suffix of IdentificationNumber, with no separator or trimming applied.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "202", LabelLocalizerField = "ReportItemLabels.Customers.VATNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.VATNumber")]
    public string VAT { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "203", LabelLocalizerField = "ReportItemLabels.Customers.Name", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.Name")]
    public string Name { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "204", LabelLocalizerField = "ReportItemLabels.Customers.Address", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.Address")]
    public string Address { get; set; } = string.Empty;

    /// <summary>
    /// The property is named Post, while its localizer keys use Customers.PostCode.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "205", LabelLocalizerField = "ReportItemLabels.Customers.PostCode", DescriptionLocalizerField =  "ReportItemDesctriptions.Customers.PostCode")]
    public string Post { get; set; } = string.Empty;

    /// <summary>
    /// City takes code 208, which sits between the computed fields 207 and 209.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "200", CodeId = "208", LabelLocalizerField = "ReportItemLabels.Customers.City", DescriptionLocalizerField = "ReportItemDesctriptions.Customers.City")]
    public string City { get; set; } = string.Empty;
}
