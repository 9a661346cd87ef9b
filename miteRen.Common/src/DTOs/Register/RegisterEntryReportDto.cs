namespace miteRen.Common.DTOs.Register;

/// <summary>
/// A cash book entry as a report lists it, numbered within the report.
/// </summary>
public class RegisterEntryReportDto : RegisterEntryDto
{
    public int ConsecutiveNumber { get; set; }
}
