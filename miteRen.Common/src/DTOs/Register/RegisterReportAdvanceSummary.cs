namespace miteRen.Common.DTOs.Register;

/// <summary>
/// Advances in the register report: received and used in the period, their VAT, and the state of
/// those advances on the back end.
/// </summary>
public class RegisterReportAdvanceSummary
{
    public List<RegisterReportAdvanceSummaryData> RecievedAdvances { get; set; } = [];
    public List<RegisterReportAdvanceSummaryData> UsedAdvances { get; set; } = [];
    public List<RegisterReportDataVATSummary> AdvanceVATSummary { get; set; } = [];
    public List<RegisterReportAdvanceSummaryData> AdvanceState { get; set; } = [];

    /// <summary>
    /// Rebuilds AdvanceState from the customers' advances as the back end reports them: each
    /// advance received or used in the period appears once, with the back end's received, used and
    /// available amounts and the customer and item names from the period's rows.
    /// </summary>
    public void ProcessOpenAdvances(List<RegisterReportAdvanceSummaryData> advances)
    {
        var inPeriod = RecievedAdvances.Concat(UsedAdvances).ToList();
        AdvanceState = advances
            .Select(a => (Advance: a, Row: inPeriod.FirstOrDefault(r => r.CustomerId == a.CustomerId && r.InternalNumber == a.InternalNumber && r.Year == a.Year)))
            .Where(p => p.Row is not null)
            .DistinctBy(p => (p.Advance.CustomerId, p.Advance.InternalNumber, p.Advance.Year))
            .Select(p => new RegisterReportAdvanceSummaryData
            {
                CustomerId = p.Advance.CustomerId,
                CustomerName = p.Row!.CustomerName,
                ItemCode = p.Advance.ItemCode,
                ItemName = p.Row.ItemName,
                InternalNumber = p.Advance.InternalNumber,
                Year = p.Advance.Year,
                Date = p.Advance.Date,
                Recieved = p.Advance.Recieved,
                Used = p.Advance.Used,
                Available = p.Advance.Available
            })
            .ToList();
    }
}
