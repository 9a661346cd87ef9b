using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Interfaces.Actions;

/// <summary>
/// Interface for action containers. Action container can be in global scope (Example: POSMain)
/// or in local scope (Example: MainScreen)
/// </summary>
public interface IActionContainer
{
    List<IPosActionBase> Actions { get; }
    string Id { get; }
    string Name { get; }

    /// <summary>
    /// Runs an action by id regardless of its shortcut.
    /// </summary>
    Task Execute(PosActionId actionId);

    Task ExecuteByShortcut(Shortcut shortcut);
    /// <summary>
    /// The list form serves multi-key shortcut sequences.
    /// </summary>
    Task ExecuteByShortcut(List<Shortcut> shortcut);

    /// <summary>
    /// Adds context to container. Context parameter of actions from current container will
    /// be initialized with this parameter.
    /// </summary>
    /// <param name="context"></param>
    void SetContext(object context);
}
