/*
 * Wraps an action behind a yes/no confirmation dialog and optionally shows a loader while the
 * caller's callback runs. The dialog service and localizer supply the question text and the loader
 * reference.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.ServiceModule;

public partial class SActionButton : ComponentBase
{
    [Parameter]
    public EventCallback Action { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }

    [Inject] private ClientLocalizer Loc { get; set; }
    [Parameter] public string Text { get; set; } = string.Empty;
    [Parameter] public bool ShowLoader { get; set; } = true;

    public async Task TriggerAction()
    {
        var result = await DialogService.ShowYesNoMessageBox(Loc.GetAdminPanelServiceModuleActionsActionQuestionTitle(), Loc.GetAdminPanelServiceModuleActionsActionQuestion());
        // A null answer, such as a dismissed box, counts as No, and the action is skipped.
        if (result.GetValueOrDefault())
        {
            ISDialogReference? dialog = null;
            // With ShowLoader false, dialog stays null, and the finally block closes nothing.
            if (ShowLoader)
            {
                var dialogOptions = DialogService.ShowLoader();
                dialog = dialogOptions;
            }
            // The loader is closed whether or not the action throws.
            try
            {
                await Action.InvokeAsync();
            }
            finally
            {
                dialog?.Close();
            }
        }
    }
}
