/*
 * Pairs a string identifier with the name shown for one interface value.
 */
namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosDeviceInterfaceValueDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
