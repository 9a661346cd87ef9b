namespace miteRen.Common.DTOs.Register;

/// <summary>
/// Totals of one VAT rate in the register report.
/// </summary>
public class RegisterReportDataVATSummary
{
    public string VATRateID { get; set; } = string.Empty;
    public decimal? Rate { get; set; }
    public string RateString { get; set; } = string.Empty;
    public string DateString { get; set; } = string.Empty;
    public decimal? ValueWithoutVAT { get; set; }
    public decimal? VAT { get; set; }
    public decimal? ValueWithVAT { get; set; }
    public int NumberOfInvoices { get; set; }
}
