// Stand-in for the Unity engine's MonoBehaviour: a plain object whose coroutines the player steps once a frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour
	{
		private static readonly List<Coroutine> running_ = new List<Coroutine>();

		/// <summary>
		/// Runs the routine up to its first yield now, then the player resumes it once a frame.
		/// A routine that yields another coroutine waits until that one has finished.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(routine);
			if (co.Step())
			{
				lock (running_)
				{
					running_.Add(co);
				}
			}
			return co;
		}

		/// <summary>
		/// Steps every running coroutine once; called by the player after each Update.
		/// </summary>
		internal static void StepCoroutines()
		{
			Coroutine[] list;
			lock (running_)
			{
				list = running_.ToArray();
			}
			foreach (Coroutine co in list)
			{
				if (!co.Step())
				{
					lock (running_)
					{
						running_.Remove(co);
					}
				}
			}
		}
	}
}
