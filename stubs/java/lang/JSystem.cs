// Stand-in for the Java class library: java.lang.System, reduced to currentTimeMillis and
// arraycopy, written from the callers in src/. The time is the host's clock, kept by the player
// stand-in (UnityEngine.Player): the wall clock, or the frame clock under TRADE_FAST=1.
using System;

namespace java.lang
{
	public static class JSystem
	{
		/// <summary>
		/// Java <c>System.currentTimeMillis()</c>: milliseconds since the Unix epoch (UTC), read from
		/// the host's clock (UnityEngine.Player.CurrentTimeMillis).
		/// </summary>
		public static long CurrentTimeMillis()
		{
			return UnityEngine.Player.CurrentTimeMillis();
		}

		/// <summary>
		/// Java <c>System.arraycopy</c>: copies <paramref name="length"/> elements, correct for
		/// overlapping ranges of one array; any range outside either array throws before anything
		/// is copied.
		/// </summary>
		public static void Arraycopy(object src, int srcPos, object dest, int destPos, int length)
		{
			Array.Copy((Array)src, srcPos, (Array)dest, destPos, length);
		}
	}
}
