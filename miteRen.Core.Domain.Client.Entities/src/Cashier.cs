using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Blagajnici
/// </summary>
public class Cashier : IEntityWithId<string>
{
    /// <summary>
    /// Šifra blagajnika
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Naziv blagajnika
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Geslo v obliki SHA 256 hash
    /// </summary>
    public string? Password { get; set; }
    /// <summary>
    /// PIN v obliki SHA 256 hash
    /// </summary>
    public string? Pin { get; set; }
    /// <summary>
    /// RFID v obliki SHA 256 hash
    /// </summary>
    public string? Rfid { get; set; }
    /// <summary>
    /// Marks a cashier with supervisor rights.
    /// </summary>
    public bool Supervisor { get; set; }
    public bool HasSIVatNumber { get; set; } = true;
    /// <summary>
    /// Tax number of the cashier, used together with HasSIVatNumber.
    /// </summary>
    public string VatNumber { get; set; } = string.Empty;

    /// <summary>
    /// Hashes the given password with SHA-256 and compares it to the stored hash; the comparison is
    /// ordinal and case-sensitive, so the stored hash must use the same text form HasherHelper
    /// produces. Returns false when Password is null.
    /// </summary>
    public bool IsSamePassword(string password)
    {
        return HasherHelper.ComputeSha256HashToString(password).Equals(Password);
    }
    /// <summary>
    /// Same as IsSamePassword but against the stored PIN hash; false when Pin is null.
    /// </summary>
    public bool IsSamePin(string pin)
    {
        return HasherHelper.ComputeSha256HashToString(pin).Equals(Pin);
    }
    /// <summary>
    /// Same as IsSamePassword but against the stored RFID hash; false when Rfid is null.
    /// </summary>
    public bool IsSameRfid(string rfid)
    {
        return HasherHelper.ComputeSha256HashToString(rfid).Equals(Rfid);
    }
}
