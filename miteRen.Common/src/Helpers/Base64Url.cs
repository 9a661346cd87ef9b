/*
 * URL-safe Base64 without padding: Encode maps '+' and '/' to '-' and '_' and drops '='; Decode
 * reverses the mapping and restores the padding from the length mod 4.
 */
using System;

namespace miteRen.Common.Helpers
{
	public static class Base64Url
	{
		public static string Encode(byte[] arg)
		{
			string s = Convert.ToBase64String(arg);
			return s.Split('=')[0].Replace('+', '-').Replace('/', '_');
		}

		public static byte[] Decode(string arg)
		{
			string s = arg;
			s = s.Replace('-', '+');
			s = s.Replace('_', '/');
			switch (s.Length % 4)
			{
				case 0: break;
				case 2: s += "=="; break;
				case 3: s += "="; break;
			}
			return Convert.FromBase64String(s);
		}
	}
}
