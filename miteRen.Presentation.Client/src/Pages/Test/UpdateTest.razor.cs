/*
 * Update test page with two buttons: one downloads and launches the latest client installer behind
 * a loading dialog the user cannot dismiss, the other asks through MediatR whether this client is
 * compatible with the server. The compatibility result is kept in a property and shown as three
 * lines once a query has returned data.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Common.DTOs.Version;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Updater;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Pages.Test;

[Route("/update")]
public class UpdateTest : ComponentBase
{
    [Inject]
    private ClientLocalizer Loc { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }
    [Inject]
    private ISDialogService DialogService { get; set; }
    [Inject]
    private IUpdaterService UpdaterService { get; set; }

    /// <summary>
    /// Null until a compatibility query returns data; the render shows the result spans only when
    /// it is set.
    /// </summary>
    private VersionCompatibilityDto Compatibility { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScreenCenter>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<SPrimaryButton>(2);
            content.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateClient));
            content.AddAttribute(4, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(5, Loc.GetUpdateTitle());
            }));
            content.CloseComponent();

            content.OpenComponent<SPrimaryButton>(7);
            content.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckCompatibility));
            content.AddAttribute(9, "ChildContent", (RenderFragment)(button =>
            {
                button.AddContent(10, "Check compatibility");
            }));
            content.CloseComponent();

            if (Compatibility != null)
            {
                content.OpenElement(11, "span");
                content.AddContent(12, "Compatible: ");
                content.AddContent(13, Compatibility.IsCompatible);
                content.CloseElement();
                content.OpenElement(15, "span");
                content.AddContent(16, "Update exists: ");
                content.AddContent(17, Compatibility.UpdateExists);
                content.CloseElement();
                content.OpenElement(19, "span");
                content.AddContent(20, "Server version: ");
                content.AddContent(21, Compatibility.ServerVersion.ToString());
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Hands the download to TaskHelper.ExecuteTask and returns at once, so the click handler does
    /// not wait for the download or the installer start.
    /// </summary>
    private async Task UpdateClient()
    {
        TaskHelper.ExecuteTask(async cancellationToken =>
        {
            ISDialogReference dialog = null;
            // InvokeAsync runs Show, and later Close, on the component's dispatcher rather than on
            // whatever context the delegate is executing on.
            await InvokeAsync(() =>
            {
                dialog = DialogService.Show<UpdateLoadingDialogContent>(Loc.GetUpdateTitle(), param => { }, opt =>
                {
                    opt.MinWidth = "250px";
                    opt.CloseButton = false;
                    opt.HideDefaultFooterButtons = true;
                });
            });

            // The installer is opened only after the download finishes; the finally closes the
            // dialog whether either step succeeds or throws, and the null check covers Show not
            // having produced a reference.
            try
            {
                await UpdaterService.DownloadLastVersion("https://localhost:7215", "miteRen-latest.exe");
                UpdaterService.OpenInstaller("miteRen.exe");
            }
            finally
            {
                if (dialog != null)
                {
                    await InvokeAsync(dialog.Close);
                }
            }
        }, null, 0, false);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Compatibility is replaced only when the result and its Data are non-null, otherwise the
    /// previous values stay on screen; a NoInternetAccessException shows the offline dialog, and
    /// other exceptions are not caught here. The event callback re-renders after this method
    /// completes, which reveals the result.
    /// </summary>
    private async Task CheckCompatibility()
    {
        try
        {
            var query = new IsClientCompatibleQuery();
            Result<VersionCompatibilityDto> result = await Mediator.Send(query);
            if (result != null && result.Data != null)
            {
                Compatibility = result.Data;
            }
        }
        catch (NoInternetAccessException)
        {
            await DialogService.ShowOfflineDialog();
        }
    }
}
