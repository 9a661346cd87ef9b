namespace miteRen.Common.DTOs.Register;

/// <summary>
/// One day of the register report: its invoices and the day's VAT and payment totals.
/// </summary>
public class RegisterReportDayDataDto
{
    public string DateString { get; set; } = string.Empty;
    public List<RegisterReportInvoiceDto> Invoices { get; set; } = [];
    public List<RegisterReportDataVATSummary> VATSummary { get; set; } = [];
    public List<RegisterReportDataPaymentSummary> PaymentSummary { get; set; } = [];
}
