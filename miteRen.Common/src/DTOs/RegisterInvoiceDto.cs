namespace miteRen.Common.DTOs;

/// <summary>
/// An invoice as the cash book (register) sees it: its cash and card amounts, to be booked into a
/// register entry when BookingRequested is set.
/// </summary>
public class RegisterInvoiceDto
{
    public string Id { get; set; } = string.Empty;
    public DateTime? Date { get; set; }
    public DateOnly? InvoiceDate => Date.HasValue ? DateOnly.FromDateTime(Date.Value) : null;
    public string FURSNumber { get; set; } = string.Empty;
    public int? FURSNumberInt { get; set; }
    public string Number { get; set; } = string.Empty;
    public int? Year { get; set; }
    public string FullInvoiceNumber => $"{FURSNumber}-{Year}";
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
