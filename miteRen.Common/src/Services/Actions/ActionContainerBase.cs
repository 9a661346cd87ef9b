using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Services.Actions;

/// <summary>
/// Base of the action containers: holds the actions a screen or dialog offers and runs the ones a
/// shortcut (or a sequence of them, as a barcode scanner sends) is bound to, with the container's
/// context.
/// </summary>
public abstract class ActionContainerBase : IActionContainer
{
    public List<IPosActionBase> Actions { get; } = [];

    public string Id => OnGetId();

    public string Name => OnGetName();

    /// <summary>
    /// Passed to every action this container runs; set by SetContext.
    /// </summary>
    protected object? Context { get; private set; }

    protected abstract void OnCreateActions();

    protected abstract string OnGetId();

    protected abstract string OnGetName();

    public void SetContext(object context) => Context = context;

    public virtual async Task Execute(PosActionId actionId)
    {
        foreach (var action in Actions.Where(a => a.Id == actionId).ToList())
            await action.Execute(Context!);
    }

    public virtual Task ExecuteByShortcut(Shortcut shortcut) => ExecuteByShortcut([shortcut]);

    /// <summary>
    /// Runs every action bound to all the shortcuts of the sequence; the action gets the sequence.
    /// </summary>
    public virtual async Task ExecuteByShortcut(List<Shortcut> shortcut)
    {
        foreach (var action in Actions.Where(a => IsBoundTo(a, shortcut)).ToList())
            await action.Execute(Context!, shortcut);
    }

    /// <summary>
    /// True when every pressed shortcut matches the action's shortcut or one of its ShortcutList.
    /// </summary>
    public static bool IsBoundTo(IPosActionBase action, IReadOnlyCollection<Shortcut> pressed)
        => pressed.Count > 0 && pressed.All(p => Matches(action.Shortcut, p) || (action.ShortcutList?.Any(s => Matches(s, p)) ?? false));

    /// <summary>
    /// A bound shortcut matches a pressed one when the modifiers are the same and the key and code
    /// it names (at least one of them) are the pressed ones.
    /// </summary>
    public static bool Matches(Shortcut? bound, Shortcut pressed)
    {
        if (bound is null || (bound.Key is null && bound.Code is null))
            return false;
        return bound.Modifier == pressed.Modifier
            && (bound.Key is null || bound.Key == pressed.Key)
            && (bound.Code is null || bound.Code == pressed.Code);
    }
}
