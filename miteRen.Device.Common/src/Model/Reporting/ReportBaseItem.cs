/*
 * Describes one report line: names, prices and values with and without VAT, quantity, VAT amount,
 * base and rate, a discount, and a few plain fields. Each displayed property carries
 * ReportItemFieldMetadata in category 100 with its own code and with label, description and
 * caption entries. The price, value, discount and quantity fields also get a default display
 * format. ReportBaseData reads Quantity and ReturnFee from its items for the return-fee totals,
 * and it sums any item property marked with an attribute named SummarizeAttribute.
 */
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

/// <summary>
/// The class is not abstract, so it can serve directly as the item type of ReportBaseData.
/// </summary>
public class ReportBaseItem
{
    /// <summary>
    /// Here the caption entry is a literal caption text, while VATRateId and Description use a
    /// localizer key in the same slot, so code that reads CaptionLocalizerField must handle both
    /// forms.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "105", LabelLocalizerField = "ReportItemLabels.Name", DescriptionLocalizerField = "ReportItemDesctriptions.Name", CaptionLocalizerField = "Naziv")]
    public string Name { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "129", LabelLocalizerField = "ReportItemLabels.Name2", DescriptionLocalizerField = "ReportItemLabels.Name2", CaptionLocalizerField = "Naziv 2")]
    public string Name2 { get; set; } = string.Empty;

    /// <summary>
    /// Virtual, so a derived item can supply its own discount. It shares the label key of
    /// ReportBaseData.DiscountPercent but sits in category 100 under code 102.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "102", LabelLocalizerField = "ReportItemLabels.DiscountPercent", DescriptionLocalizerField = "ReportItemDesctriptions.DiscountPercent", CaptionLocalizerField = "Popust", DefaultDisplayFormat = "N,NN0.00")]
    public virtual decimal? DiscountPercent { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "106", LabelLocalizerField = "ReportItemLabels.Price", DescriptionLocalizerField = "ReportItemDesctriptions.Price", CaptionLocalizerField = "Cena", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? Price { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "107", LabelLocalizerField = "ReportItemLabels.PriceWithoutVAT", DescriptionLocalizerField = "ReportItemDesctriptions.PriceWithoutVAT", CaptionLocalizerField = "Cena", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? PriceWithoutVAT { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "108", LabelLocalizerField = "ReportItemLabels.BasePrice", DescriptionLocalizerField = "ReportItemDesctriptions.BasePrice", CaptionLocalizerField = "Cena", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? BasePrice { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "109", LabelLocalizerField = "ReportItemLabels.BasePriceWithoutVAT", DescriptionLocalizerField = "ReportItemDesctriptions.BasePriceWithoutVAT", CaptionLocalizerField = "Cena", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? BasePriceWithoutVAT { get; set; }

    /// <summary>
    /// Nullable decimal, so fractional quantities are kept; a null Quantity makes the item's
    /// return-fee product null, and the sums in ReportBaseData then skip it.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "110", LabelLocalizerField = "ReportItemLabels.Quantity", DescriptionLocalizerField = "ReportItemDesctriptions.Quantity", CaptionLocalizerField = "Kol.", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? Quantity { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "111", LabelLocalizerField = "ReportItemLabels.Value", DescriptionLocalizerField = "ReportItemDesctriptions.Value", CaptionLocalizerField = "Vrednost", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? Value { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "112", LabelLocalizerField = "ReportItemLabels.ValueWithoutVAT", DescriptionLocalizerField = "ReportItemDesctriptions.ValueWithoutVAT", CaptionLocalizerField = "Vrednost", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? ValueWithoutVAT { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "113", LabelLocalizerField = "ReportItemLabels.BaseValue", DescriptionLocalizerField = "ReportItemDesctriptions.BaseValue", CaptionLocalizerField = "Vrednost", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? BaseValue { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "114", LabelLocalizerField = "ReportItemLabels.BaseValueWithoutVAT", DescriptionLocalizerField = "ReportItemDesctriptions.BaseValueWithoutVAT", CaptionLocalizerField = "Vrednost", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? BaseValueWithoutVAT { get; set; }

    /// <summary>
    /// VATAmount and VATBase carry no DefaultDisplayFormat, unlike the price and value fields above
    /// them.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "115", LabelLocalizerField = "ReportItemLabels.VATAmount", DescriptionLocalizerField = "ReportItemDesctriptions.VATAmount", CaptionLocalizerField = "DDV")]
    public decimal? VATAmount { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "116", LabelLocalizerField = "ReportItemLabels.VATBase", DescriptionLocalizerField = "ReportItemDesctriptions.VATBase", CaptionLocalizerField = "Osn. DDV")]
    public decimal? VATBase { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "118", LabelLocalizerField = "ReportItemLabels.VATRateId", DescriptionLocalizerField = "ReportItemDesctriptions.VATRateId", CaptionLocalizerField = "ReportItemLabels.VATRateId")]
    public string VATRateId { get; set; } = string.Empty;

    /// <summary>
    /// Appends a percent sign to VATRate formatted by the current culture, keeping the decimal's
    /// scale. 22 gives "22%", 22.00 gives "22.00%", 9.5 gives "9,5%" under a comma culture, and a
    /// null rate gives just "%".
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "117", LabelLocalizerField = "ReportItemLabels.VATRate", DescriptionLocalizerField = "ReportItemDesctriptions.VATRate", CaptionLocalizerField = "DDV%")]
    public string VATRateString => VATRate + "%";

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "128", LabelLocalizerField = "ReportItemLabels.Description", DescriptionLocalizerField = "ReportItemDesctriptions.Description", CaptionLocalizerField = "ReportItemLabels.Description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// VATRate, IsCustomerVATLiable, Type, AdvanceYear, AdvanceNumber and ReturnFee carry no
    /// metadata; VATRate appears in reports through VATRateString.
    /// </summary>
    public decimal? VATRate { get; set; }
    public bool IsCustomerVATLiable { get; set; }
    public string Type { get; set; } = string.Empty;
    public int? AdvanceYear { get; set; }
    public string AdvanceNumber { get; set; } = string.Empty;
    /// <summary>
    /// Multiplied by Quantity in ReportBaseData's return-fee totals; a null fee makes that product
    /// null, and Sum skips it.
    /// </summary>
    public decimal? ReturnFee { get; set; }
}
