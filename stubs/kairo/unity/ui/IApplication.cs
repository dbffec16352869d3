// Stand-in for the maker's framework (kairo.unity.ui.IApplication), written from its callers.
// The running application on the host's screen, a 480x854 portrait phone (UnityEngine.Screen) showing the
// 240-pixel-wide game layout at a scale of 200 percent. The start class creates it once with the
// form manager; the frame thread is the thread that created it and then the one that runs
// Canvas.Tick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using kairo.unity.form;

namespace kairo.unity.ui
{
	public class IApplication
	{
		/// <summary>The width of the game layout in logical pixels.</summary>
		private const int LAYOUT_WIDTH = 240;

		private const string PACKAGE_NAME = "app.trade";

		private static volatile IApplication current_;

		private static volatile string retOfSrvProc_ = "";

		private readonly FormManagerBase formManager_;

		private readonly List<UiTask> uiTasks_ = new List<UiTask>();

		private volatile Thread frameThread_;

		private volatile bool finished_;

		/// <summary>A delegate waiting to run on the frame thread.</summary>
		private class UiTask
		{
			internal Action action_;

			internal readonly ManualResetEventSlim done_ = new ManualResetEventSlim(false);

			internal Exception error_;

			internal bool waited_;

			/// <summary>The waiting worker's wait (see UnityEngine.Player.WorkerWaitBegin).</summary>
			internal object wait_;
		}

		/// <summary>The application with its form manager; it becomes the current application.</summary>
		public IApplication(FormManagerBase formManager)
		{
			formManager_ = formManager;
			frameThread_ = Thread.CurrentThread;
			current_ = this;
		}

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		public FormManagerBase GetFormManager()
		{
			return formManager_;
		}

		/// <summary>The screen width in pixels.</summary>
		public int GetWidth()
		{
			return UnityEngine.Screen.width;
		}

		/// <summary>The screen height in pixels.</summary>
		public int GetHeight()
		{
			return UnityEngine.Screen.height;
		}

		/// <summary>Whether the application runs sideways (width and height swapped): never on this host.</summary>
		public bool IsSide()
		{
			return false;
		}

		/// <summary>The screen orientation index 0..3; the host is held upright (0).</summary>
		public int GetOrientation()
		{
			return 0;
		}

		/// <summary>
		/// The scale of the 240-pixel layout in percent: the screen width over 240 (200 on the host).
		/// The layout ratio (true) and the view's ratio (false) are the same on a portrait screen.
		/// </summary>
		public float GetScaleRatio(bool layout)
		{
			return GetWidth() * 100f / LAYOUT_WIDTH;
		}

		/// <summary>The screen in layout pixels: {x, y, width, height}.</summary>
		public int[] GetViewport()
		{
			float ratio = GetScaleRatio(true);
			return new int[] { 0, 0, (int) (GetWidth() * 100f / ratio), (int) (GetHeight() * 100f / ratio) };
		}

		public string GetPackageName()
		{
			return PACKAGE_NAME;
		}

		/// <summary>
		/// Runs action on the frame thread: at once when called there, otherwise at the next frame
		/// boundary. With wait the caller blocks until it has run (or the application has ended); an
		/// exception it throws is then thrown to the caller.
		/// </summary>
		public void RunOnUiThread(Action action, bool wait)
		{
			if (IsFrameThread())
			{
				action();
				return;
			}
			UiTask task = new UiTask();
			task.action_ = action;
			task.waited_ = wait;
			// The wait begins with the task queued, so no frame passes that does not see the task.
			lock (uiTasks_)
			{
				if (wait)
				{
					task.wait_ = UnityEngine.Player.WorkerWaitBegin();
				}
				uiTasks_.Add(task);
			}
			if (!wait)
			{
				return;
			}
			try
			{
				while (!task.done_.Wait(100))
				{
					if (finished_)
					{
						return;
					}
				}
			}
			finally
			{
				UnityEngine.Player.WorkerWaitEnd(task.wait_);
			}
			if (task.error_ != null)
			{
				throw new InvalidOperationException("RunOnUiThread: " + task.error_.Message, task.error_);
			}
		}

		/// <summary>
		/// A coroutine that posts the values of prm to url as the form fields p0, p1, ... and keeps the
		/// reply text for GetRetOfSrvProc ("" when the request fails).
		/// </summary>
		public IEnumerator DoProcOnSrv(string url, string[] prm)
		{
			StringBuilder body = new StringBuilder();
			if (prm != null)
			{
				for (int i = 0; i < prm.Length; i++)
				{
					if (i > 0)
					{
						body.Append('&');
					}
					body.Append('p').Append(i).Append('=').Append(Uri.EscapeDataString(prm[i] != null ? prm[i] : ""));
				}
			}
			string reply;
			try
			{
				byte[] data = kairo.unity.io.Http.Connect(url, Encoding.UTF8.GetBytes(body.ToString()), true);
				reply = data != null ? Encoding.UTF8.GetString(data) : "";
			}
			catch (Exception)
			{
				reply = "";
			}
			retOfSrvProc_ = reply;
			yield break;
		}

		/// <summary>The reply text of the last DoProcOnSrv; "" when it failed.</summary>
		public static string GetRetOfSrvProc()
		{
			return retOfSrvProc_;
		}

		/// <summary>Whether the application has ended.</summary>
		public bool IsFinished()
		{
			return finished_;
		}

		// ----------------------------------------------------------------- for the framework

		/// <summary>Ends the application.</summary>
		internal void End()
		{
			finished_ = true;
		}

		/// <summary>Whether the caller is on the frame thread (true before any application exists).</summary>
		internal static bool IsFrameThread()
		{
			IApplication app = current_;
			return app == null || app.frameThread_ == null || app.frameThread_ == Thread.CurrentThread;
		}

		/// <summary>The thread that runs Canvas.Tick is the frame thread.</summary>
		internal void SetFrameThread()
		{
			frameThread_ = Thread.CurrentThread;
		}

		/// <summary>Runs the delegates queued by RunOnUiThread (frame boundary).</summary>
		internal void RunUiTasks()
		{
			List<UiTask> tasks;
			lock (uiTasks_)
			{
				if (uiTasks_.Count == 0)
				{
					return;
				}
				tasks = new List<UiTask>(uiTasks_);
				uiTasks_.Clear();
			}
			foreach (UiTask task in tasks)
			{
				try
				{
					task.action_();
				}
				catch (Exception e)
				{
					task.error_ = e;
					if (!task.waited_)
					{
						Console.Error.WriteLine("Exception in a RunOnUiThread delegate: " + e);
					}
				}
				finally
				{
					UnityEngine.Player.WorkerWake(task.wait_);
					task.done_.Set();
				}
			}
		}
	}
}
