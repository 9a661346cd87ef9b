using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Services.Actions;

/// <summary>
/// A set of actions run against one context object: by id, or by the first action whose shortcut
/// matches the pressed keys (same modifiers, and the same key or, for actions bound by code, the same
/// code). Subclasses fill Actions in OnCreateActions.
/// </summary>
public abstract class ActionContainerBase : IActionContainer
{
    public List<IPosActionBase> Actions { get; } = new();

    public string Id => OnGetId();

    public string Name => OnGetName();

    protected object? Context { get; private set; }

    protected abstract void OnCreateActions();

    protected abstract string OnGetId();

    protected abstract string OnGetName();

    public void SetContext(object context) => Context = context;

    public virtual Task Execute(PosActionId actionId)
    {
        var action = Actions.FirstOrDefault(a => a.Id == actionId);
        return action == null ? Task.CompletedTask : action.Execute(Context!);
    }

    public virtual Task ExecuteByShortcut(Shortcut shortcut)
    {
        var action = Actions.FirstOrDefault(a => Matches(a.Shortcut, shortcut));
        return action == null ? Task.CompletedTask : action.Execute(Context!);
    }

    public virtual Task ExecuteByShortcut(List<Shortcut> shortcut)
    {
        var last = shortcut.LastOrDefault();
        var action = last == null ? null : Actions.FirstOrDefault(a => Matches(a.Shortcut, last));
        return action == null ? Task.CompletedTask : action.Execute(Context!, shortcut);
    }

    private static bool Matches(Shortcut? bound, Shortcut pressed)
    {
        if (bound == null || bound.Modifier != pressed.Modifier) return false;
        if (bound.Key.HasValue) return pressed.Key.HasValue && bound.Key.Value == pressed.Key.Value;
        return bound.Code.HasValue && pressed.Code.HasValue && bound.Code.Value.Equals(pressed.Code.Value);
    }
}
