/*
 * Async stream of BatchDto that yields control once, then ends without any items.
 */
using miteRen.Common.DTOs;
using System.Collections.Generic;

namespace miteRen.Common.Helpers
{
	public static class CollectionHelper
	{
		public static async IAsyncEnumerable<BatchDto> EmptyAsync()
		{
			await Task.Yield();
			yield break;
		}
	}
}
