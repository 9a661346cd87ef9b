/*
 * Turns a platform-supplied device ID into a fingerprint. Subclasses provide the raw ID, and the
 * base class hashes it with SHA-256 into an uppercase hex string and caches the result.
 */
using System.Security.Cryptography;
using System.Text;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Common.Services;

public abstract class DeviceFingerprintService : IDeviceFingerprintService
{
    /// <summary>
    /// Static, so one cached value is shared by every instance and subclass for the life of the
    /// process.
    /// </summary>
    private static string? _cachedFingerprint;

    public string GetFingerprint()
    {
        if (_cachedFingerprint != null)
            return _cachedFingerprint;

        string deviceId = GetPlatformDeviceId();

        // An empty ID throws and nothing is cached, so the next call asks the platform again.
        if (string.IsNullOrWhiteSpace(deviceId))
        {
            throw new InvalidOperationException("OS device ID unavailable");
        }

        _cachedFingerprint = Hash(deviceId);
        return _cachedFingerprint;
    }

    public abstract string GetPlatformDeviceId();

    private static string Hash(string input)
    {
        var bytes = Encoding.UTF8.GetBytes(input);
        var hash = SHA256.HashData(bytes);
        return Convert.ToHexString(hash);
    }
}
