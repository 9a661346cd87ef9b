using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;
using RegisterEntryBookingType = miteRen.Core.Domain.Client.Enums.RegisterEntryBookingType;
using RegisterEntryType = miteRen.Core.Domain.Client.Enums.RegisterEntryType;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Blagajniški zapisi
/// </summary>
public class RegisterEntry : IEntityWithId<string>
{
    /// <summary>
    /// A fresh UUID is assigned on construction.
    /// </summary>
    public string Id { get; set; } = GuidHelper.GetUUID();
    /// <summary>
    /// Entry number in the register; paired with Year.
    /// </summary>
    public string Number { get; set; } = string.Empty;
    public int? Year { get; set; }
    public DateTime? Date { get; set; }

    /// <summary>
    /// Fiscal invoice number; null when the entry has none.
    /// </summary>
    public int? FURSInvoiceNumber { get; set; }

    public string? InvoiceNumber { get; set; }

    /// <summary>
    /// Booking type (Rezervacijska vrsta) 
    /// Default is CASH
    /// </summary>
    public RegisterEntryBookingType BookingType { get; set; } = RegisterEntryBookingType.CASH;

    /// <summary>
    /// Type of the RegisterEntry (Vrsta zapisa) CASH / BANK
    /// </summary>
    public RegisterEntryType Type { get; set; } = RegisterEntryType.CASH;

    /// <summary>
    /// ExpenseType (Razlog)
    /// </summary>
    public string ExpenseType { get; set; } = string.Empty;
    /// <summary>
    /// Code of the Register this entry is booked to.
    /// </summary>
    public string RegisterId { get; set; } = string.Empty;
    /// <summary>
    /// Opis
    /// </summary>
    public string Note { get; set; } = string.Empty;
    /// <summary>
    /// Prilivi
    /// </summary>
    public decimal? Inflow { get;  set; } = 0.0M;
    /// <summary>
    /// Odlivi
    /// </summary>
    public decimal? Expense { get; set; } = 0.0M;
    /// <summary>
    /// Defaults to 0, not null, when no invoice year is set.
    /// </summary>
    public int? InvoiceYear { get;  set; } = 0;

    /// <summary>
    /// Business premise and device where the entry was created.
    /// </summary>
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
    /// <summary>
    /// Warehouse ID from the ISSUE that created this entry
    /// </summary>
    public string WarehouseCode { get; set; } = string.Empty;

    /// <summary>
    /// Date when the inflow happened.
    /// </summary>
    public DateTime? DateInflow { get; set; }
    /// <summary>
    /// Register the amount came from in a transfer, with its original date.
    /// </summary>
    public string OriginalRegister { get; set; } = string.Empty; // FROM FIELD
    public DateTime? OriginalDate { get; set; } 
    /// <summary>
    /// Date of the transfer into this register.
    /// </summary>
    public DateTime? TransferDate { get; set; } // TO FIELD
    /// <summary>
    /// Partner of the entry, with the name stored as well.
    /// </summary>
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    /// <summary>
    /// Ledger account the entry is posted to.
    /// </summary>
    public string LedgerAccount { get; set; } = string.Empty;
    /// <summary>
    /// Whether the entry has been sent to the server.
    /// </summary>
    public bool IsSynced { get; set; }
}
