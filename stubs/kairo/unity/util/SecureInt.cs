// Stand-in for the maker's framework, written from its callers: kairo.unity.util.SecureInt.
// An int kept masked in memory, so that a memory search for the plain value does not find it.
using System;
using System.Threading;

namespace kairo.unity.util
{
	public class SecureInt
	{
		private static int seed_ = Environment.TickCount;

		private readonly int mask_;

		private readonly int masked_;

		/// <summary>Holds 0.</summary>
		public SecureInt() : this(0)
		{
		}

		public SecureInt(int value)
		{
			mask_ = NextMask();
			masked_ = value ^ mask_;
		}

		/// <summary>Holds the value of <paramref name="copy"/> (0 for null).</summary>
		public SecureInt(SecureInt copy) : this(copy == null ? 0 : copy.Get())
		{
		}

		public int Get()
		{
			return masked_ ^ mask_;
		}

		internal static int NextMask()
		{
			// A different mask for every value (xorshift on a shared seed).
			int x = Interlocked.Add(ref seed_, unchecked((int)0x9E3779B9));
			x ^= x << 13;
			x ^= (int)((uint)x >> 17);
			x ^= x << 5;
			return x;
		}
	}
}
