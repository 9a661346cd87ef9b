using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Artikel
/// </summary>
public class Item : IEntityWithId<string>, IEntityWithSyncInfo
{
    /// <summary>
    /// Šifra artikla
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Šifra artikla za primerjavo
    /// </summary>
    public string? ComparisonCode { get; set; }
    /// <summary>
    /// Naziv Artikla
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Naziv Artikla 2
    /// </summary>
    public string Name2 { get; set; } = string.Empty;
    /// <summary>
    /// EAN / BARKODA
    /// </summary>
    public string? Barcode { get; set; }
    /// <summary>
    /// Image
    /// </summary>
    public byte[]? Image { get; set; }
    
    /// <summary>
    /// Šifra artikla pri dobavitelju
    /// </summary>
    public string SupplierItemCode { get; set; } = string.Empty;
    /// <summary>
    /// These codes are kept as nullable strings; null means the value was not sent.
    /// </summary>
    public string? Type { get; set; }
    public string? Group { get; set; }
    public string? MeasurementUnit { get; set; }
    public string? VATRateId { get; set; }
    /// <summary>
    /// Clause text printed on vouchers; empty when none.
    /// </summary>
    public string VoucherClause { get; set; } = string.Empty;

    /// <summary>
    /// Šifra primerjave za trgovsko knjigovodstvo
    /// </summary>
    public string? ComparisonId { get; set; }
    /// <summary>
    /// Name form used for search.
    /// </summary>
    public string? SearchName { get; set; }
    /// <summary>
    /// Minimalna prodajna cena
    /// </summary>
    public decimal? MinimalPrice { get; set; }
    /// <summary>
    /// Status code of the item as a string.
    /// </summary>
    public string? ItemStatus { get;  set; }


    /// <summary>
    /// Prodajna cena
    /// </summary>
    public decimal? Price { get; set; }
    /// <summary>
    /// Nakupna cena
    /// </summary>
    public decimal? PurchasePrice { get; set; }

    /// <summary>
    /// Five discount group codes; an empty string means the item is in no group at that slot.
    /// </summary>
    public string DiscountGroup1 { get; set; } = string.Empty;
    public string DiscountGroup2 { get; set; } = string.Empty;
    public string DiscountGroup3 { get; set; } = string.Empty;
    public string DiscountGroup4 { get; set; } = string.Empty;
    public string DiscountGroup5 { get; set; } = string.Empty;
    /// <summary>
    /// ItemGroúp (Artikelgruppe)
    /// </summary>
    public ItemGroup? ItemGroup { get;  set; }
    /// <summary>
    /// ItemVat(DDV) - if shema
    /// </summary>
    public VatItem? ItemVat { get;  set; }
    /// <summary>
    /// Prepovedano nadaljnje poslovanje
    /// </summary>
    public bool NotInUse { get; set; }
    /// <summary>
    /// Inventariziran
    /// </summary>
    public bool Inventoriable { get; set; }
    /// <summary>
    /// Šifra konsignatorja
    /// </summary>
    public string? Consignator { get; set; }
    /// <summary>
    /// Šifra dobavitelja
    /// </summary>
    public string? Supplier { get; set; }
    /// <summary>
    /// Provizijski artikel
    /// </summary>
    public bool IsCommissionItem { get; set; }

    /// <summary>
    /// Barcoded Scaleumespol - stevilcna vrednost
    /// </summary>
    public int VoucherType { get; set; }

    /// <summary>
    /// Kompleti : cena
    /// </summary>
    public decimal? CompoundAmount { get; set; }
    /// <summary>
    /// Discount percent applied to the item itself, separate from the Discount rules.
    /// </summary>
    public decimal DiscountPercent { get; set; }
    /// <summary>
    /// Serial number mode(Narocej se,ne narocej se, narocej se in posebno navedi)
    /// StVarForce
    /// </summary>
    public SerialNumberMode SerialNumberMode { get; set; }
    /// <summary>
    /// Batch number mode(Narocej se,ne narocej se, narocej se in posebno navedi)
    /// SarForce
    /// </summary>
    public BatchNumberMode BatchNumberMode { get;  set; }
    /// <summary>
    /// Obrazec pri izdaji
    /// </summary>
    public bool PrintOnIssueNote { get;  set; }
    /// <summary>
    /// Return fee
    /// </summary>
    public decimal? ReturnFee { get; set; }
    /// <summary>
    /// Datum zadnjega razhoda
    /// </summary>
    public DateTime? LastSyncTime { get;  set; }
}
