// Stand-in for the Java class library: java.util.Random (Java's 48-bit linear congruential
// generator, time seeded), written from the callers in src/.
using System.Threading;

namespace java.util
{
	public class JRandom
	{
		private const long MULTIPLIER = 0x5DEECE66DL;
		private const long ADDEND = 0xBL;
		private const long MASK = (1L << 48) - 1;

		private static long seedUniquifier_ = 8682522807148012L;

		private long seed_;

		/// <summary>
		/// Java <c>new Random()</c>: seeded from a per-instance number and the clock (the host's, which
		/// with TRADE_FAST=1 starts at the same instant every run, so runs of a script are alike).
		/// </summary>
		public JRandom()
		{
			long current, next;
			do
			{
				current = Interlocked.Read(ref seedUniquifier_);
				next = unchecked(current * 1181783497276652981L);
			}
			while (Interlocked.CompareExchange(ref seedUniquifier_, next, current) != current);
			seed_ = ((next ^ java.lang.JSystem.CurrentTimeMillis()) ^ MULTIPLIER) & MASK;
		}

		/// <summary>Java <c>nextInt()</c>: uniformly over the whole int range, negative values included.</summary>
		public int NextInt()
		{
			lock (this)
			{
				seed_ = unchecked(seed_ * MULTIPLIER + ADDEND) & MASK;
				return unchecked((int)(seed_ >> 16));
			}
		}
	}
}
