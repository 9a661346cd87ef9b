/*
 * Describes one line of a document: item identity, quantity, prices and values with and without
 * VAT, three discount percentages and amounts plus a head discount, VAT details, the linked source
 * document, inventory check results and batch and serial settings. GetValue reads any property by
 * its exact name, the same way the header does.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Utils;
using System.Reflection;

namespace miteRen.Common.DTOs.Document;

public class DocumentItemDto
{
    /// <summary>
    /// Each new instance gets its own id at construction; values set afterwards, for example by a
    /// mapper or deserializer, replace it.
    /// </summary>
    public string Id { get; set; } = GuidHelper.GetUUID();

    public int? ConsecutiveNr { get; set; }

    public string ItemCode { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public string Name2 { get; set; } = string.Empty;

    public string MeasurementUnit { get; set; } = string.Empty;
    /// <summary>
    /// Most nullable amounts start at 0 rather than null, so an unset field reads as zero.
    /// </summary>
    public decimal? Quantity { get; set; } = 0;
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// ReturnFee has no initializer and starts null, unlike the amounts around it.
    /// </summary>
    public decimal? ReturnFee { get; set; }
    public decimal? ItemPrice { get; set; } = 0;
    public decimal? ItemPriceWithoutVAT { get; set; } = 0;
    public int ItemPriceSource { get; set; } = 0;

    public decimal? BasePrice { get; set; } = 0;
    public decimal? BaseValue { get; set; } = 0;
    public decimal? Price { get; set; } = 0;
    public decimal? Value { get; set; } = 0;

    public decimal? BasePriceWithoutVAT { get; set; } = 0;
    public decimal? BaseValueWithoutVAT { get; set; } = 0;
    public decimal? PriceWithoutVAT { get; set; } = 0;
    public decimal? ValueWithoutVAT { get; set; } = 0;

    public decimal? PricelistItemPrice { get; set; } = 0;
    public string ForcedPriceList { get; set; } = string.Empty;
    public string ItemPriceCalculationDescription { get; set; } = "";

    public decimal? DefaultPrice { get; set; } = 0;

    public decimal? DiscountPercent { get; set; } = 0;
    public decimal? DiscountPercent2 { get; set; } = 0;
    public decimal? DiscountPercent3 { get; set; } = 0;
    public decimal? DiscountPercentHead { get; set; } = 0;

    public decimal? DiscountInAmount { get; set; } = 0;
    public decimal? DiscountInAmount2 { get; set; } = 0;
    public decimal? DiscountInAmount3 { get; set; } = 0;
    public bool DisableManualDiscount { get; set; }
    public int ItemDiscountSource { get; set; } = 0;

    public decimal? PricelistItemDiscount { get; set; } = 0;
    public string ItemDiscountCalculationDescription { get; set; } = "";

    public string VATRateString
    {
        // decimal.ToString follows the current culture and keeps the scale: 22.0m gives "22.0%",
        // 9.5m may give "9,5%" under a comma culture, and a null rate gives just "%".
        get { return VATRate.ToString() + "%"; }
    }

    public decimal? VATBase { get; set; } = 0;
    public decimal? VATRate { get; set; } = 0;
    public decimal? VATAmount { get; set; } = 0;
    public string VATRateId { get; set; } = string.Empty;
    public string ConnectedDocumentNumber { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public ItemCopyDocumentType? ConnectedDocumentType { get; set; }
    public int? ConnectedDocumentYear { get; set; }
    public int? ConnectedDocumentConsecutiveNr { get; set; }
    public ItemInventoryCheck QuantityOk { get; set; }
    public bool QuantityWarned { get; set; }

    public decimal? Inventory { get; set; }

    public string BatchNumber { get; set; } = string.Empty;
    /// <summary>
    /// SerialNumber may be null, while BatchNumber starts as an empty string.
    /// </summary>
    public string? SerialNumber { get; set; }


    public SerialNumberMode SerialNumberMode { get; set; }
    public BatchNumberMode BatchNumberMode { get; set; }
    public VoucherType VoucherType { get; set; }

    public object? GetValue(string PropertyName)
    {
        // Returns null when no property has exactly this case-sensitive name, and also when that
        // property's value is null.
        return this.GetAllProperties()
            .Where<PropertyInfo>(f => f.Name.Equals(PropertyName))
            .FirstOrDefault()
            ?.GetValue(this);
    }
}
