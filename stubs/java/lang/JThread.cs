// Stand-in for the Java class library: java.lang.Thread, written from the callers in src/.
// Exactly two constructors: one taking a JRunnable and one taking a ThreadStart (a second
// delegate-typed constructor would make `new JThread(delegate(){...})` ambiguous).
using System;
using System.Threading;

namespace java.lang
{
	public class JThread
	{
		private static int threadNumber_;

		/// <summary>The host player that counts this thread's work (see UnityEngine.Player).</summary>
		private object owner_;

		private readonly ThreadStart body_;
		private readonly string name_;
		private bool started_;

		/// <summary>Java <c>new Thread(Runnable)</c>; a null target runs nothing.</summary>
		public JThread(JRunnable target)
		{
			if (target != null)
			{
				body_ = new ThreadStart(target.Run);
			}
			name_ = NextName();
		}

		/// <summary>Takes both an anonymous <c>delegate(){...}</c> and an explicit <c>new ThreadStart(...)</c>.</summary>
		public JThread(ThreadStart body)
		{
			body_ = body;
			name_ = NextName();
		}

		/// <summary>
		/// Java <c>start()</c>: runs the body on a new background thread. An exception escaping the
		/// body is printed to standard error and ends only that thread, as in Java. A thread can be
		/// started once.
		/// </summary>
		public void Start()
		{
			lock (this)
			{
				if (started_)
				{
					throw new InvalidOperationException("Thread " + name_ + " already started");
				}
				started_ = true;
			}
			Thread thread = new Thread(RunBody);
			// The host counts the thread as working from now until its body ends.
			owner_ = UnityEngine.Player.WorkerStart();
			thread.IsBackground = true;
			thread.Name = name_;
			thread.Start();
		}

		/// <summary>Java <c>Thread.sleep(millis)</c>; a negative time throws.</summary>
		public static void Sleep(long millis)
		{
			if (millis < 0)
			{
				throw new ArgumentOutOfRangeException("millis", millis, "timeout value is negative");
			}
			UnityEngine.Player.Sleep(millis);
		}


		/// <summary>Java <c>Thread.yield()</c>.</summary>
		public static void Yield()
		{
			Thread.Yield();
		}

		private void RunBody()
		{
			UnityEngine.Player.WorkerAttach(owner_);
			try
			{
				if (body_ != null)
				{
					body_();
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception in thread \"" + name_ + "\" " + e);
			}
			finally
			{
				UnityEngine.Player.WorkerEnd();
			}
		}

		private static string NextName()
		{
			return "Thread-" + (Interlocked.Increment(ref threadNumber_) - 1);
		}
	}
}
