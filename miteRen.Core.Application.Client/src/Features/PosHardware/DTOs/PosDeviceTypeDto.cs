/*
 * Pairs a nullable POS device type with the name shown for it.
 */
namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosDeviceTypeDto
{
    public Device.Common.Enums.PosDeviceType? Type { get; set; }
    public string Name { get; set; } = string.Empty;
}
