/*
 * Reports whether the app is installed and creates a POS terminal DTO for it.
 */
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface IAppPosTerminalProvider
{
    Task<bool> IsAppInstalled();
    PosHardwareDto CreateAppPosTerminal();
}
