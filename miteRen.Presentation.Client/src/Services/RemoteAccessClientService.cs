/*
 * Downloads a remote access client from the URL in the common parameters into the system temp
 * folder, and launches it from there. Both methods derive the same file path from the URL's last
 * segment, so the download has to succeed before an open can find the file. Any exception in
 * either method is shown as a localized connection-error message box instead of propagating. When
 * no URL is configured, the download returns false without showing a dialog.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Services;
using System.Diagnostics;

namespace miteRen.Presentation.Client.Services
{
    public class RemoteAccessClientService : IRemoteAccessClientService
    {

        public RemoteAccessClientService(
            IMediator mediator,
            ISDialogService dialogService,
            ClientLocalizer loc,
            ICommonParametersLoader parameterLoader)
        {
            Mediator = mediator;
            DialogService = dialogService;
            Loc = loc;
            ParameterLoader = parameterLoader;
        }

        public IMediator Mediator { get; }
        public ISDialogService DialogService { get; }
        public ClientLocalizer Loc { get; }

        public ICommonParametersLoader ParameterLoader { get; }

        public async Task<bool> DownloadRemoteAccessClient()
        {
            try
            {
                string _url = ParameterLoader.CommonParameters.RemoteAccessClient;
                if (string.IsNullOrEmpty(_url))
                {
                    return await Task.FromResult(false);
                }
                using (var client = new HttpClient())
                {
                    using (var s = await client.GetStreamAsync(_url))
                    {
                        // The file name is the text after the last slash: for a URL ending in
                        // "/tools/client.exe" the file becomes the temp path plus "client.exe",
                        // and FileMode.Create overwrites an earlier download.
                        using (var fs = new FileStream(Path.GetTempPath() + _url.Split('/').Last(), FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            s.CopyTo(fs);
                            // True is returned only after the whole stream has been copied to
                            // disk.
                            return await Task.FromResult(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.ShowMessageBox(string.Empty, Loc.GetExceptionConnectionError(), "OK");
                return await Task.FromResult(false);
            }

        }

        public async Task OpenRemoteAccessClient()
        {
            try
            {
                string _url = ParameterLoader.CommonParameters.RemoteAccessClient;
                // An exception from starting the file, such as when it was never downloaded, ends
                // in the same connection-error message box.
                Process.Start(Path.GetTempPath() + _url.Split('/').Last());
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                await DialogService.ShowMessageBox(string.Empty, Loc.GetExceptionConnectionError(), "OK");
            }
        }

    }
}
