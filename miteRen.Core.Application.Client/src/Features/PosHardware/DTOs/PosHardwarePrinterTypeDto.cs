/*
 * Describes a printer type by a string id, a display name and an integer Type code that defaults
 * to 0.
 */
namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosHardwarePrinterTypeDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int Type { get; set; } = 0;
}
