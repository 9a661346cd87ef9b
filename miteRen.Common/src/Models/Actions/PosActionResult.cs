using miteRen.Common.Enumerations;

namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Pos action result
	/// </summary>
	public class PosActionResult<T> : PosActionResult
	{
		/// <summary>
		/// Value is left at default(T) until it is set.
		/// </summary>
		public PosActionResult(bool isValid) : base(isValid: isValid)
		{
		}
		public PosActionResult(bool isValid, T value) : this(isValid: isValid)
		{
			Value = value;
		}
		public T Value { get; set; }
	}

	/// <summary>
	/// Pos action result
	/// </summary>
	public class PosActionResult
	{
		public PosActionResult(bool isValid)
		{
			IsValid = isValid;
		}

		/// <summary>
		/// True for valid execution, false for no execution
		/// </summary>
		public bool IsValid { get; set; }
	}
}
