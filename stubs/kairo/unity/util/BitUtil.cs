// Stand-in for the maker's framework, written from its callers: kairo.unity.util.BitUtil.
// Bit flags tested, set and cleared with a mask (not a bit number).
namespace kairo.unity.util
{
	public static class BitUtil
	{
		/// <summary>Whether any bit of <paramref name="mask"/> is set in <paramref name="value"/>.</summary>
		public static bool Check(int value, int mask)
		{
			return (value & mask) != 0;
		}

		/// <summary><paramref name="value"/> with the bits of <paramref name="mask"/> set.</summary>
		public static int On(int value, int mask)
		{
			return value | mask;
		}

		/// <summary><paramref name="value"/> with the bits of <paramref name="mask"/> cleared.</summary>
		public static int Off(int value, int mask)
		{
			return value & ~mask;
		}
	}
}
