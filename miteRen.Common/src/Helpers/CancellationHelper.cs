/*
 * Turns a cancellation request on the token into a TaskCanceledException, so callers can stop
 * between steps.
 */
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Common.Helpers;

public static class CancellationHelper
{
	public static void CheckCancelExecution(CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			throw new TaskCanceledException();
		}
	}
}
