/*
 * Code-behind for the Index page that sends a delete-all POS device configuration command through
 * MediatR and, on success, shows an alert. Dialogs and AppContext arrive as cascading parameters
 * from ancestor components, while the dialog service, mediator and navigation manager are
 * injected.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Domain;
using miteRen.Device.Common;
using miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Test;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages;

public partial class Index
{
    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }
    [CascadingParameter]
    public AppContextProvider AppContext { get; set; }

    [Inject]
    private ISDialogService DialogService { get; set; }
    [Inject]
    private IMediator mediator { get; set; }
    [Inject]
    private NavigationManager navigation { get; set; }

    protected async Task DeletePosDeviceConfiguration()
    {
        var cmd = new DeleteAllPosDeviceConfigCommand();
        var result = await mediator.Send(cmd);
        // A failed result gets no alert or error message, so the user sees no feedback.
        if (result.Succeeded)
        {
            // Dialogs stays null when no ancestor cascades a DialogFactory, and then the deletion
            // goes unannounced.
            if (Dialogs != null)
            {
                await Dialogs.AlertAsync("Nastavitve uspešno pobrisane!");
            }
        }
    }
}
