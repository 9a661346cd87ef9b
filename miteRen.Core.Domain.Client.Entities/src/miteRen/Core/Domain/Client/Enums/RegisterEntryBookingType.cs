namespace miteRen.Core.Domain.Client.Enums;

/// <summary>
/// Booking type of a RegisterEntry (rezervacijska vrsta); CASH is the default.
/// </summary>
public enum RegisterEntryBookingType
{
    CASH = 0,
    RegisterOpen,
    CashIn,
    CashOut,
    TransactionCashIn,
    TransactionCashOut,
    Expense,
    VoucherSale,
    ZwischenlagerbestandZuweisung,
    ZwischenlagerbestandDirektzuweisung,
    ZwischenlagerbestandSchublade
}
