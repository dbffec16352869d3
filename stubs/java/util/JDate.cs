// Stand-in for the Java class library: java.util.Date, reduced to the millisecond constructor
// the game calls (InstallManager hands it to JCalendar.SetTime), written from the callers in src/.
namespace java.util
{
	public class JDate
	{
		// Milliseconds since the Unix epoch; read by JCalendar.SetTime.
		internal readonly long millis_;

		public JDate(long millis)
		{
			millis_ = millis;
		}
	}
}
