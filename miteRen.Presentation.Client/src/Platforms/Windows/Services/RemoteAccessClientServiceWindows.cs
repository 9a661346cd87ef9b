/*
 * Downloads the remote-access client from the URL in the common parameters into the user's temp
 * folder, and later starts the downloaded file. Both methods derive the same file name, the last
 * '/' segment of the URL, so opening only works after a successful download. Every failure,
 * including an empty URL or a network error, is returned as a failed Result carrying the message
 * instead of being thrown.
 */
using System.Diagnostics;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Presentation.Client.Platforms.Windows.Services
{
    public class RemoteAccessClientServiceWindows : IRemoteAccessClientService
    {
        public RemoteAccessClientServiceWindows(
            CommonLocalizer loc,
            ICommonParametersLoader parameterLoader)
        {
            Loc = loc;
            ParameterLoader = parameterLoader;
        }

        public CommonLocalizer Loc { get; }

        public ICommonParametersLoader ParameterLoader { get; }

        public async Task<Result> DownloadRemoteAccessClient()
        {
            try
            {
                // CommonParameters may be null, which yields a null URL and the same "Url is
                // empty" failure.
                string? url = ParameterLoader.CommonParameters?.RemoteAccessClient;

                if (string.IsNullOrEmpty(url))
                {
                    return await Result<bool>.FailureAsync("Url is empty");
                }

                using HttpClient client = new();

                await using Stream s = await client.GetStreamAsync(url);

                // For a URL ending in "/files/client.exe" the target is the temp path plus
                // "client.exe"; FileMode.Create overwrites an earlier download of the same name.
                await using FileStream fs = new(Path.GetTempPath() + url.Split('/').Last(),
                    FileMode.Create, FileAccess.Write, FileShare.None);

                s.CopyTo(fs);

                return await Result.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }

        public async Task<Result> OpenRemoteAccessClient()
        {
            try
            {
                string? url = ParameterLoader.CommonParameters?.RemoteAccessClient;

                if (string.IsNullOrEmpty(url))
                {
                    return await Result.FailureAsync("Url is empty");
                }

                // Launches the file saved by DownloadRemoteAccessClient; if it is missing, the
                // exception's message becomes the failure.
                Process.Start(Path.GetTempPath() + url.Split('/').Last());

                return await Result.SuccessAsync();
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
