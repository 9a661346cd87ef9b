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
}
