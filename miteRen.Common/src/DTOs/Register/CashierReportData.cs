namespace miteRen.Common.DTOs.Register;

/// <summary>
/// A day of the cashier (cash book) report with its entries.
/// </summary>
public class CashierReportData
{
    public List<CashierReportBaseData> RepData { get; set; } = [];
    public List<RegisterEntryReportDto> Entries { get; set; } = [];
}
