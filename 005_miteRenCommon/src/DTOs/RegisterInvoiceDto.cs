namespace miteRen.Common.DTOs;

/// <summary>
/// An invoice as the cash register book shows it: its numbers, customer, and the cash and card
/// parts of its payment.
/// </summary>
public class RegisterInvoiceDto
{
    public string Id { get; set; } = string.Empty;
    public string Number { get; set; } = string.Empty;
    public int? Year { get; set; }
    public DateTime? Date { get; set; }
    public DateOnly? InvoiceDate => Date.HasValue ? DateOnly.FromDateTime(Date.Value) : null;
    /// <summary>Premise, device and invoice number joined with hyphens.</summary>
    public string FURSNumber { get; set; } = string.Empty;
    public int? FURSNumberInt { get; set; }
    public string FullInvoiceNumber => FURSNumber;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
    public decimal? Cash { get; set; }
    public decimal? Cards { get; set; }
    public decimal? Amount { get; set; }
    public string RegisterId { get; set; } = string.Empty;
    public string WarehouseCode { get; set; } = string.Empty;
    public string LegalPersonId { get; set; } = string.Empty;
    public string LegalPersonName { get; set; } = string.Empty;
    public string LegalPersonTaxNumber { get; set; } = string.Empty;
    public bool? BookingRequested { get; set; }
}
