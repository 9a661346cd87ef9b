/*
 * Gives POS actions one at a time by id, with a nullable result, or as a whole list.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.Interfaces.Actions;

public interface IActionRepository
{
    IPosAction? GetActionById(PosActionId id);

    List<IPosAction> GetActions();
}
