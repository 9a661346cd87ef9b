using miteRen.Common.Interfaces.Actions;

namespace miteRen.Common.Models.Actions
{
	/// <summary>
	/// Pos action base class
	/// </summary>
	public class PosActionBase : PosActionCommon, IPosAction, IPosActionBase
	{
		/// <summary>
		/// Execute action, returns true when action was really executed
		/// </summary>
		public virtual async Task<bool> Execute(object context)
		{
			// OnExecute runs only when the pre-check passes; the returned value says whether it
			// ran.
			var res = await OnBeforeExecute(context);
			if (res)
			{
				await OnExecute(context);
			}
			return res;
		}

		/// <summary>
		/// Execute action, returns true when action was really executed
		/// </summary>
		public virtual async Task<bool> Execute(object context, List<Shortcut> shortcuts)
		{
			// The shortcut list is not used here; the check and execution are the same as the
			// one-argument form.
			var res = await OnBeforeExecute(context);
			if (res)
			{
				await OnExecute(context);
			}
			return res;
		}

		/// <summary>
		/// Before execute action, checks are (x)made if able to execute
		/// </summary>
		public virtual Task<PosActionResult> OnBeforeExecute(object context, List<Shortcut> shortcuts)
		{
			// By default every action is allowed; override to add checks.
			return Task.FromResult(new PosActionResult(isValid: true));
		}

		/// <summary>
		/// Before execute action, checks are (x)made if able to execute
		/// </summary>
		public virtual Task<bool> OnBeforeExecute(object context)
		{
			return Task.FromResult(true);
		}

		/// <summary>
		/// Execute
		/// </summary>
		public virtual Task OnExecute(object context)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Reserved for inheritors
		/// </summary>
		public virtual Task OnExecute<T>(object context, List<Shortcut> shortcuts, PosActionResult<T> result)
		{
			return Task.CompletedTask;
		}
	}

	/// <summary>
	/// Typed variant whose pre-check can carry a result value of T.
	/// </summary>
	public class PosActionBase<T> : PosActionCommon, IPosAction<T>, IPosActionBase
	{

		/// <summary>
		/// Execute action, returns true when action was really executed
		/// </summary>
		public virtual async Task<bool> Execute(object context)
		{
			// The action runs only after OnBeforeExecute returns true.
			var res = await OnBeforeExecute(context);
			if (res)
			{
				await OnExecute(context);
			}
			return res;
		}

		/// <summary>
		/// Execute action, returns true when action was really executed
		/// </summary>
		public virtual async Task<bool> Execute(object context, List<Shortcut> shortcuts)
		{
			var res = await OnBeforeExecute(context);
			if (res)
			{
				await OnExecute(context);
			}
			return res;
		}

		/// <summary>
		/// Before execute action, checks are (x)made if able to execute
		/// </summary>
		public virtual Task<PosActionResult<T>> OnBeforeExecute(object context, List<Shortcut> shortcuts)
		{
			// The default result is valid and its Value is left at default(T).
			return Task.FromResult(new PosActionResult<T>(isValid: true));
		}

		/// <summary>
		/// Before execute action, checks are (x)made if able to execute
		/// </summary>
		public virtual Task<bool> OnBeforeExecute(object context)
		{
			return Task.FromResult(true);
		}

		/// <summary>
		/// Execute
		/// </summary>
		public virtual Task OnExecute(object context)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Reserved for inheritors
		/// </summary>
		public virtual Task OnExecute(object context, List<Shortcut> shortcuts, PosActionResult<T> result)
		{
			return Task.CompletedTask;
		}
	}
}
