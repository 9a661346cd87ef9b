/*
 * Describes a keyboard shortcut as a key or a code plus modifier flags, and renders it as display
 * text.
 */
using miteRen.Common.Enumerations.Shortcut;

namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Keyboard shortcut of a pos action
	/// </summary>
	public class Shortcut
	{
		public Key? Key { get; set; }

		public Code? Code { get; set; }

		public ModCode Modifier { get; set; }

		public string? OutputValue
		{
			get
			{
				// Key wins over Code when both are set; with neither, the result is empty text.
				if (Key.HasValue)
				{
					return (string)Key.Value;
				}
				if (Code.HasValue)
				{
					return Code?.ToString() ?? string.Empty;
				}
				return string.Empty;
			}
		}

		public string Value
		{
			get
			{
				var result = string.Empty;
				// Modifiers are added in fixed order Ctrl, Alt, Shift, so Ctrl and Shift with key
				// text F2 give "Ctrl+Shift+F2".
				if (Modifier.HasFlag(ModCode.Ctrl))
				{
					result += "Ctrl+";
				}
				if (Modifier.HasFlag(ModCode.Alt))
				{
					result += "Alt+";
				}
				if (Modifier.HasFlag(ModCode.Shift))
				{
					result += "Shift+";
				}
				if (Key.HasValue)
				{
					result += (string)Key.Value;
				}
				else if (Code.HasValue)
				{
					result += Code.Value.ToString();
				}
				else
				{
					// Modifiers without a key or code render as empty text, not as a dangling
					// prefix.
					return string.Empty;
				}
				return result;
			}
		}
	}
}
