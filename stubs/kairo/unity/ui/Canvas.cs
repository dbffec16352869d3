// Stand-in for the maker's framework (kairo.unity.ui.Canvas), written from its callers.
// It is the screen, its keys and its frame. The player (UnityEngine.Player)
// feeds it keys, the back key and touches (HostKey, HostBack, HostTouch) and runs one frame per Tick:
//   1. the frame boundary: delegates queued by RunOnUiThread, then form stack changes queued by
//      other threads;
//   2. the surface layout, when the surface manager was installed or the canvas size changed (once
//      there is a form to show);
//   3. the back key: the form manager's DoTerminationDialog, which may end the application;
//   4. the touches since the last frame, matched against the touch areas of the last frame drawn.
//      A touch is in game coordinates (the game view's); a press goes to the last surface that has
//      an area under it (in that surface's own coordinates), else to the game view, and the rest of
//      that touch goes to the same surface;
//   5. the keys: every key pressed since the last frame (HostKey, KeyClick) is down in this frame
//      and up in the next;
//   6. the form manager's update, then a fresh Graphics for the form manager's draw and the
//      surfaces' Draw and DrawComponents; that Graphics is kept as the last frame for PrintScreen;
//   7. the application ends when its last form is gone.
// There is no status bar and no ad; the canvas is the whole screen of the application.
using System.Collections.Generic;
using System.IO;
using kairo.unity.form;
using kairo.unity.surface;

namespace kairo.unity.ui
{
	public class Canvas
	{
		private static Canvas instance_;

		private static readonly object instanceLock_ = new object();

		private readonly object lock_ = new object();

		/// <summary>Keys pressed by the host since the last frame.</summary>
		private int hostKeys_;

		/// <summary>Keys injected by KeyClick since the last frame.</summary>
		private int clickKeys_;

		/// <summary>Keys that went down in this frame, and keys down in this frame.</summary>
		private int pulse_;

		private int state_;

		/// <summary>For each key bit, the number of frames it has been down in a row.</summary>
		private readonly int[] held_ = new int[32];

		private int repeatInterval_ = 10;

		private int doubleInterval_ = 4;

		private bool back_;

		private readonly List<int[]> touches_ = new List<int[]>();

		private SurfaceManagerBase surfaceManager_;

		private bool layoutPending_;

		private int layoutWidth_ = -1;

		private int layoutHeight_ = -1;

		/// <summary>Soft-key labels as set, and as shown since the last UpdateSoftLabel.</summary>
		private readonly string[] softLabels_ = new string[4];

		private readonly string[] shownSoftLabels_ = new string[4];

		private bool fullscreen_;

		private bririlin.unity.ad.AdMobView adMobView_;

		private Graphics lastFrame_;

		/// <summary>The surface the current touch went to.</summary>
		private SurfaceBase touched_;

		/// <summary>The application of the last frame; a new one gets its surfaces laid out anew.</summary>
		private IApplication app_;

		private Canvas()
		{
		}

		public static Canvas GetInstance()
		{
			lock (instanceLock_)
			{
				if (instance_ == null)
				{
					instance_ = new Canvas();
				}
				return instance_;
			}
		}

		// ----------------------------------------------------------------- host hooks

		/// <summary>Runs one frame (see the top of this file).</summary>
		public void Tick()
		{
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase fm = app != null ? app.GetFormManager() : null;
			if (app != null)
			{
				if (app.IsFinished())
				{
					return;
				}
				app.SetFrameThread();
				if (app != app_)
				{
					app_ = app;
					layoutPending_ = true;
				}
				app.RunUiTasks();
			}
			if (fm != null)
			{
				fm.ApplyPending();
			}
			Layout(fm);

			bool back;
			List<int[]> touches;
			lock (lock_)
			{
				back = back_;
				back_ = false;
				touches = new List<int[]>(touches_);
				touches_.Clear();
			}
			if (back && fm != null && fm.AskTermination())
			{
				fm.RemoveAllForms();
				app.End();
				return;
			}
			foreach (int[] t in touches)
			{
				if (t[0] == TouchEvent.START)
				{
					touched_ = SurfaceAt(t[1], t[2]);
				}
				if (touched_ != null)
				{
					int[] p = ToSurface(touched_, t[1], t[2]);
					touched_.HandleTouch(t[0], p[0], p[1]);
				}
			}

			lock (lock_)
			{
				int pressed = hostKeys_ | clickKeys_;
				hostKeys_ = 0;
				clickKeys_ = 0;
				for (int b = 0; b < 32; b++)
				{
					held_[b] = (pressed & (1 << b)) == 0 ? 0 : ((state_ & (1 << b)) != 0 ? held_[b] + 1 : 0);
				}
				pulse_ = pressed;
				state_ = pressed;
			}

			if (fm != null)
			{
				fm.RunUpdate();
			}

			Graphics g = new Graphics();
			SurfaceManagerBase sm = surfaceManager_;
			if (sm != null)
			{
				foreach (SurfaceBase s in sm.surfaceList_.ToArray())
				{
					s.ClearTouchComponent();
				}
			}
			if (fm != null)
			{
				fm.RunDraw(g);
			}
			if (sm != null)
			{
				g.ResetState();
				sm.Draw(g);
				g.ResetState();
				sm.DrawComponents(g);
			}
			lastFrame_ = g;

			if (app != null && fm != null && fm.IsEmptied())
			{
				app.End();
			}
		}

