// Stand-in for the Java class library: java.lang.Math (Abs) and the fixed-point sine of the
// phone runtimes the game came from, written from the callers in src/.
using System;

namespace java.lang
{
	public static class JMath
	{
		/// <summary>Java <c>Math.abs(int)</c>: <c>Abs(int.MinValue)</c> is int.MinValue, no throw.</summary>
		public static int Abs(int a)
		{
			return a < 0 ? unchecked(-a) : a;
		}

		/// <summary>
		/// Fixed-point sine: <paramref name="angle"/> is in 4096ths of a full turn (any int, taken
		/// modulo 4096) and the result is scaled so that 4096 means 1.0 (range -4096..4096).
		/// TitleForm passes degrees * 4096 / 360.
		/// </summary>
		public static int Sin(int angle)
		{
			int a = angle & 4095;
			return (int)System.Math.Round(System.Math.Sin(a * (2.0 * System.Math.PI / 4096.0)) * 4096.0, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Sine of an angle given as a fraction of a full turn (1.0 = 360 degrees), result in
		/// -1..1. Enemy passes waveAngle_ / 4096 in [0, 1) and expects one full wave over that range
		/// (its half-wave checks compare waveAngle_ with 0x800).
		/// </summary>
		public static float Sin(float turn)
		{
			double t = turn - System.Math.Floor((double)turn);
			return (float)System.Math.Sin(t * 2.0 * System.Math.PI);
		}
	}
}
