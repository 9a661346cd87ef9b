/*
 * Confirms a message dialog reached through a dialog reference: the reference is swapped for its
 * dialog instance, then each submit button is clicked. Only Enter and F9 shortcuts act, and any
 * other key returns without clicking.
 */
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace miteRen.Common.UI.Shared.Model.Actions;

public class MessageConfirmAction : PosAction, IPosAction, IPosActionBase
{
    public MessageConfirmAction(IPosAction action) : base(action)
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
            // Only an exact SDialogReference passes here, so a bare SDialogInstance context is
            // ignored, unlike in ConfirmAction.
            if (context.GetType() == typeof(SDialogReference))
            {
                if (context.GetType() == typeof(SDialogReference))
                {
                    var dialogref = context as SDialogReference;
                    if (dialogref is not null)
                    {
                        if (dialogref?.DialogInstance is not null)
                        {
                            // When the reference has no instance, context stays the reference, so
                            // the cast below gives null and nothing is clicked.
                            context = dialogref.DialogInstance;
                        }
                    }
                }

                var dialog = context as SDialogInstance;

                if (dialog is not null)
                {
                    if (this.Shortcut.Key != Key.Enter && this.Shortcut.Key != Key.F9) return;

                    // Every submit button is clicked in order, so a dialog with two such buttons
                    // gets two clicks, and exceptions from any click are swallowed.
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
