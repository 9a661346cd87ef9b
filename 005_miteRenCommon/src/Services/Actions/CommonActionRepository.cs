using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Services.Actions;

/// <summary>
/// The actions every dialog and message box offers: confirm with F9 or Enter, cancel with Escape.
/// </summary>
public class CommonActionRepository : IActionRepository
{
    private readonly Dictionary<PosActionId, IPosAction> Actions = new()
    {
        [PosActionId.Confirm] = Create(PosActionId.Confirm, Key.F9),
        [PosActionId.ConfirmEnter] = Create(PosActionId.ConfirmEnter, Key.Enter),
        [PosActionId.Cancel] = Create(PosActionId.Cancel, Key.Escape),
        [PosActionId.MessageConfirm] = Create(PosActionId.MessageConfirm, Key.F9),
        [PosActionId.MessageConfirmEnter] = Create(PosActionId.MessageConfirmEnter, Key.Enter),
    };

    private static PosAction Create(PosActionId id, Key key)
        => new() { Id = id, Shortcut = new Shortcut { Key = key } };

    public IPosAction? GetActionById(PosActionId id) => Actions.GetValueOrDefault(id);

    public List<IPosAction> GetActions() => [.. Actions.Values];
}
