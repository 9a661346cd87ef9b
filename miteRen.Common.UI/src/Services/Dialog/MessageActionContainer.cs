/*
 * Supplies the actions for a message dialog: two MessageConfirmAction instances, one for
 * MessageConfirm and one for MessageConfirmEnter. Each wraps the definition CommonActionRepository
 * returns for that PosActionId, and unlike DialogActionContainer there is no cancel action.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization;
using miteRen.Common.Services.Actions;
using miteRen.Common.UI.Shared.Model.Actions;

namespace miteRen.Common.UI.Services.Dialog;

public class MessageActionContainer : ActionContainerBase
{
    private readonly CommonActionRepository CommonActionRepository;

    public MessageActionContainer(CommonActionRepository commonActionRepository)
    {
        // Set first because OnCreateActions reads it to look up both definitions.
        CommonActionRepository = commonActionRepository;
        OnCreateActions();
    }

    protected override void OnCreateActions()
    {
        IPosAction action = new MessageConfirmAction(CommonActionRepository.GetActionById(PosActionId.MessageConfirm));
        Actions.Add(action);

        action = new MessageConfirmAction(CommonActionRepository.GetActionById(PosActionId.MessageConfirmEnter));
        Actions.Add(action);
    }

    protected override string OnGetId() {
        return nameof(MessageActionContainer);
    }

    protected override string OnGetName() {
        return nameof(MessageActionContainer);
    }
}
