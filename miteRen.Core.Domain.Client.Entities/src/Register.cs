using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Blagajniške knjige
/// </summary>
public class Register : IEntityWithId<string>
{
    /// <summary>
    /// The Id has no default, so it must be set before the register is stored.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// Ime knjige , Name of the Register
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Opening balance, dated by StartingDate.
    /// </summary>
    public decimal? StartingBalance { get; set; }
    /// <summary>
    /// When true, the register is kept separately per partner.
    /// </summary>
    public bool SplitByLegalPerson { get; set; }
    public DateTime? StartingDate { get; set; }

    /// <summary>
    /// Šifra Blagajne I
    /// </summary>
    public string Station1Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne  I
    /// </summary>
    public decimal? Station1Balance { get; set; }

    /// <summary>
    /// Šifra Blagajne  II
    /// </summary>
    public string Station2Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne II
    /// </summary>
    public decimal? Station2Balance { get; set; }

    /// <summary>
    /// Šifra Blagajne  III
    /// </summary>
    public string Station3Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne III
    /// </summary>
    public decimal? Station3Balance { get; set; }

    /// <summary>
    /// Šifra Blagajne IV
    /// </summary>
    public string Station4Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne IV
    /// </summary>
    public decimal? Station4Balance { get; set; }

    /// <summary>
    /// Šifra Blagajne V
    /// </summary>
    public string Station5Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne V
    /// </summary>
    public decimal? Station5Balance { get; set; }

    /// <summary>
    /// Šifra Blagajne VI
    /// </summary>
    public string Station6Code { get; set; } = string.Empty;

    /// <summary>
    /// Stanje blagajne VI
    /// </summary>
    public decimal? Station6Balance { get; set; }
}
