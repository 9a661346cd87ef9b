/*
 * Reports camera permission as always granted on Windows, returning a completed true task without
 * prompting or checking the device.
 */
using Microsoft.Maui.ApplicationModel;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Platforms.Windows.Services;

public class WindowsCameraPermissionsService : Permissions.BasePlatformPermission, ICameraPermissionsService
{
    public Task<bool> CheckAndRequestCameraPermission()
    {
        return Task.FromResult(true);
    }
}
