/*
 * Describes a POS action: its id, settings group, caption, a single shortcut and a shortcut list,
 * and the Execute, OnBeforeExecute and OnExecute hooks. Each hook receives a context object, which
 * the action's container sets through SetContext.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Interfaces.Actions;

public interface IPosActionBase
{
   PosActionId Id { get; set; }

   /// <summary>
   /// Group name for sorting in settings window
   /// </summary>
   string Group { get; set; }

   Shortcut Shortcut { get; set; }

   List<Shortcut> ShortcutList { get; set; }

   string ShortcutKeyValue { get; }

   string Caption { get; set; }

   Task<bool> Execute(object context);

   Task<bool> Execute(object context, List<Shortcut> shortcuts);

   Task<bool> OnBeforeExecute(object context);

   Task OnExecute(object context);

}
