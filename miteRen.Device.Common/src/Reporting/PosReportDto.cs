/*
 * Describes a stored POS report definition with its name, paper type, character width, type,
 * language and serialized Json. Each instance gets a fresh identifier when it is created.
 */
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Utils;
namespace miteRen.Device.Common.Reporting;

public class PosReportDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public PaperType PaperType { get; set; } = PaperType.ROLLPAPER;
    /// <summary>
    /// Defaults to 48 characters per line.
    /// </summary>
    public int CharWidth { get; set; } = 48;

    public string Json { get; set; } = string.Empty;



    public ReportType ReportType { get; set; }

    public Language? Language { get; set; }
    public int? Default { get; set; }

    public PosReportDto()
    {
        // This overwrites the empty initializer, so even a DTO that is later filled in starts with
        // a newly generated id.
        Id = GuidHelper.GetUUID();
    }

    /// <summary>
    /// Returns Name, so any list or control that displays the object shows its name.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
