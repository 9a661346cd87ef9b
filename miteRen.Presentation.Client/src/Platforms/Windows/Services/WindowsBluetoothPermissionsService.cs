/*
 * Reports Bluetooth permission and enablement as always granted on Windows, completing at once
 * without prompting the user or touching the adapter.
 */
using Microsoft.Maui.ApplicationModel;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Platforms.Windows.Services;

/// <summary>
/// Windows implementation of Bluetooth permissions service.
/// </summary>
public class WindowsBluetoothPermissionsService : Permissions.BasePlatformPermission, IBluetoothPermissionsService
{
    public Task<bool> CheckAndRequestBluetoothPermission()
    {
        // Windows does not require runtime permissions for BLE
        return Task.FromResult(true);
    }

    /// <summary>
    /// Returns true without any action, so callers proceed as if Bluetooth were already on.
    /// </summary>
    public Task<bool> ForceEnableBluetooth()
    {
        return Task.FromResult(true);
    }
}
