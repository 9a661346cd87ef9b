/*
 * Contract that checks camera permission, requests it if needed, and returns the outcome.
 */
namespace miteRen.Core.Application.Client.Services;

public interface ICameraPermissionsService
{
    Task<bool> CheckAndRequestCameraPermission();
}
