/*
 * A serializable bundle of a device's identifying values and program name, with its list of log
 * entries.
 */
namespace miteRen.Common.DTOs;

[Serializable]
public class AdminServiceLogDto
{
    public string VATNumber { get; set; } = string.Empty;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
    public string ProgramName { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty list, so callers can add entries without a null check.
    /// </summary>
    public List<LogDto> Logs { get; set; } = new List<LogDto>();
}
