// Stand-in for the Java class library: java.util.Calendar (a Gregorian calendar in the local time
// zone), reduced to what InstallManager calls, written from the callers in src/.
using System;
using java.lang;

namespace java.util
{
	public class JCalendar
	{
		// Java's field numbers.
		public const int YEAR = 1;
		public const int MONTH = 2;
		public const int DAY_OF_MONTH = 5;

		private readonly TimeZoneInfo zone_;
		// The instant, in milliseconds since the Unix epoch.
		private long millis_;

		private JCalendar(long millis)
		{
			zone_ = TimeZoneInfo.Local;
			millis_ = millis;
		}

		/// <summary>Java <c>Calendar.getInstance()</c>: the current time in the local time zone.</summary>
		public static JCalendar GetInstance()
		{
			return new JCalendar(JSystem.CurrentTimeMillis());
		}

		public void SetTime(JDate date)
		{
			millis_ = date.millis_;
		}

		/// <summary>
		/// Java <c>get(field)</c> in local time for YEAR, MONTH (0-based, as in Java) and
		/// DAY_OF_MONTH; this stand-in knows no other field and throws for one.
		/// </summary>
		public int Get(int field)
		{
			DateTime local = ToLocal();
			switch (field)
			{
				case YEAR:
					return local.Year;
				case MONTH:
					return local.Month - 1;
				case DAY_OF_MONTH:
					return local.Day;
				default:
					throw new ArgumentOutOfRangeException("field", field, "calendar field not kept by this stand-in");
			}
		}

		/// <summary>
		/// Java <c>set(year, month, date, hourOfDay, minute, second)</c>, lenient: out-of-range values
		/// roll over (day 32 of a month is the next month's 1st, month 12 is January of the next
		/// year). The milliseconds are kept, as in Java. A local time that does not exist (skipped by
		/// a daylight-saving change) is read with the standard offset and an ambiguous one as
		/// standard time, as Java does.
		/// </summary>
		public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
		{
			int millisecond = ToLocal().Millisecond;
			long months = (long)year * 12 + month;
			int y = (int)FloorDiv(months, 12);
			int m = (int)(months - (long)y * 12);
			DateTime local = new DateTime(y, m + 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
			local = local.AddDays((long)date - 1).AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millisecond);
			TimeSpan offset = zone_.GetUtcOffset(local);
			millis_ = (local.Ticks - offset.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>Java <c>getTimeInMillis()</c>: milliseconds since the Unix epoch.</summary>
		public long GetTimeInMillis()
		{
			return millis_;
		}

		private DateTime ToLocal()
		{
			DateTime utc = new DateTime(DateTime.UnixEpoch.Ticks + millis_ * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
			return TimeZoneInfo.ConvertTimeFromUtc(utc, zone_);
		}

		private static long FloorDiv(long a, long b)
		{
			long q = a / b;
			if ((a % b != 0) && ((a < 0) != (b < 0)))
			{
				q--;
			}
			return q;
		}
	}
}
