/*
 * GetUUID returns a new random GUID as 32 hex digits with no hyphens.
 */
using System;

namespace miteRen.Common.Utils
{
	public static class GuidHelper
	{
		public static string GetUUID()
		{
			return Guid.NewGuid().ToString("N");
		}
	}
}