		/// <summary>A key press from the host (DoJa key mask): down in the next frame, up after.</summary>
		public void HostKey(int mask)
		{
			lock (lock_)
			{
				hostKeys_ |= mask;
			}
		}

		/// <summary>The back key: the next frame asks the form manager's DoTerminationDialog.</summary>
		public void HostBack()
		{
			lock (lock_)
			{
				back_ = true;
			}
		}

		/// <summary>A touch in game coordinates (type 0 press, 1 move, 5 release), handed to the game surface at the next frame.</summary>
		public void HostTouch(int type, int x, int y)
		{
			lock (lock_)
			{
				touches_.Add(new int[] { type, x, y });
			}
		}

		/// <summary>
		/// Prints the last frame: each text with its absolute position, top to bottom then left to
		/// right, as "  (x,y) text"; then, for each surface that has touch areas, a line
		/// "  surface NAME" (its class: GameView, GameBanner, ...) and its areas as
		/// "  touch id=I value=V rect=x,y,w,h" in game coordinates, those a tap takes.
		/// </summary>
		public void PrintScreen(TextWriter w)
		{
			Graphics g = lastFrame_;
			if (g != null)
			{
				foreach (Graphics.TextRecord r in g.GetTexts())
				{
					w.WriteLine("  (" + r.x_ + "," + r.y_ + ") " + r.text_.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' '));
				}
			}
			SurfaceManagerBase sm = surfaceManager_;
			if (sm != null)
			{
				foreach (SurfaceBase s in sm.surfaceList_.ToArray())
				{
					List<TouchComponent> areas = s.GetComponents();
					if (areas.Count > 0)
					{
						w.WriteLine("  surface " + s.GetType().Name);
					}
					foreach (TouchComponent c in areas)
					{
						int[] a = FromSurface(s, c.rect.X, c.rect.Y);
						int[] b = FromSurface(s, c.rect.X + c.rect.Width, c.rect.Y + c.rect.Height);
						w.WriteLine("  touch id=" + c.id + " value=" + c.value + " rect=" + a[0] + "," + a[1] + "," + (b[0] - a[0]) + "," + (b[1] - a[1]));
					}
				}
			}
			w.Flush();
		}

		// ----------------------------------------------------------------- keys

		/// <summary>Whether a key of mask went down in this frame.</summary>
		public bool CheckKeyPulse(int mask)
		{
			lock (lock_)
			{
				return (pulse_ & mask) != 0;
			}
		}

