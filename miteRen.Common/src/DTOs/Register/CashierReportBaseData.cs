namespace miteRen.Common.DTOs.Register;

/// <summary>
/// One day of the cashier (cash book) report: the balance before the day and the day's net inflow.
/// </summary>
public class CashierReportBaseData
{
    public int Number { get; set; }
    public DateTime? Date { get; set; }
    public decimal? BalanceBefore { get; set; }
    public decimal? Inflows { get; set; } = 0;
    public decimal? BalanceAfter => BalanceBefore + Inflows;
}
