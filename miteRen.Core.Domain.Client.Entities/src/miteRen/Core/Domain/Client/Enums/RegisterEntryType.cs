namespace miteRen.Core.Domain.Client.Enums;

/// <summary>
/// Kind of register a RegisterEntry is kept in: CASH or BANK.
/// </summary>
public enum RegisterEntryType
{
    CASH = 0,
    BANK = 1
}
