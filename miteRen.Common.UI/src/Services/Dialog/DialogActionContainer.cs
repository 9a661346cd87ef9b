/*
 * Builds the set of actions a dialog responds to: two ConfirmAction instances and one
 * CancelAction. Each wraps the definition that CommonActionRepository returns for its PosActionId,
 * and each is added to the inherited Actions list.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Services.Actions;
using miteRen.Common.UI.Shared.Model.Actions;

namespace miteRen.Common.UI.Services.Dialog;

public class DialogActionContainer : ActionContainerBase
{
    private readonly CommonActionRepository CommonActionRepository;

    public DialogActionContainer(CommonActionRepository commonActionRepository)
    {
        // Assigned before OnCreateActions runs, because that method reads this field to look up
        // each action definition.
        CommonActionRepository = commonActionRepository;
        OnCreateActions();
    }

    protected override void OnCreateActions()
    {
        IPosAction action;

        // Confirm and ConfirmEnter share ConfirmAction and differ only in their repository definition.
        action = new ConfirmAction(CommonActionRepository.GetActionById(PosActionId.Confirm));
        Actions.Add(action);

        action = new ConfirmAction(CommonActionRepository.GetActionById(PosActionId.ConfirmEnter));
        Actions.Add(action);

        action = new CancelAction(CommonActionRepository.GetActionById(PosActionId.Cancel));
        Actions.Add(action);
    }

    protected override string OnGetId()
    {
        // Id and name both return the class name, so the two always match.
        return nameof(DialogActionContainer);
    }

    protected override string OnGetName()
    {
        return nameof(DialogActionContainer);
    }
}
