namespace miteRen.Common.DTOs.Register;

/// <summary>
/// Data of the cash book entry report: the entries and the invoices booked in them.
/// </summary>
public class EntryReportData
{
    public List<RegisterEntryDto> Entries { get; set; } = [];
    public List<RegisterInvoiceDto> Invoices { get; set; } = [];
}
