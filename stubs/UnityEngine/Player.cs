// Stand-in for the Unity player, the host program: it holds the program's entry point, creates the
// start class main.Main as Unity would, calls Awake and Start, then Update frame after frame, and
// takes the player's commands from standard input, one a line:
//   wait N            run N frames
//   key NAME          press a key for one frame: up down left right select soft1 soft2 back pound star 0..9
//   tap X Y           press and release at (X,Y) in game coordinates (two frames): on the surface
//                     with a touch area there (the house banner below the view), else the game view
//   drag X1 Y1 X2 Y2  press at (X1,Y1), move to (X2,Y2) in steps, release there (one frame a step)
//   answer N          the N-th button of the native dialog that is showing (or shows next; at the
//                     end of the input the frames go on until a reply given early is taken)
//   text [WORDS]      the text of the text-entry panel that is showing; `text` alone keeps its default
//   cancel            closes the pending panel or dialog unanswered
//   screen            prints the texts drawn in the last frame and the touch areas registered
//   quit              ends the program
// Unless TRADE_SERVER names a server, the player starts the game's server stand-in on its default
// address, http://127.0.0.1:18080/, reporting TRADE_SERVER_VERSION (default the app's own, 106) as
// the app's latest version.
// The host clock is the wall clock with frames paced at the form manager's target rate; with
// TRADE_FAST=1 the clock starts at a fixed instant, frames run back to back and the clock moves on
// by one frame's time per frame, and
// a frame waits until the game's worker threads (JThread) are sleeping, waiting or done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using kairo.unity.ui;

namespace UnityEngine
{
	public class Player
	{
		/// <summary>Where every stand-in prints.</summary>
		public static TextWriter Out = Console.Out;

		private static Player current_;

		private static long clock_;

		private static bool fast_;

		/// <summary>The player that started the current worker thread (JThread), or null.</summary>
		[ThreadStatic]
		private static Player owner_;

		/// <summary>The server stand-in the player started, one for the process.</summary>
		private static server.GameServer server_;

		private readonly TextReader in_;

		private readonly Queue<string> replies_ = new Queue<string>();

		/// <summary>This player's worker threads that are working, not sleeping or waiting.</summary>
		private int busyWorkers_;

		/// <summary>The wait of the worker that waits in TakeReply, or null.</summary>
		private object replyWaiter_;

		/// <summary>The host-clock times this player's sleeping workers wake at.</summary>
		private readonly List<long> sleepers_ = new List<long>();

		private Thread frameThread_;

		private MonoBehaviour main_;

		private bool quit_;

		private static readonly string[] KEY_NAMES = {
			"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "star", "pound",
			"", "", "", "", "left", "up", "right", "down", "select", "soft1", "soft2",
		};

		public Player(TextReader input, TextWriter output)
		{
			in_ = input;
			Out = output;
		}

		public static int Main(string[] args)
		{
			new Player(Console.In, Console.Out).Run();
			return 0;
		}

		/// <summary>The folder of the saves and settings: TRADE_DATA, or ./savedata.</summary>
		public static string DataFolder()
		{
			if (dataFolder_ == null)
			{
				string dir = Environment.GetEnvironmentVariable("TRADE_DATA");
				dataFolder_ = string.IsNullOrEmpty(dir) ? "savedata" : dir;
			}
			return dataFolder_;
		}

		/// <summary>The folder of the saves, read once from the setting.</summary>
		private static string dataFolder_;

