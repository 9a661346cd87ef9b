/*
 * Item record that carries codes, names, pricing, VAT, discount groups and percents, serial and
 * batch modes, and a link to a connected source document. IdName builds the display text, and
 * ToString returns it. TotalPrice and TotalPriceWithoutVAT add the return fee to the price.
 * GetValue reads a property by name and passes "ItemGroup.X" paths on to ItemGroupDto.GetValue.
 */
using miteRen.Common.Attributes.CodeTableSearch;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using System.Text;
using System.Xml.Serialization;

namespace miteRen.Common.DTOs;

public class ItemDto
{
    /// <summary>
    /// Cross attribute IdName
    /// </summary>
    public string IdName
    {
        get
        {
            // Each part is added only when non-empty, with a space only when both are present. Id
            // "7" and Name "Milk" give "(7) Milk". Id alone gives "(7)". Name alone gives "Milk".
            // Neither gives an empty string.
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(Id))
            {
                builder.Append($"({Id})");
            }
                
            if (!string.IsNullOrEmpty(Name))
            {
                if (builder.Length > 0)
                    builder.Append($" {Name}");
                else
                    builder.Append(Name);
            }

            return builder.ToString();
        }
    }

    public string Id { get; set; } = string.Empty;

    public string Barcode { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Name2 { get; set; } = string.Empty;

    /// <summary>
    /// Unlike most strings here, this one has no initializer and starts as null. Group, Consignator
    /// and Supplier start as null too.
    /// </summary>
    public string ComparisonCode { get; set; }

    /// <summary>
    /// Item type
    /// </summary>
    public string Type { get; set; } = string.Empty;

    public string MeasurementUnit { get; set; } = string.Empty;

    public string VATRateId { get; set; } = string.Empty;

    public string SupplierItemCode { get; set; } = string.Empty;

    public string VoucherClause { get; set; } = string.Empty;

    public string SerialNumber { get; set; } = string.Empty;

    public string BatchNumber { get; set; } = String.Empty;

    public byte[] Image { get; set; }

    public string DiscountGroup1 { get; set; } = string.Empty;
        
    public string DiscountGroup2 { get; set; } = string.Empty;
        
    public string DiscountGroup3 { get; set; } = string.Empty;
        
    public string DiscountGroup4 { get; set; } = string.Empty;
        
    public string DiscountGroup5 { get; set; } = string.Empty;
        
    public string Group { get; set; }

    public decimal? MinimalPrice { get; set; }

    public decimal? Price { get; set; }

    public decimal? PriceWithoutVAT { get; set; }

    public decimal? PurchasePrice { get; set; }

    public VatItemDto ItemVat { get; set; }

    public ItemGroupDto ItemGroup { get; set; }

    /// <summary>
    /// Default discount percent for all items where exist
    /// </summary>
    public decimal DefaultDiscountPercent { get; set; }

    public decimal? DiscountPercent { get; set; }

    public decimal? DiscountPercent2 { get; set; }

    public decimal? DiscountPercent3 { get; set; }

    /// <summary>
    /// The comparison is exact and case-sensitive, so only "A" or "N" count. If Type is set to
    /// null, reading this throws.
    /// </summary>
    public bool Inventoriable => Type.Equals("A") || Type.Equals("N");

    public string Consignator { get; set; }

    public string Supplier { get; set; }

    /// <summary>
    /// A missing value counts as zero. Price 10 and ReturnFee null give 10. Price 10 and ReturnFee
    /// 0.25 give 10.25.
    /// </summary>
    public decimal TotalPrice => Price.GetValueOrDefault() + ReturnFee.GetValueOrDefault();

    public decimal TotalPriceWithoutVAT => PriceWithoutVAT.GetValueOrDefault() + ReturnFee.GetValueOrDefault();

    public VoucherType VoucherType { get; set; }
        
    public decimal? CompoundAmount { get; set; }
    
    /// <summary>
    /// FromPricelist until another source is picked for the item discount.
    /// </summary>
    public ItemPriceSourceEnum ItemDiscountSource { get; set; } = ItemPriceSourceEnum.FromPricelist;

    public decimal? ReturnFee { get; set; }

    public ItemCopyDocumentType? ConnectedDocumentType { get; set; }

    public int? ConnectedDocumentYear { get; set; }
        
    public int? ConnectedDocumentConsecutiveNr { get; set; }
        
    public string ConnectedDocumentNumber { get; set; } = string.Empty;
        
    public bool IsCommissionItem { get; set; }
        
    /// <summary>
    /// Serial Number Mode
    /// </summary>
    public SerialNumberMode SerialNumberMode { get; set; } = SerialNumberMode.None;
        
    /// <summary>
    /// Batch Number Mode
    /// </summary>
    public BatchNumberMode BatchNumberMode { get; set; } = BatchNumberMode.None;
        
    public bool SmallAdjustment { get; set; }

    public bool PrintOnIssueNote { get; set; } = false;

    /// <summary>
    ///     Returns the value of a specified public property.
    /// </summary>
    /// <param name="PropertyName"></param>
    public object GetValue(string PropertyName)
    {
        // The number of dot-separated parts picks the path. "Name" reads a property of this item.
        // "ItemGroup.Name" reads Name from ItemGroup. Any other two-part prefix, or a deeper path,
        // returns null.
        var Properties = PropertyName.Split(new char[] { '.' });
        if (Properties.Length == 1)
        {
            // The match on the property name is exact and case-sensitive, and an unknown name
            // gives null.
            var returnObject = this.GetAllProperties().Where(f => f.Name.Equals(PropertyName)).FirstOrDefault();
            return returnObject?.GetValue(this) ?? null;
        }
        else if (Properties.Length == 2)
        {
            if (Properties.First().Equals("ItemGroup"))
            {
                // Substring removes the prefix and the dot, so "ItemGroup.Id" passes "Id". A null
                // ItemGroup gives null.
                return ItemGroup?.GetValue(PropertyName.Substring(1 + Properties.First().Length));
            }
        }
        return null;
    }

    public override string ToString() => IdName;
}
