using miteRen.Common.Models.Actions;

namespace miteRen.Common.Interfaces.Actions;

public interface IPosAction : IPosActionBase
{
   /// <summary>
   /// Action implementation should override this method.
   /// </summary>
   /// <param name="context"></param>
   /// <param name="shortcuts"></param>
   /// <returns></returns>
   Task<PosActionResult> OnBeforeExecute(object context, List<Shortcut> shortcuts);
}
