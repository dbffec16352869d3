// Stand-in for the maker's framework (kairo.unity.surface.TouchComponent), written from its callers.
// One touch area registered on a surface for one frame.
using kairo.unity.type;

namespace kairo.unity.surface
{
	public class TouchComponent
	{
		/// <summary>The kind of area the caller gave.</summary>
		public int id;

		/// <summary>The value the caller gave (a key code, or kind &lt;&lt; 16 | index).</summary>
		public int value;

		/// <summary>Where the area was painted (its top-left corner), in the surface's coordinates.</summary>
		public int paintX;

		public int paintY;

		/// <summary>The area as registered, in the surface's coordinates.</summary>
		public Rect rect;

		/// <summary>The options given, or null.</summary>
		public TouchOption option;

		internal TouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			this.id = id;
			this.value = value;
			paintX = x;
			paintY = y;
			rect = new Rect(x, y, w, h);
			this.option = option;
		}

		/// <summary>A key naming the area across frames: the id in the upper 32 bits, the value in the lower.</summary>
		public long GetKey()
		{
			return ((long) id << 32) | (uint) value;
		}

		/// <summary>The id part of a key made by GetKey.</summary>
		public static int GetId(long key)
		{
			return (int) (key >> 32);
		}

		/// <summary>Whether (x, y) is in the area grown by the option's margins.</summary>
		internal bool Contains(int x, int y)
		{
			int left = rect.X;
			int top = rect.Y;
			int right = rect.X + rect.Width;
			int bottom = rect.Y + rect.Height;
			if (option != null)
			{
				left -= option.marginLeft_;
				right += option.marginRight_;
				top -= option.marginTop_;
				bottom += option.marginBottom_;
			}
			return x >= left && x < right && y >= top && y < bottom;
		}
	}
}
