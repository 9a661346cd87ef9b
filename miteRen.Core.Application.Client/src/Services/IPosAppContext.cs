/*
 * Exposes the active POS device configuration, its client identifier, and flags telling whether a
 * context exists and whether initialization has been marked done.
 */
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosAppContext
    {
        PosDeviceConfigurationItemDto CurrentPosDevice { get; }
        Task<string> GetClientId();
        bool HasContext { get; }
        bool IsInitialized { get; set; }
    }
}
