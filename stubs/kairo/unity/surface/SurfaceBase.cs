// Stand-in for the maker's framework (kairo.unity.surface.SurfaceBase), written from its callers.
// A rectangle of the screen with a scale, that draws itself and takes touches. Touch areas are
// registered anew every frame while drawing (AddTouchComponent); the canvas clears them before each
// frame's drawing, so a touch is matched against the areas of the last frame drawn. When several
// areas overlap, the one registered last (drawn on top) takes the touch; an area whose option has
// flag 2 (a background: the whole screen of a talk, the rows of a list) yields to the others.
// A touch goes to OnTouchEvent with the area under the finger: on START and MOVE the area there (no
// event when there is none); on RELEASE the area there if it has the id of the area first touched,
// otherwise the area first touched (so the end of a drag reaches the dragged area).
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceBase
	{
		private readonly List<TouchComponent> components_ = new List<TouchComponent>();

		private int x_;

		private int y_;

		private int width_;

		private int height_;

		private float scaleRatio_ = 100f;

		private volatile bool touching_;

		/// <summary>The area the current touch started on (null when it started on none, or no touch is on).</summary>
		protected TouchComponent firstTouch_;

		public SurfaceBase()
		{
		}

		// ----------------------------------------------------------------- layout

		/// <summary>The scale of the surface's contents in percent.</summary>
		public float GetScaleRatio()
		{
			return scaleRatio_;
		}

		public void SetScaleRatio(float ratio)
		{
			scaleRatio_ = ratio;
		}

		public int GetX()
		{
			return x_;
		}

		public int GetY()
		{
			return y_;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetHeight(int height)
		{
			height_ = height;
		}

		public void SetLocation(int x, int y)
		{
			x_ = x;
			y_ = y;
		}

		// ----------------------------------------------------------------- touch

		/// <summary>Whether a finger is down on the surface.</summary>
		public bool IsTouch()
		{
			return touching_;
		}

		/// <summary>Registers a touch area for this frame, in the surface's coordinates.</summary>
		public void AddTouchComponent(int id, int x, int y, int w, int h, int value)
		{
			AddTouchComponent(id, x, y, w, h, value, null);
		}

		/// <summary>Registers a touch area with options (margins grow the area that takes touches).</summary>
		public void AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			if (FormManagerBase.coveredDraw_)
			{
				return;
			}
			lock (components_)
			{
				components_.Add(new TouchComponent(id, x, y, w, h, value, option));
			}
		}

		/// <summary>Whether a touch is on and started on an area of this id.</summary>
		public bool CheckFirstTouch(int id)
		{
			TouchComponent first = firstTouch_;
			return touching_ && first != null && first.id == id;
		}

		/// <summary>The area registered with this id and value, or null.</summary>
		public TouchComponent GetComponent(int id, int value)
		{
			lock (components_)
			{
				foreach (TouchComponent c in components_)
				{
					if (c.id == id && c.value == value)
					{
						return c;
					}
				}
			}
			return null;
		}

		/// <summary>Drops the areas registered so far in this frame.</summary>
		public void ClearTouchComponent()
		{
			lock (components_)
			{
				components_.Clear();
			}
		}

		/// <summary>Whether the host's touches go to this surface (the game view).</summary>
		public virtual bool IsGameSurface()
		{
			return false;
		}

		/// <summary>A touch on one of the surface's areas; the base surface does nothing with it.</summary>
		protected virtual void OnTouchEvent(TouchEvent e)
		{
		}

		/// <summary>Paints the surface (after the forms); the base surface paints nothing.</summary>
		public virtual void Draw(Graphics g)
		{
		}

		/// <summary>The screen turned: the touch in progress and the areas are dropped.</summary>
		public virtual void RotateClear()
		{
			touching_ = false;
			firstTouch_ = null;
			ClearTouchComponent();
		}

		// ----------------------------------------------------------------- for the framework

		/// <summary>The areas registered in the current frame, in registration order.</summary>
		internal List<TouchComponent> GetComponents()
		{
			lock (components_)
			{
				return new List<TouchComponent>(components_);
			}
		}

		/// <summary>Hands a host touch at (x, y), in the surface's coordinates, to OnTouchEvent (see the top of this file).</summary>
		internal void HandleTouch(int type, int x, int y)
		{
			TouchComponent hit = HitTest(x, y);
			if (type == TouchEvent.START)
			{
				touching_ = true;
				firstTouch_ = hit;
				if (hit != null)
				{
					OnTouchEvent(new TouchEvent(type, x, y, hit));
				}
				return;
			}
			if (!touching_)
			{
				return;
			}
			if (type == TouchEvent.RELEASE)
			{
				TouchComponent first = firstTouch_;
				TouchComponent target = hit != null && first != null && hit.id == first.id ? hit : first;
				touching_ = false;
				firstTouch_ = null;
				if (target != null)
				{
					OnTouchEvent(new TouchEvent(type, x, y, target));
				}
				return;
			}
			if (hit != null)
			{
				OnTouchEvent(new TouchEvent(type, x, y, hit));
			}
		}

		/// <summary>The area under (x, y), the last registered first, a background (flag 2) last, or null.</summary>
		internal TouchComponent HitTest(int x, int y)
		{
			TouchComponent background = null;
			lock (components_)
			{
				for (int i = components_.Count - 1; i >= 0; i--)
				{
					TouchComponent c = components_[i];
					if (!c.Contains(x, y))
					{
						continue;
					}
					if (c.option == null || (c.option.flags_ & 2) == 0)
					{
						return c;
					}
					background = background ?? c;
				}
			}
			return background;
		}
	}
}
