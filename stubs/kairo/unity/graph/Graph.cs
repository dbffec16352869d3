// Stand-in for the maker's framework (kairo.unity.graph.Graph), written from its callers.
using System;

namespace kairo.unity.graph
{
	public static class Graph
	{
		/// <summary>The easing kind FriendForm calls EASING_HALF: a quarter sine wave, fast start and soft landing.</summary>
		private const int EASING_HALF = 80;

		/// <summary>
		/// The value between from and to at step t of duration steps. t is clamped to 0..duration,
		/// so the value stays at from before the start and at to after the end. Type 80 eases out
		/// along a quarter sine wave; any other type moves linearly.
		/// </summary>
		public static int Easing(int from, int to, int duration, int t, int type)
		{
			if (duration <= 0 || t >= duration)
			{
				return to;
			}
			if (t <= 0)
			{
				return from;
			}
			double rate = (double) t / duration;
			if (type == EASING_HALF)
			{
				rate = Math.Sin(rate * Math.PI / 2);
			}
			return from + (int) Math.Round((to - from) * rate);
		}
	}
}
