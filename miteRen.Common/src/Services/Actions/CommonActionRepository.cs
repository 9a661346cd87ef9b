using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using Key = miteRen.Common.Enumerations.Shortcut.Key;

namespace miteRen.Common.Services.Actions;

/// <summary>
/// The actions every dialog and message box shares, with their keys: confirm on F9 or Enter (the *Enter ids),
/// cancel on Escape. Returns null for an id it does not hold.
/// </summary>
public class CommonActionRepository : IActionRepository
{
    private Dictionary<PosActionId, IPosAction> Actions { get; } = new();

    public CommonActionRepository()
    {
        Add(PosActionId.Confirm, Key.F9);
        Add(PosActionId.ConfirmEnter, Key.Enter);
        Add(PosActionId.Cancel, Key.Escape);
        Add(PosActionId.MessageConfirm, Key.F9);
        Add(PosActionId.MessageConfirmEnter, Key.Enter);
    }

    public IPosAction? GetActionById(PosActionId id)
    {
        Actions.TryGetValue(id, out IPosAction? action);
        return action;
    }

    public List<IPosAction> GetActions() => Actions.Values.ToList();

    private void Add(PosActionId id, Key key)
    {
        Actions.Add(id, new PosAction { Id = id, Caption = id.ToString(), Shortcut = new Shortcut { Key = key } });
    }
}
