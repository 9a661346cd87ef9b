/*
 * Supplies the platform device ID as the uppercase hex form of the Windows per-publisher system
 * ID, or an empty string when none is available.
 */
using miteRen.Device.Common.Services;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.System.Profile;

namespace miteRen.Device.Windows;

public class WindowsDeviceFingerprintService : DeviceFingerprintService
{
    public override string GetPlatformDeviceId()
    {
        var info = SystemIdentification.GetSystemIdForPublisher();
        if (info?.Id != null)
        {
            return Convert.ToHexString(info.Id.ToArray());
        }

        return string.Empty;
    }
}
