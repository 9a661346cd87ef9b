/*
 * Summarises printer and report setup. It holds nullable printer and report counts, plus flags for
 * whether a default printer or report is set and whether it exists. Each flag starts false.
 */
namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosHardwareInfoDto
{
    public int? PrinterCount { get; set; }
    public int? ReportCount { get; set; }
    public bool DefaultPrinterSet { get; set; } = false;
    public bool DefaultPrinterExist { get; set; } = false;
    public bool DefaultReportSet { get; set; } = false;
    public bool DefaultReportExist { get; set; } = false;
}
