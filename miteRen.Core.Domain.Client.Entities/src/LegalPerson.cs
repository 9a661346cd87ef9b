using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using System;

namespace miteRen.Core.Domain.Client.Entities;


/// <summary>
/// Business partners (poslovni partnerji)
/// </summary>
public class LegalPerson : IEntityWithId<string>, IEntityWithSyncInfo
{
    /// <summary>
    /// Šifra poslovnega partnerja (Partnercode)
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Display name of the partner.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Street
    /// </summary>
    public string Address { get; set; } = string.Empty;

    /// <summary>
    /// House number kept apart from the street in Address.
    /// </summary>
    public string StreetNumber { get;  set; } = string.Empty;
    /// <summary>
    /// Šifra pošte (zipcode)
    /// </summary>
    public string PostCode { get; set; } = string.Empty;
    /// <summary>
    /// City and country code of the partner address.
    /// </summary>
    public string City { get; set; } = string.Empty;
    public string CountryCode { get; set; } = string.Empty;
    /// <summary>
    /// Davčna številka
    /// </summary>
    public string VatNumber { get; set; } = string.Empty;
    /// <summary>
    /// Maticna številka
    /// </summary>
    public string RegistrationNumber { get; set; } = string.Empty;
    /// <summary>
    /// Additional identification and bank account numbers; empty when not set.
    /// </summary>
    public string IdentificationNumber { get; set; } = string.Empty;
    public string IBANNumber { get; set; } = string.Empty;
    /// <summary>
    /// Telefon
    /// </summary>
    public string PhoneNumber { get; set; } = string.Empty;
    /// <summary>
    /// Mobile phone and e-mail contact.
    /// </summary>
    public string GSM { get; set; } =string.Empty;
    public string EMail { get; set; } = string.Empty;

    /// <summary>
    /// VAT liablity 
    /// Mehrwertsteuerpflichtig,steuerbefreit VAT,
    /// Steuerbefreies Ausland,Kein VAT
    /// </summary>
    public VATLiability VATLiability { get; set; } 
    /// <summary>
    /// Popust pri posameznem poslovnem partnerju
    /// </summary>
    public decimal Discount { get; set; }
    /// <summary>
    /// These nullable codes still default to an empty string, so null appears only when it is set
    /// explicitly.
    /// </summary>
    public string? GroupDiscount { get; set; } = string.Empty;
    /// <summary>
    /// Stevilka kartice zvestobe
    /// </summary>
    public string? LoyalityCardNumber { get; set; } = string.Empty;
    /// <summary>
    /// Whether the loyalty card number is currently valid.
    /// </summary>
    public bool LoyalityCardValid { get; set; }
    /// <summary>
    /// Plačilni pogoji v dnevih  (Zahlunngsziehl)
    /// </summary>
    public int? PaymentInDays { get; set; }
    /// <summary>
    /// Further discount percents; null when not set.
    /// </summary>
    public decimal? Discount2 { get; set; }
    public decimal? Discount3 { get; set; }
    /// <summary>
    /// Sifra knjiga Urednik knjige(Accounting book group)
    /// </summary>
    
    public string? AccountingBookGroupId { get; set; } = string.Empty;
    /// <summary>
    /// Sifra komercialist(client(Kundenbetreffer))
    /// </summary>
    public string? ClerkId { get; set; } = string.Empty;
    /// <summary>
    /// Šifra cenovnega segmenta (price segment)
    /// </summary>
    public string? PriceSegmentId { get;  set; } = string.Empty;
    /// <summary>
    /// Šifra cenovnega segmenta akcijskih cen (action price segment)
    /// </summary>
    public string? ActionPriceSegmentId { get;  set; } = string.Empty;
    /// <summary>
    /// Sifra popustne skupine
    /// </summary>
    public string DiscountGroupId { get; set; } = string.Empty;
    /// <summary>
    /// Datum zadnjega posodabljanja 
    /// </summary>
    public DateTime? LastSyncTime { get; set; }
    /// <summary>
    /// Sifra tipa poslovnega partnerja
    /// </summary>
    public string? TypeId { get;  set; }
    /// <summary>
    /// Navigation to the partner type named by TypeId; null when not loaded.
    /// </summary>
    public LegalPersonType? Type { get; set; }
}
