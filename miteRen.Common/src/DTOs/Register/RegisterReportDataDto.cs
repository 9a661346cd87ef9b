namespace miteRen.Common.DTOs.Register;

/// <summary>
/// One part of the register report (a period, optionally for one cashier) with its days and totals.
/// </summary>
public class RegisterReportDataDto
{
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public string? CashierId { get; set; }
    public string Cashier { get; set; } = string.Empty;
    public List<RegisterReportDayDataDto> DayData { get; set; } = [];
    public List<RegisterReportDataVATSummary> VATSummary { get; set; } = [];
    public List<RegisterReportDataPaymentSummary> PaymentSummary { get; set; } = [];
}
