// Stand-in for the maker's framework, written from its callers: kairo.unity.util.IntentUtil.
// The bytes a native flow hands back in an intent extra, carried as Base64 text.
using System;

namespace kairo.unity.util
{
	public static class IntentUtil
	{
		/// <summary>The bytes of the Base64 text <paramref name="data"/>; bad text throws.</summary>
		public static byte[] UnpackReceivedData(string data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			return Convert.FromBase64String(data);
		}
	}
}
