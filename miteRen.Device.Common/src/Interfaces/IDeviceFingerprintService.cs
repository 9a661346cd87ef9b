/*
 * Contract that returns a device fingerprint as a string, synchronously.
 */
namespace miteRen.Device.Common.Interfaces
{
    public interface IDeviceFingerprintService
    {
        string GetFingerprint();
    }
}
