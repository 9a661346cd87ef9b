using miteRen.Common.Enumerations;

namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Arguments handed to action event listeners, carrying a typed context.
	/// </summary>
	public class ActionArgs<TContext>
	{
		public ActionArgs(TContext context)
		{
			Context = context;
		}

		/// <summary>
		/// Pos action ID
		/// </summary>
		public PosActionId ActionId { get; set; }

		/// <summary>
		/// Action execution context type
		/// </summary>
		public TContext Context { get; set; }
	}

	/// <summary>
	/// Listeners set Canceled to stop the action from running.
	/// </summary>
	public class ActionArgsCancelable<TContext> : ActionArgs<TContext>
	{
		public ActionArgsCancelable(TContext context) : base(context)
		{
			// Repeats the assignment already made by the base constructor; the result is the same.
			Context = context;
		}

		/// <summary>
		/// If true action execution is being cancelled, must be set in the event listener
		/// </summary>
		public bool Canceled { get; set; }
	}
}