		/// <summary>The host clock in milliseconds.</summary>
		public static long CurrentTimeMillis()
		{
			if (fast_)
			{
				return Interlocked.Read(ref clock_);
			}
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// A game worker thread (JThread) is about to start: it counts as working for the player that
		/// runs now until WorkerEnd. With TRADE_FAST=1 a frame starts only when none of the player's
		/// workers is working, so a script sees the same screens however fast the machine is.
		/// Returns the owner to hand to WorkerAttach on the new thread.
		/// </summary>
		public static object WorkerStart()
		{
			Player p = current_;
			if (p != null)
			{
				Interlocked.Increment(ref p.busyWorkers_);
			}
			return p;
		}

		/// <summary>The new worker thread takes the owner WorkerStart gave.</summary>
		public static void WorkerAttach(object owner)
		{
			owner_ = (Player) owner;
		}

		/// <summary>The worker thread ends.</summary>
		public static void WorkerEnd()
		{
			if (owner_ != null)
			{
				Interlocked.Decrement(ref owner_.busyWorkers_);
			}
		}

		/// <summary>
		/// The current thread begins a wait for the frame thread: a worker counts as not working until
		/// the frame thread wakes it (WorkerWake) or the wait ends (WorkerWaitEnd), whichever is first.
		/// </summary>
		public static object WorkerWaitBegin()
		{
			Player owner = owner_;
			if (owner != null)
			{
				Interlocked.Decrement(ref owner.busyWorkers_);
			}
			return new WaitToken(owner);
		}

		/// <summary>
		/// The frame thread has done what a waiting worker waits for: the worker counts as working
		/// again from now, so no frame starts before it has gone on.
		/// </summary>
		public static void WorkerWake(object token)
		{
			WaitToken t = (WaitToken) token;
			if (t != null && t.owner_ != null && Interlocked.Exchange(ref t.woken_, 1) == 0)
			{
				Interlocked.Increment(ref t.owner_.busyWorkers_);
			}
		}

		public static void WorkerWaitEnd(object token)
		{
			WorkerWake(token);
		}

		private class WaitToken
		{
			internal readonly Player owner_;

			internal int woken_;

			internal WaitToken(Player owner)
			{
				owner_ = owner;
			}
		}

		/// <summary>
		/// Sleeps on the host clock. With TRADE_FAST=1 the frame thread's sleep moves the clock on, and
		/// a worker waits, not working, until the frames have moved the clock that far.
		/// </summary>
		public static void Sleep(long millis)
		{
			Player p = current_;
			if (fast_ && p != null && Thread.CurrentThread == p.frameThread_)
			{
				Interlocked.Add(ref clock_, millis);
				return;
			}
			Player owner = owner_;
			if (!fast_ || owner == null || owner != p || p.quit_)
			{
				Thread.Sleep((int) Math.Min(millis, int.MaxValue));
				return;
			}
			long until = CurrentTimeMillis() + millis;
			// The wake-up time is known to the frames: none starts past it until this thread is up.
			lock (owner.sleepers_)
			{
				owner.sleepers_.Add(until);
			}
			Interlocked.Decrement(ref owner.busyWorkers_);
			// Once the player has ended no frame moves the clock, so the rest is slept for real.
			while (CurrentTimeMillis() < until && !owner.quit_)
			{
				Thread.Sleep(1);
			}
			if (owner.quit_)
			{
				Thread.Sleep((int) Math.Max(0, Math.Min(until - CurrentTimeMillis(), int.MaxValue)));
			}
			Interlocked.Increment(ref owner.busyWorkers_);
			lock (owner.sleepers_)
			{
				owner.sleepers_.Remove(until);
			}
		}

		/// <summary>Whether one of this player's workers is working, or due to wake from a sleep.</summary>
		private bool WorkersBusy()
		{
			// The sleepers first: a worker that wakes counts as working before it leaves them.
			long now = CurrentTimeMillis();
			lock (sleepers_)
			{
				foreach (long until in sleepers_)
				{
					if (until <= now)
					{
						return true;
					}
				}
			}
			return Interlocked.CompareExchange(ref busyWorkers_, 0, 0) > 0;
		}

		/// <summary>
		/// Starts the program and plays the commands until `quit`, the end of the input or the end of the program.
		/// </summary>
		public void Run()
		{
			current_ = this;
			fast_ = Environment.GetEnvironmentVariable("TRADE_FAST") == "1";
			// The fast clock starts at the same instant every run (2026-01-01 00:00 UTC), so runs
			// of a script are alike.
			clock_ = 1767225600000L;
			frameThread_ = Thread.CurrentThread;
			StartServer();
			main_ = new main.Main();
			Call("Awake");
			Call("Start");
			string line;
			while (!quit_ && !Finished() && (line = in_.ReadLine()) != null)
			{
				Command(line.Trim());
			}
			// A reply given before its dialog or panel showed waits for it: at the end of the input
			// the frames go on until it is taken (or 30 seconds have passed).
			long until = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 30000;
			while (!quit_ && !Finished() && PendingReplies() > 0 && DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < until)
			{
				Frame();
			}
			lock (replies_)
			{
				quit_ = true;
				Monitor.PulseAll(replies_);
			}
			if (server_ != null)
			{
				server_.Stop();
				server_ = null;
			}
			Out.Flush();
		}

		/// <summary>
		/// Starts the server stand-in on the default address, serving the data next to the program
		/// and reporting TRADE_SERVER_VERSION (default the app's own version, 106) as the latest.
		/// </summary>
		private static void StartServer()
		{
			if (server_ != null || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TRADE_SERVER")))
			{
				return;
			}
			try
			{
				string version = Environment.GetEnvironmentVariable("TRADE_SERVER_VERSION");
				server_ = new server.GameServer(18080, Path.Combine(AppContext.BaseDirectory, "data"), string.IsNullOrEmpty(version) ? 106 : int.Parse(version));
			}
			catch (System.Net.HttpListenerException e)
			{
				Out.WriteLine("(the server stand-in could not start: " + e.Message + ")");
			}
		}

		/// <summary>
		/// Blocks until the player's next reply command (answer, text or cancel) and returns it as typed.
		/// On the frame thread the reply is read from the input here; on another thread it waits for
		/// the frame thread to read it. Returns "cancel" once the input has ended.
		/// </summary>
		public static string TakeReply()
		{
			Player p = current_;
			// A worker of a player that has ended gets no reply.
			if (p == null || (owner_ != null && owner_ != p))
			{
				return "cancel";
			}
			Out.Flush();
			if (Thread.CurrentThread == p.frameThread_)
			{
				lock (p.replies_)
				{
					if (p.replies_.Count > 0)
					{
						return p.replies_.Dequeue();
					}
				}
				string line;
				while (!p.quit_ && (line = p.in_.ReadLine()) != null)
				{
					line = line.Trim();
					if (IsReply(line))
					{
						return line;
					}
					if (line == "screen")
					{
						Canvas.GetInstance().PrintScreen(Out);
					}
					else if (line == "quit")
					{
						p.quit_ = true;
					}
					else if (line.Length > 0)
					{
						Out.WriteLine("(waiting for answer, text or cancel: `" + line + "` skipped)");
					}
				}
				p.quit_ = true;
				return "cancel";
			}
			object token = null;
			try
			{
				lock (p.replies_)
				{
					token = WorkerWaitBegin();
					p.replyWaiter_ = token;
					while (p.replies_.Count == 0 && !p.quit_)
					{
						Monitor.Wait(p.replies_);
					}
					p.replyWaiter_ = null;
					return p.replies_.Count > 0 ? p.replies_.Dequeue() : "cancel";
				}
			}
			finally
			{
				WorkerWaitEnd(token);
			}
		}

		private int PendingReplies()
		{
			lock (replies_)
			{
				return replies_.Count;
			}
		}

		private static bool IsReply(string line)
		{
			return line.StartsWith("answer ") || line == "text" || line.StartsWith("text ") || line == "cancel";
		}

		private void Command(string line)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
			{
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			try
			{
				switch (w[0])
				{
				case "wait":
					for (int i = int.Parse(w[1]); i > 0 && !Finished(); i--)
					{
						Frame();
					}
					break;
				case "key":
					if (w[1] == "back")
					{
						canvas.HostBack();
					}
					else
					{
						int bit = Array.IndexOf(KEY_NAMES, w[1]);
						if (bit < 0)
						{
							throw new ArgumentException("no key " + w[1]);
						}
						canvas.HostKey(1 << bit);
					}
					Frame();
					break;
				case "tap":
					Touch(0, int.Parse(w[1]), int.Parse(w[2]));
					Touch(5, int.Parse(w[1]), int.Parse(w[2]));
					break;
				case "drag":
					int x1 = int.Parse(w[1]), y1 = int.Parse(w[2]), x2 = int.Parse(w[3]), y2 = int.Parse(w[4]);
					Touch(0, x1, y1);
					for (int i = 1; i <= 4; i++)
					{
						Touch(1, x1 + (x2 - x1) * i / 4, y1 + (y2 - y1) * i / 4);
					}
					Touch(5, x2, y2);
					break;
				case "answer":
				case "text":
				case "cancel":
					lock (replies_)
					{
						replies_.Enqueue(line);
						WorkerWake(replyWaiter_);
						Monitor.PulseAll(replies_);
					}
					break;
				case "screen":
					canvas.PrintScreen(Out);
					break;
				case "quit":
					quit_ = true;
					break;
				default:
					Out.WriteLine("(unknown command `" + line + "`)");
					break;
				}
			}
			catch (FormatException)
			{
				Out.WriteLine("(bad command `" + line + "`)");
			}
			catch (IndexOutOfRangeException)
			{
				Out.WriteLine("(bad command `" + line + "`)");
			}
			catch (ArgumentException e)
			{
				Out.WriteLine("(" + e.Message + ")");
			}
			Out.Flush();
		}

		private void Touch(int type, int x, int y)
		{
			Canvas.GetInstance().HostTouch(type, x, y);
			Frame();
		}

		/// <summary>One frame: Update of the start class, its coroutines, then the clock.</summary>
		private void Frame()
		{
			if (Finished())
			{
				return;
			}
			long start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			while (fast_ && WorkersBusy() && DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < start + 30000)
			{
				Thread.Sleep(1);
			}
			Call("Update");
			MonoBehaviour.StepCoroutines();
			int fps = 20;
			IApplication app = IApplication.GetCurrentApp();
			if (app != null && app.GetFormManager() != null)
			{
				fps = app.GetFormManager().GetTargetFps();
			}
			long frameMs = 1000 / Math.Max(1, fps);
			if (fast_)
			{
				Interlocked.Add(ref clock_, frameMs);
				return;
			}
			long rest = start + frameMs - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			if (rest > 0)
			{
				Thread.Sleep((int) rest);
			}
		}

		private bool Finished()
		{
			IApplication app = IApplication.GetCurrentApp();
			if (app != null && app.IsFinished())
			{
				if (!quit_)
				{
					Out.WriteLine("(the program has ended)");
					quit_ = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>Calls a message method of the start class the way Unity does, whatever its access.</summary>
		private void Call(string name)
		{
			MethodInfo m = main_.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
			{
				return;
			}
			// Like Unity, an exception thrown by a message method is logged and the next frame runs.
			try
			{
				m.Invoke(main_, null);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}
}
