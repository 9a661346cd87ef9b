using miteRen.Common.Enumerations;

namespace miteRen.Common.Interfaces.Actions;

public interface IActionContainerProvider
{
    /// <summary>
    /// Each group id maps to one local container.
    /// </summary>
    IActionContainer GetActionContainer(PosActionGroupId Id);

    /// <summary>
    /// Global scope. Like action that keyboard can't miss under any circumstances.
    /// </summary>
    /// <returns></returns>
    IActionContainer GetGlobalContainer();
}
