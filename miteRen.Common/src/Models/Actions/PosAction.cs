using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;

namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Pos action base class
	/// </summary>
	public class PosAction : PosActionBase
	{
		/// <summary>
		/// Copies the metadata of an existing action; ShortcutList is shared by reference, not
		/// cloned.
		/// </summary>
		public PosAction(IPosAction action)
		{
			Id = action.Id;
			Caption = action.Caption;
			Group = action.Group;
			Shortcut = action.Shortcut;
			ShortcutList = action.ShortcutList;
		}
		/// <summary>
		/// Parameterless constructor so the action can be built empty and filled in later.
		/// </summary>
		public PosAction()
		{

		}
	}

	/// <summary>
	/// Pos action base class
	/// </summary>
	public class PosAction<T> : PosActionBase<T>
	{
		/// <summary>
		/// Same copy as the non-generic form; the shortcut list reference is shared.
		/// </summary>
		public PosAction(IPosAction action)
		{
			Id = action.Id;
			Caption = action.Caption;
			Group = action.Group;
			Shortcut = action.Shortcut;
			ShortcutList = action.ShortcutList;
		}
		public PosAction()
		{

		}
	}

	/// <summary>
	/// Pos action model without context routine
	/// </summary>
	public class PosActionCommon
	{
		/// <summary>
		/// Action ID
		/// </summary>
		public PosActionId Id { get; set; }

		/// <summary>
		/// Null when the action has no extra shortcuts.
		/// </summary>
		public List<Shortcut>? ShortcutList { get; set; }

		/// <summary>
		/// Empty when the shortcut has neither key nor code, for example "Ctrl+" alone is never
		/// shown.
		/// </summary>
		public string ShortcutKeyValue
		{
			get
			{
				if (Shortcut.Value == null)
				{
					return "";
				}
				return Shortcut.Value.ToString();
			}
		}

		/// <summary>
		/// Caption in the current language
		/// </summary>
		public string Caption { get; set; } = string.Empty;

		/// <summary>
		/// Action group
		/// </summary>
		public string Group { get; set; } = string.Empty;

		/// <summary>
		/// Shortcut key or key/Pd
		/// </summary>
		public Shortcut Shortcut { get; set; } = new Shortcut();
	}
}
