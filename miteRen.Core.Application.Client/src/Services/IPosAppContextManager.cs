/*
 * Manages which POS device configuration is current: it exposes that device and its client id, and
 * it switches to another device and reports success.
 */
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPosAppContextManager
    {
        PosDeviceConfigurationItemDto CurrentPosDevice { get; }

        Task<string> GetClientId();

        Task<bool> SwitchContextTo(PosDeviceConfigurationItemDto posDevice);
        
    }
}
