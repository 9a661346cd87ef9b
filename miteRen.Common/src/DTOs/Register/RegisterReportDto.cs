namespace miteRen.Common.DTOs.Register;

/// <summary>
/// What the cashier asks the register (closing) report for: the period, an optional cashier, and
/// how much detail to print.
/// </summary>
public class RegisterReportDto
{
    public DateTime? DateFrom { get; set; }
    public DateTime? DateTo { get; set; }
    public string? CashierId { get; set; }
    public bool GroupCashiers { get; set; }
    public bool ShowAllInvoices { get; set; }
    public bool TransferPOSterminalSales { get; set; }
}
