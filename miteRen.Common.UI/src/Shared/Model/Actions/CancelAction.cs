/*
 * Wraps an existing action so that a shortcut can cancel a dialog. It copies the wrapped action's
 * identity fields, always passes the pre-check, and then clicks every cancel button of the dialog
 * passed as context.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Common.UI.Shared.Model.Actions;

public class CancelAction : PosAction
{
    public CancelAction(IPosAction action) : base(action)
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
            // A context that is not a dialog instance casts to null and nothing happens. Any
            // exception from a button click is swallowed by the empty catch.
            var dialog = context as SDialogInstance;

            if (dialog is not null)
            {
                foreach (var db in dialog.DialogButtons)
                {
                    if (db.IsCancelButton())
                    {
                        await dialog.DialogButtonClicked(db);
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <inheritdoc />
    public override async Task<bool> Execute(object context)
    {
        // Calls the overrides above.
        var result = await this.OnBeforeExecute(context);
        // OnBeforeExecute here always returns true, so OnExecute always runs and Execute always
        // returns true.
        if (result)
        {
            await this.OnExecute(context);
        }

        return result;
    }
}
