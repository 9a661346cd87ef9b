/*
 * Stores a named report layout as a JSON string, with a report type, a per-row character width and
 * a paper type.
 */
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities;

public class PosReport : IEntityWithId<string>
{
    /// <summary>
    /// The empty-string Id initializer runs first, then this replaces it with GuidHelper.GetUUID().
    /// </summary>
    public PosReport()
    {
        Id = GuidHelper.GetUUID();
    }

    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public int CharWidth { get; set; } = 48; //narrow size 48 chars in row

    public PaperType PaperType { get; set; } = PaperType.ROLLPAPER;  //narrow size (58mm)
    public string Json { get; set; } = string.Empty;

    public ReportType ReportType { get; set; }


}
