namespace miteRen.Common.DTOs.Register;

/// <summary>
/// One advance (prepayment) of a customer in the register report: received, used, or still open.
/// </summary>
public class RegisterReportAdvanceSummaryData
{
    public string? CustomerId { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public string InternalNumber { get; set; } = string.Empty;
    public int? Year { get; set; }
    public DateTime? Date { get; set; }
    public decimal? Recieved { get; set; }
    public decimal? Used { get; set; }
    public decimal? Available { get; set; }
    public decimal? VAT { get; set; }
    public decimal? VATRate { get; set; }
}
