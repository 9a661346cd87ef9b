/*
 * Copies identity fields from a wrapped action and, when run with a dialog instance, clicks each
 * of that dialog's submit buttons. An Enter shortcut is ignored unless the dialog's options allow
 * Enter to confirm.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Common.UI.Shared.Model.Actions;

public class ConfirmAction : PosAction
{
    public ConfirmAction(IPosAction action) : base(action)
    {
        this.Id = action.Id;
        this.Caption = action.Caption;
        this.Group = action.Group;
        this.Shortcut = action.Shortcut;
    }

    /// <inheritdoc />
    public override Task<bool> OnBeforeExecute(object context) => Task.FromResult(true);

    /// <inheritdoc />
    public override async Task OnExecute(object context)
    {
        try
        {
            // The exact type match leaves out subclasses of SDialogInstance. A null context throws
            // inside the try, so in both cases nothing is clicked.
            if (context.GetType() == typeof(SDialogInstance))
            {
                var dialog = context as SDialogInstance;

                if (dialog is not null)
                {
                    // Any shortcut key other than Enter confirms whatever EnterConfirms is set to.
                    if (this.Shortcut.Key == Key.Enter && !dialog.Options.EnterConfirms) return;

                    foreach (var db in dialog.DialogButtons)
                    {
                        if (db.IsSubmitButton())
                        {
                            await dialog.DialogButtonClicked(db);
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }
}
