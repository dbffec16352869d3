// Stand-in for the maker's framework (kairo.unity.surface.TouchOption), written from its callers.
// The options of a touch area, built fluently. It only stores what is set; the fields are public so
// that the game view can act on them. The surface itself applies the margins when it looks for the
// area under a touch.
namespace kairo.unity.surface
{
	public class TouchOption
	{
		/// <summary>Flags given to Create(int) and added by Flag.</summary>
		public int flags_;

		/// <summary>The scroll bar of Create(int[]): {total rows, visible rows[, selection kind]}, or null.</summary>
		public int[] scroll_;

		/// <summary>Whether the area is dragged (Drag).</summary>
		public bool drag_;

		/// <summary>Pixels added to the area on each side (negative values shrink it).</summary>
		public int marginLeft_;

		public int marginRight_;

		public int marginTop_;

		public int marginBottom_;

		/// <summary>The key mask a tap on the area presses instead of the default, or 0.</summary>
		public int keys_;

		private TouchOption()
		{
		}

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flags)
		{
			TouchOption o = new TouchOption();
			o.flags_ = flags;
			return o;
		}

		/// <summary>A scroll bar: {total rows, visible rows[, selection kind]}.</summary>
		public static TouchOption Create(int[] scroll)
		{
			TouchOption o = new TouchOption();
			o.scroll_ = scroll;
			return o;
		}

		/// <summary>A dragged area moving by (x, y) steps.</summary>
		public static TouchOption Drag(int x, int y)
		{
			TouchOption o = new TouchOption();
			o.drag_ = true;
			return o;
		}

		/// <summary>Grows the area by left, right, top and bottom pixels.</summary>
		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			marginLeft_ = left;
			marginRight_ = right;
			marginTop_ = top;
			marginBottom_ = bottom;
			return this;
		}

		/// <summary>Adds flags.</summary>
		public TouchOption Flag(int flags)
		{
			flags_ |= flags;
			return this;
		}

		/// <summary>The key mask a tap presses.</summary>
		public TouchOption Keys(int keys)
		{
			keys_ = keys;
			return this;
		}
	}
}
