/*
 * Reports every app as not installed and fails each launch request, sync or async, with one fixed
 * message, for platforms that cannot launch other apps.
 */
using miteRen.Common.Models;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Common.Services;

public sealed class UnsupportedAppService : IAppService
{
    private const string ErrorMessage = "App launching is not supported on this platform.";

    public bool IsAppInstalled(string packageId) => false;

    public Result LaunchApp(string packageId) => Result.Failure(ErrorMessage);

    public Task<Result<string>> LaunchAppForResultAsync(string packageId, string requestKey, string request, string responseKey,
        CancellationToken cancellationToken = default) => Result<string>.FailureAsync(ErrorMessage);
}
