// Stand-in for the maker's framework, written from its callers: kairo.unity.util.ClockTime.
// The current time in milliseconds, from the host clock.
namespace kairo.unity.util
{
	public static class ClockTime
	{
		/// <summary>Milliseconds since the Unix epoch, as java.lang.JSystem.CurrentTimeMillis().</summary>
		public static long GetTime()
		{
			return java.lang.JSystem.CurrentTimeMillis();
		}
	}
}
