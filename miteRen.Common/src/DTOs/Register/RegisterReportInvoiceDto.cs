namespace miteRen.Common.DTOs.Register;

/// <summary>
/// One invoice line of the register report.
/// </summary>
public class RegisterReportInvoiceDto
{
    public string FURSNumber { get; set; } = string.Empty;
    public string DateString { get; set; } = string.Empty;
    public string TimeString { get; set; } = string.Empty;
    public decimal? ValueWithoutVAT { get; set; }
    public decimal? VAT { get; set; }
    public decimal? ValueWithVAT { get; set; }
}
