/*
 * Carries a complete device description for an update. UpdatePosHardwareCommandHandler passes it
 * unchanged to UpdateDevice on the configuration service.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands;

public class UpdatePosHardwareCommand : IRequest<Result<bool>>
{
    public PosHardwareDto HardwareToUpdate { get; set; } = null!;
}
