/*
 * Describes one invoice line and one payment for reports, each reported property tagged with a
 * category code, a field code, localizer keys and an optional display format. DynamicPrice and
 * DynamicValue choose between base amounts declared in the base class and their WithoutVAT
 * counterparts, depending on IsCustomerVATLiable and VATLiable4Decimals. A string indexer reads
 * and writes public properties by name through reflection, and SubItems nests lines of the same
 * type under a line.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Device.Common.DataAnnotations;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportInvoiceItem : ReportBaseItem
{
    /// <summary>
    /// Line fields share category 100 with distinct field codes; here CaptionLocalizerField holds
    /// literal caption text, while the SalePrice fields hold localizer keys, and "N,NN0.00" marks
    /// amount fields.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "101", LabelLocalizerField = "ReportItemLabels.DiscountInAmount", DescriptionLocalizerField = "ReportItemDesctriptions.DiscountInAmount", CaptionLocalizerField = "Pop. v znes.", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? DiscountInAmount { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "119", LabelLocalizerField = "ReportItemLabels.DynamicPrice", DescriptionLocalizerField = "ReportItemDesctriptions.DynamicPrice", CaptionLocalizerField = "Cena", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? DynamicPrice
    {
        // Without customer VAT liability the price is BasePrice unchanged; with it,
        // VATLiable4Decimals chooses between dividing BasePrice by the VAT factor and taking
        // BasePriceWithoutVAT directly.
        get
        {
            if (!IsCustomerVATLiable)
                return BasePrice;


            // se izracuna ce ni vrednost z DDV v 4 decimalkah
            if (VATLiable4Decimals)
            {
                decimal? total = BasePrice;
                decimal? quantity = 1 + VATRate / 100;

                // RoundTo(4) applies only to the divisor, not to the quotient: BasePrice 122 and
                // VATRate 22 give a divisor of 1.22 and a price of 100, and a null BasePrice gives
                // null through lifted division.
                return total / quantity.RoundTo(4);
            }

            return BasePriceWithoutVAT;
        }
    }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "120", LabelLocalizerField = "ReportItemLabels.DynamicValue", DescriptionLocalizerField = "ReportItemDesctriptions.DynamicValue", CaptionLocalizerField = "Vrednost", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? DynamicValue
    {
        // Same VAT-liability switch as DynamicPrice but with no four-decimal recomputation,
        // returning BaseValue or BaseValueWithoutVAT.
        get
        {
            if (!IsCustomerVATLiable)
                return BaseValue;

            return BaseValueWithoutVAT;
        }
    }


    //Bank voucher
    public VoucherType VoucherType { get; set; }

    /// <summary>
    /// Missing values print as 0 and decimals format with the current culture, so BasePrice 12.50
    /// with no DiscountPercent gives "12.50 - 0%" under a culture using a dot separator.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "122", LabelLocalizerField = "ReportItemLabels.PriceAndDiscount", DescriptionLocalizerField = "ReportItemDesctriptions.PriceAndDiscount", CaptionLocalizerField = "ReportItemLabels.Captions.PriceAndDiscount")]
    public string PriceAndDiscount => $"{BasePrice.GetValueOrDefault()} - {DiscountPercent.GetValueOrDefault()}%";

    #region Sale Prices
    // Sale Prices
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "190", LabelLocalizerField = "ReportItemLabels.SalePrice1", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice1", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice1", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice1 { get; set; }

    /// <summary>
    /// SalePrice1 to SalePrice9 use consecutive CodeIds 190 to 198, each with localizer keys ending
    /// in its own number.
    /// </summary>
    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "191", LabelLocalizerField = "ReportItemLabels.SalePrice2", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice2", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice2", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice2 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "192", LabelLocalizerField = "ReportItemLabels.SalePrice3", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice3", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice3", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice3 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "193", LabelLocalizerField = "ReportItemLabels.SalePrice4", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice4", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice4", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice4 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "194", LabelLocalizerField = "ReportItemLabels.SalePrice5", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice5", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice5", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice5 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "195", LabelLocalizerField = "ReportItemLabels.SalePrice6", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice6", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice6", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice6 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "196", LabelLocalizerField = "ReportItemLabels.SalePrice7", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice7", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice7", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice7 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "197", LabelLocalizerField = "ReportItemLabels.SalePrice8", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice8", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice8", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice8 { get; set; }

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "198", LabelLocalizerField = "ReportItemLabels.SalePrice9", DescriptionLocalizerField = "ReportItemDesctriptions.SalePrice9", CaptionLocalizerField = "ReportItemLabels.Captions.SalePrice9", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? SalePrice9 { get; set; }
    #endregion

    // Extra properties
    public bool VATLiable4Decimals { get; set; }

    /// <summary>
    /// Id carries no report metadata; the field shown with the Id label keys under code 103 is
    /// ItemCode.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "103", LabelLocalizerField = "ReportItemLabels.Id", DescriptionLocalizerField = "ReportItemDesctriptions.Id", CaptionLocalizerField = "Šifra")]
    public string ItemCode { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "104", LabelLocalizerField = "ReportItemLabels.MeasurementUnit", DescriptionLocalizerField = "ReportItemDesctriptions.MeasurementUnit", CaptionLocalizerField = "Enota")]
    public string MeasurementUnit { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "121", LabelLocalizerField = "ReportItemLabels.VoucherClause", DescriptionLocalizerField = "ReportItemDesctriptions.VoucherClause", CaptionLocalizerField = "ReportItemLabels.Captions.VoucherClause")]
    public string VoucherClause { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "123", LabelLocalizerField = "ReportItemLabels.ItemSerialNumber", DescriptionLocalizerField = "ReportItemDesctriptions.ItemSerialNumber", CaptionLocalizerField = "ReportItemLabels.Captions.ItemSerialNumber")]
    public string SerialNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "127", LabelLocalizerField = "ReportItemLabels.ItemBatchNumber", DescriptionLocalizerField = "ReportItemDesctriptions.ItemBatchNumber", CaptionLocalizerField = "ReportItemLabels.Captions.ItemBatchNumber")]
    public string BatchNumber { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "100", CodeId = "124", LabelLocalizerField = "ReportItemLabels.EAN", DescriptionLocalizerField = "ReportItemDesctriptions.EAN", CaptionLocalizerField = "ReportItemLabels.Captions.EAN")]
    public string EAN { get; set; } = string.Empty;

    /// <summary>
    /// Starts as an empty list, so adding sub-lines needs no null check unless a caller assigns
    /// null.
    /// </summary>
    public List<ReportInvoiceItem> SubItems { get; set; } = new List<ReportInvoiceItem>();

    //Bank voucher ISSUE NOTE
    public bool IsCommissionItem { get; set; } = false;
    public bool PrintOnIssueNote { get; set; } = false;

    /// <summary>
    /// Looks up a public property by its exact, case-sensitive name on ReportInvoiceItem itself,
    /// including inherited ones, rather than on the runtime type from GetType.
    /// </summary>
    public object this[string propertyName]
    {
        get
        {
            // An unknown name and a null property value both return the item itself, so reading
            // "DiscountInAmount" when no discount is set yields the item, not null.
            return typeof(ReportInvoiceItem).GetProperty(propertyName)?.GetValue(this, null) ?? this;
        }
        set
        {
            // An unknown name is ignored, while a get-only property such as DynamicPrice, or a
            // value of the wrong type, makes SetValue throw.
            var pi = typeof(ReportInvoiceItem).GetProperty(propertyName);
            if (pi != null)
                pi.SetValue(this, value, null);
        }
    }
}

/// <summary>
/// Describes one payment under category 330, with codes 331 to 333 for method, amount and card
/// number; Id has no metadata.
/// </summary>
public class ReportInvoicePayments
{
    public string Id { get; set; } = string.Empty;
    
    [ReportItemFieldMetadata(CategoryId = "330", CodeId = "331", LabelLocalizerField = "ReportItemLabels.Payments.PaymentMethod", DescriptionLocalizerField = "ReportItemDesctriptions.Payments.PaymentMethod")]
    public string PaymentMethod { get; set; } = string.Empty;

    [ReportItemFieldMetadata(CategoryId = "330", CodeId = "332", LabelLocalizerField = "ReportItemLabels.Payments.Amount", DescriptionLocalizerField = "ReportItemDesctriptions.Payments.Amount", DefaultDisplayFormat = "N,NN0.00")]
    public decimal? Amount { get; set; }

    [ReportItemFieldMetadata(CategoryId = "330", CodeId = "333", LabelLocalizerField = "ReportItemLabels.Payments.CardNumber", DescriptionLocalizerField = "ReportItemDesctriptions.Payments.CardNumber", DefaultDisplayFormat = "N,NN0.00")]
    public string CardNumber { get; set; } = string.Empty;
}
