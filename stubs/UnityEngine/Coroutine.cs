// Stand-in for the Unity engine's Coroutine: a running IEnumerator that may wait for another coroutine.
using System.Collections;

namespace UnityEngine
{
	public class Coroutine
	{
		private readonly IEnumerator routine_;

		private Coroutine waitFor_;

		private bool done_;

		internal Coroutine(IEnumerator routine)
		{
			routine_ = routine;
		}

		/// <summary>
		/// Advances the routine by one step unless it waits for an unfinished coroutine.
		/// Returns false once the routine has ended.
		/// </summary>
		internal bool Step()
		{
			if (done_)
			{
				return false;
			}
			if (waitFor_ != null && !waitFor_.done_)
			{
				return true;
			}
			waitFor_ = null;
			if (!routine_.MoveNext())
			{
				done_ = true;
				return false;
			}
			waitFor_ = routine_.Current as Coroutine;
			return true;
		}
	}
}