		/// <summary>Whether a key of mask went down in this frame, or has been held longer than the repeat interval.</summary>
		public bool CheckKeyRepeat(int mask)
		{
			lock (lock_)
			{
				if ((pulse_ & mask) != 0)
				{
					return true;
				}
				for (int b = 0; b < 32; b++)
				{
					if ((mask & (1 << b)) != 0 && held_[b] >= repeatInterval_)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>Whether a key of mask is down in this frame.</summary>
		public bool CheckKeyState(int mask)
		{
			lock (lock_)
			{
				return (state_ & mask) != 0;
			}
		}

		/// <summary>The keys down in this frame.</summary>
		public int GetKeypadState()
		{
			lock (lock_)
			{
				return state_;
			}
		}

		/// <summary>Presses the keys of mask for the next key check (they are down in the next frame that has not read its keys yet).</summary>
		public void KeyClick(int mask)
		{
			lock (lock_)
			{
				clickKeys_ |= mask;
			}
		}

		/// <summary>Frames a key is held before CheckKeyRepeat repeats it.</summary>
		public void SetKeyRepeatInterval(int frames)
		{
			lock (lock_)
			{
				repeatInterval_ = frames > 0 ? frames : 1;
			}
		}

		/// <summary>Frames within which two presses make a double press.</summary>
		public void SetKeyDoubleInterval(int frames)
		{
			lock (lock_)
			{
				doubleInterval_ = frames;
			}
		}

		// ----------------------------------------------------------------- soft keys, status bar, size

		/// <summary>Sets the labels of the soft keys (soft1, soft2 and two more); UpdateSoftLabel shows them.</summary>
		public void SetSoftLabel(string soft1, string soft2, string soft3, string soft4)
		{
			lock (lock_)
			{
				softLabels_[0] = soft1;
				softLabels_[1] = soft2;
				softLabels_[2] = soft3;
				softLabels_[3] = soft4;
			}
		}

		/// <summary>Shows the labels last set.</summary>
		public void UpdateSoftLabel()
		{
			lock (lock_)
			{
				System.Array.Copy(softLabels_, shownSoftLabels_, softLabels_.Length);
			}
		}

		/// <summary>The label shown on soft key index (0 = soft1, 1 = soft2), or null.</summary>
		public string GetSoftLabel(int index)
		{
			lock (lock_)
			{
				return shownSoftLabels_[index];
			}
		}

		/// <summary>Whether the status bar height is known (always: the host has none).</summary>
		public bool IsGetStatusBarHeight()
		{
			return true;
		}

		/// <summary>The status bar height in pixels: the host has no status bar.</summary>
		public int GetStatusBarHeight()
		{
			return 0;
		}

		public bool IsGetStatusBarPosition()
		{
			return true;
		}

		/// <summary>Where the status bar is (0, the top; it has no height).</summary>
		public int GetStatusBarPosition()
		{
			return 0;
		}

		/// <summary>The canvas width in pixels: the application's screen.</summary>
		public int GetWidth2()
		{
			IApplication app = IApplication.GetCurrentApp();
			return app != null ? app.GetWidth() : UnityEngine.Screen.width;
		}

		/// <summary>The canvas height in pixels: the application's screen (there is no status bar to leave out).</summary>
		public int GetHeight2()
		{
			IApplication app = IApplication.GetCurrentApp();
			return app != null ? app.GetHeight() : UnityEngine.Screen.height;
		}

		public bool IsFullscreen()
		{
			return fullscreen_;
		}

		public void Fullscreen(bool fullscreen)
		{
			fullscreen_ = fullscreen;
		}

		// ----------------------------------------------------------------- outside the game

		/// <summary>Opens url in a browser: prints it to the player's output.</summary>
		public static void OpenBrowser(string url)
		{
			UnityEngine.Player.Out.WriteLine("[browser] " + url);
		}

		/// <summary>Goes to the app store to update the application, which ends it: prints where it would go.</summary>
		public static void VersionUp(string url)
		{
			UnityEngine.Player.Out.WriteLine("[version up] " + (url != null ? url : "the app store page of " + PackageName()));
			IApplication app = IApplication.GetCurrentApp();
			if (app != null)
			{
				app.End();
			}
		}

		// ----------------------------------------------------------------- surfaces and ads

		/// <summary>Installs the surface manager; the surfaces are laid out at the next frame that has a form to show.</summary>
		public void SetSurfaceManager(SurfaceManagerBase manager)
		{
			surfaceManager_ = manager;
			layoutPending_ = true;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return surfaceManager_;
		}

		/// <summary>Applies the ad setting: this host shows no ad, so the ad view is removed.</summary>
		public void UpdateAdMobView()
		{
			adMobView_ = null;
		}

		/// <summary>The ad view, or null when no ad is shown (always, on this host).</summary>
		public bririlin.unity.ad.AdMobView GetAdMobView()
		{
			return adMobView_;
		}

		// ----------------------------------------------------------------- internals

		private void Layout(FormManagerBase fm)
		{
			SurfaceManagerBase sm = surfaceManager_;
			if (sm == null || fm == null || fm.GetFormsNum() == 0)
			{
				return;
			}
			int w = GetWidth2();
			int h = GetHeight2();
			if (!layoutPending_ && w == layoutWidth_ && h == layoutHeight_)
			{
				return;
			}
			layoutPending_ = false;
			layoutWidth_ = w;
			layoutHeight_ = h;
			sm.AdjustSurfaceLayout();
		}

		/// <summary>The surface a press at (x, y) in game coordinates goes to (see the top of this file).</summary>
		private SurfaceBase SurfaceAt(int x, int y)
		{
			SurfaceManagerBase sm = surfaceManager_;
			if (sm == null)
			{
				return null;
			}
			List<SurfaceBase> list = new List<SurfaceBase>(sm.surfaceList_.ToArray());
			for (int i = list.Count - 1; i >= 0; i--)
			{
				int[] p = ToSurface(list[i], x, y);
				if (list[i].HitTest(p[0], p[1]) != null)
				{
					return list[i];
				}
			}
			return GetGameSurface();
		}

		/// <summary>A point in game coordinates in the coordinates of surface s (the game view's are the same).</summary>
		private int[] ToSurface(SurfaceBase s, int x, int y)
		{
			SurfaceBase game = GetGameSurface();
			if (s == game)
			{
				return new int[] { x, y };
			}
			float scale = game.GetScaleRatio() / 100f;
			return new int[] { (int) (game.GetX() + x * scale) - s.GetX(), (int) (game.GetY() + y * scale) - s.GetY() };
		}

		/// <summary>A point of surface s in game coordinates.</summary>
		private int[] FromSurface(SurfaceBase s, int x, int y)
		{
			SurfaceBase game = GetGameSurface();
			if (s == game)
			{
				return new int[] { x, y };
			}
			float scale = game.GetScaleRatio() / 100f;
			return new int[] { (int) ((s.GetX() + x - game.GetX()) / scale), (int) ((s.GetY() + y - game.GetY()) / scale) };
		}

		private SurfaceBase GetGameSurface()
		{
			SurfaceManagerBase sm = surfaceManager_;
			if (sm == null)
			{
				return null;
			}
			foreach (SurfaceBase s in sm.surfaceList_.ToArray())
			{
				if (s.IsGameSurface())
				{
					return s;
				}
			}
			return null;
		}

		private static string PackageName()
		{
			IApplication app = IApplication.GetCurrentApp();
			return app != null ? app.GetPackageName() : "the application";
		}
	}
}
