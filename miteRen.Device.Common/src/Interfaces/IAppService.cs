/*
 * Contract to check for and launch apps by package id. The async form sends a keyed request,
 * yields a string result and can be cancelled.
 */
using miteRen.Common.Models;

namespace miteRen.Device.Common.Interfaces
{
    public interface IAppService
    {
        bool IsAppInstalled(string packageId);

        Result LaunchApp(string packageId);

        Task<Result<string>> LaunchAppForResultAsync(string packageId, string requestKey, string request, string responseKey, CancellationToken cancellationToken = default);
    }
}
