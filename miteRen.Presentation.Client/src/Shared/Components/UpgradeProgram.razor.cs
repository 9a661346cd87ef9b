/*
 * Lets the user check whether this client version is compatible and install an update.
 * CheckCompatibility asks the mediator for compatibility data and keeps it for display, showing
 * the offline dialog when there is no internet access. UpdateClient passes an async delegate to
 * TaskHelper.ExecuteTask, which supplies the cancellation token. The delegate shows a loading
 * dialog the user cannot dismiss while the installer is fetched, opens the installer on success
 * and closes the dialog whether or not the fetch succeeds.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Shared.Components.Updater;

namespace miteRen.Presentation.Client.Shared.Components
{
    public partial class UpgradeProgram : ComponentBase
    {
        [Inject] 
        private CommonLocalizer CommonLoc { get; set; } = default!;

        [Inject] 
        private ClientLocalizer Loc { get; set; } = default!;
        
        [Inject] 
        private IMediator Mediator { get; set; } = default!;
        
        [Inject] 
        private ISDialogService DialogService { get; set; } = default!;
        
        [Inject] 
        private IUpdaterService UpdaterService { get; set; } = default!;
        
        /// <summary>
        /// Stays null until a compatibility query returns data; a later reply without data keeps
        /// the previous value.
        /// </summary>
        private VersionCompatibilityDto? Compatibility { get; set; }

        private void UpdateClient()
        {
            TaskHelper.ExecuteTask(async cancellationToken =>
            {
                ISDialogReference? dialog = null;

                // The dialog is created on the render context through InvokeAsync, and the
                // reference captured here is what the finally block closes.
                await InvokeAsync(() =>
                {
                    dialog = DialogService.Show<UpdateLoadingDialogContent>(
                            Loc.GetUpdateTitle(),
                            (SDialogParameters param) =>
                            {

                            },
                            (SDialogOptions opt) =>
                            {
                                // With no close button and no footer buttons, the dialog can only
                                // be closed by the finally block.
                                opt.MinWidth = "250px";
                                opt.CloseButton = false;
                                opt.HideDefaultFooterButtons = true;
                            });
                });

                try
                {
                    var request = new GetInstallerQuery();
                    var result = await Mediator.Send(request, cancellationToken);

                    // A failed result opens nothing, and the dialog still closes in finally.
                    if (result.Succeeded)
                    {
                        UpdaterService.OpenInstaller("miteRen.exe");
                    }
                }
                finally
                {
                    if (dialog != null)
                    {
                        // Closing also goes through InvokeAsync because this code runs inside the
                        // delegate given to TaskHelper rather than in a render callback.
                        await InvokeAsync(dialog.Close);
                    }
                }
            });
        }
        
        private async Task CheckCompatibility()
        {
            try
            {
                var request = new IsClientCompatibleQuery();
                var versionInfo = await Mediator.Send(request);

                if (versionInfo is not null && versionInfo.Data is not null)
                {
                    Compatibility = versionInfo.Data;
                }
            }
            catch (NoInternetAccessException)
            {
                // Only a missing internet connection is handled here; any other exception from the
                // query propagates to the caller.
                await this.DialogService.ShowOfflineDialog();
            }
        }
    }
}
