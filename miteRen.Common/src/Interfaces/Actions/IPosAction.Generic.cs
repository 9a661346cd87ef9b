using miteRen.Common.Models.Actions;

namespace miteRen.Common.Interfaces.Actions;

public interface IPosAction<T> : IPosActionBase
{
   /// <summary>
   /// Action implementation should override this method.
   /// </summary>
   /// <param name="context">context set from action container.</param>
   /// <param name="shortcuts"></param>
   /// <returns></returns>
   Task<PosActionResult<T>> OnBeforeExecute(object context, List<Shortcut> shortcuts);

   /// <summary>
   /// Receives the result from OnBeforeExecute so both steps share the typed data.
   /// </summary>
   Task OnExecute(object context, List<Shortcut> shortcuts, PosActionResult<T> result);
}
