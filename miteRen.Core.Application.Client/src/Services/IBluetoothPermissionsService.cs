namespace miteRen.Core.Application.Client.Services;

/// <summary>
/// Platform hook for Bluetooth access.
/// </summary>
public interface IBluetoothPermissionsService
{
    /// <summary>
    /// Checks the permission first and only asks the user when it is not yet granted.
    /// </summary>
    Task<bool> CheckAndRequestBluetoothPermission();

    /// <summary>
    /// Turns the Bluetooth radio on where the platform allows it; the result says whether it is on.
    /// </summary>
    Task<bool> ForceEnableBluetooth();
}
