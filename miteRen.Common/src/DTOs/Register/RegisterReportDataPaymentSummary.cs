namespace miteRen.Common.DTOs.Register;

/// <summary>
/// Total of one payment method in the register report, and its share of all payments.
/// </summary>
public class RegisterReportDataPaymentSummary
{
    public string PaymentID { get; set; } = string.Empty;
    public string PaymentName { get; set; } = string.Empty;
    public string DateString { get; set; } = string.Empty;
    public decimal? Amount { get; set; }
    public decimal? PercentOfTotal { get; set; }
}
