namespace miteRen.Common.DTOs.Register;

/// <summary>
/// Data of the register (closing) report: one part per cashier or period, the advances, and the
/// payment terminal's closing receipt.
/// </summary>
public class RegisterReportDataListDto
{
    public List<RegisterReportDataDto> ReportList { get; set; } = [];
    public RegisterReportAdvanceSummary AdvanceSummary { get; set; } = new();
    public bool ShowAllInvoices { get; set; }
    public string? SIXPaymentsReciept { get; set; }
}
