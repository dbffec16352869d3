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
		/// the host's clock (see DESIGN.md, "The start and the host's part").
		/// </summary>
		public static long CurrentTimeMillis()
		{
			return UnityEngine.Player.CurrentTimeMillis();
		}

		/// <summary>
		/// Java <c>System.arraycopy</c>: copies <paramref name="length"/> elements, correct for
		/// overlapping ranges of one array. Both arguments must be one-dimensional arrays of the
		/// same primitive type, or both of reference types; any range outside either array throws
		/// before anything is copied.
		/// </summary>
		public static void Arraycopy(object src, int srcPos, object dest, int destPos, int length)
		{
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}
			if (dest == null)
			{
				throw new ArgumentNullException("dest");
			}
			Array s = src as Array;
			Array d = dest as Array;
			if (s == null || s.Rank != 1)
			{
				throw new ArrayTypeMismatchException("arraycopy: source type " + src.GetType() + " is not an array");
			}
			if (d == null || d.Rank != 1)
			{
				throw new ArrayTypeMismatchException("arraycopy: destination type " + dest.GetType() + " is not an array");
			}
			Type se = s.GetType().GetElementType();
			Type de = d.GetType().GetElementType();
			if ((se.IsValueType || de.IsValueType) && se != de)
			{
				throw new ArrayTypeMismatchException("arraycopy: type mismatch: can not copy " + se + "[] into " + de + "[]");
			}
			if (srcPos < 0 || destPos < 0 || length < 0 || srcPos > s.Length - length || destPos > d.Length - length)
			{
				throw new IndexOutOfRangeException("arraycopy: last source index " + ((long)srcPos + length) + " of " + s.Length + ", last destination index " + ((long)destPos + length) + " of " + d.Length);
			}
			Array.Copy(s, srcPos, d, destPos, length);
		}
	}
}
