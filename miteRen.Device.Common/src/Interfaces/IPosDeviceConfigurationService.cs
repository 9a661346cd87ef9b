/*
 * Contract for getting and setting a device configuration and a client id, with a check for
 * whether each one is present.
 */
using miteRen.Common.Models.PosDeviceConfiguration;

namespace miteRen.Device.Common.Interfaces
{
    public interface IPosDeviceConfigurationService
    {
        PosDeviceConfiguration GetConfiguration();
        void SetConfiguration(PosDeviceConfiguration config);
        string GetClientId();
        void SetClientId(string clientId);

        bool HasConfiguration();
        bool HasClientId();
    }
}
