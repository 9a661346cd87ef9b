/*
 * Razor component code-behind for a settings panel that checks on first load whether this client
 * is compatible with the backend and lets the user start a client update. CheckForUpdates sends an
 * IsClientCompatibleQuery through MediatR and records whether an update exists, and UpdateClient
 * then runs the update service behind a modal loading dialog. The IsChecking and IsUpdating flags
 * keep the two operations from overlapping, and failures become ErrorMessage text rather than
 * exceptions.
 */
using miteRen.Common.DTOs.Version;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Shared.Components.Updater;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class SettingsUpgradePortrait : ComponentBase
{
    [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
    [Inject] private MediatR.IMediator Mediator { get; set; }
    [Inject] private Common.UI.Services.Dialog.ISDialogService DialogService { get; set; }
    [Inject] private Presentation.Client.Services.IClientUpdateService ClientUpdateService { get; set; }

    private VersionCompatibilityDto? Compatibility { get; set; }
    private bool UpdateExists { get; set; }
    private bool CanStartUpdate { get; set; }
    private bool IsChecking { get; set; }
    private bool IsUpdating { get; set; }
    private string ErrorMessage { get; set; } = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await CheckForUpdates();
    }

    private async Task CheckForUpdates()
    {
        // Returning here leaves the current results untouched instead of resetting them
        // mid-operation.
        if (IsChecking || IsUpdating)
        {
            return;
        }

        IsChecking = true;
        // Clearing earlier results means a failed check cannot leave a stale update flag that
        // would let UpdateClient proceed.
        Compatibility = null;
        UpdateExists = false;
        CanStartUpdate = false;
        ErrorMessage = string.Empty;

        try
        {
            await CheckBackendAvailability(canStartUpdate: true);
        }
        catch (NoInternetAccessException)
        {
            // Only the offline case also opens the offline dialog; other exceptions show their own
            // message.
            ErrorMessage = Loc.GetSettingsUpgradeCheckFailed();
            await DialogService.ShowOfflineDialog();
        }
        catch (LoginToServerException ex)
        {
            ErrorMessage = ex.Message;
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, so a thrown exception never leaves the check
            // locked.
            IsChecking = false;
        }
    }

    private async Task CheckBackendAvailability(bool canStartUpdate)
    {
        var response = await Mediator.Send(new IsClientCompatibleQuery());
        // On failure Compatibility stays null and both update flags stay false from the reset in
        // CheckForUpdates.
        if (!response.Succeeded || response.Data is null)
        {
            ErrorMessage = response.ErrorLines;
            if (string.IsNullOrWhiteSpace(ErrorMessage))
            {
                ErrorMessage = Loc.GetSettingsUpgradeCheckFailed();
            }

            return;
        }

        Compatibility = response.Data;
        UpdateExists = Compatibility.UpdateExists;
        // For example, canStartUpdate true with UpdateExists false gives false, so UpdateClient
        // returns early.
        CanStartUpdate = canStartUpdate && UpdateExists;
    }

    private async Task UpdateClient()
    {
        if (!UpdateExists || !CanStartUpdate || IsUpdating)
        {
            return;
        }

        IsUpdating = true;
        ErrorMessage = string.Empty;
        Common.UI.Services.Dialog.ISDialogReference? dialog = null;

        try
        {
            // The dialog has no close button or footer, so it stays open until the finally block
            // closes it.
            dialog = DialogService.Show<UpdateLoadingDialogContent>(Loc.GetUpdateTitle(), _ => { }, options =>
            {
                options.MinWidth = "250px";
                options.CloseButton = false;
                options.HideDefaultFooterButtons = true;
            });

            var updateResult = await ClientUpdateService.StartUpdateAsync();
            // A failed result does not throw, so its error lines are copied here with a localized
            // fallback when blank.
            if (!updateResult.Succeeded)
            {
                ErrorMessage = updateResult.ErrorLines;
                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    ErrorMessage = Loc.GetSettingsUpgradeCheckFailed();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            if (dialog is not null)
            {
                // InvokeAsync runs the close call through the component's renderer context.
                await InvokeAsync(dialog.Close);
            }

            IsUpdating = false;
        }
    }
}
