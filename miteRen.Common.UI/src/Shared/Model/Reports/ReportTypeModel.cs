/*
 * Pairs a numeric report id with its display name.
 */
namespace miteRen.Common.UI.Shared.Model.Reports;

public class ReportTypeModel
{
    public int ReportId { get; set; }
    public String ReportName { get; set; } = string.Empty;
}
