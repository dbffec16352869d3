// Stand-in for the maker's framework (kairo.unity.surface.SurfaceManagerBase), written from its callers.
// The surfaces of the screen, in drawing order. The canvas asks it to lay them out when it
// is installed and when the canvas size changes, and to draw them after the forms each frame.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceManagerBase
	{
		/// <summary>The surfaces, drawn in this order.</summary>
		protected internal List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();

		public SurfaceManagerBase()
		{
		}

		/// <summary>Lays the surfaces out; the base layout gives every surface the whole canvas.</summary>
		public virtual void AdjustSurfaceLayout()
		{
			Canvas canvas = Canvas.GetInstance();
			foreach (SurfaceBase s in surfaceList_)
			{
				s.SetLocation(0, 0);
				s.SetSize(canvas.GetWidth2(), canvas.GetHeight2());
			}
		}

		/// <summary>Draws every surface in order.</summary>
		public virtual void Draw(Graphics g)
		{
			foreach (SurfaceBase s in surfaceList_.ToArray())
			{
				g.ResetState();
				s.Draw(g);
			}
		}

		/// <summary>Outlines every registered touch area of every surface (a debugging aid).</summary>
		public virtual void DrawComponents(Graphics g)
		{
			foreach (SurfaceBase s in surfaceList_.ToArray())
			{
				g.ResetState();
				g.SetOrigin(s.GetX(), s.GetY());
				foreach (TouchComponent c in s.GetComponents())
				{
					g.DrawRect(c.rect.X, c.rect.Y, c.rect.Width, c.rect.Height);
				}
			}
		}

		/// <summary>Whether the screen is turning; the host screen never turns.</summary>
		public bool IsRotating()
		{
			return false;
		}
	}
}
