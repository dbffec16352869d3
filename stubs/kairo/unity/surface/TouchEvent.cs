// Stand-in for the maker's framework (kairo.unity.surface.TouchEvent), written from its callers.
// A touch handed to a surface with the area it concerns.
namespace kairo.unity.surface
{
	public class TouchEvent
	{
		/// <summary>The finger goes down.</summary>
		public const int START = 0;

		/// <summary>The finger moves while down.</summary>
		public const int MOVE = 1;

		/// <summary>The finger is lifted (the end of a tap or of a drag).</summary>
		public const int RELEASE = 5;

		/// <summary>START, MOVE or RELEASE.</summary>
		public int type;

		/// <summary>Where the finger is, in the surface's coordinates (game coordinates on the game view).</summary>
		public int x;

		public int y;

		/// <summary>The area the touch concerns.</summary>
		public TouchComponent component;

		public TouchEvent(int type, int x, int y, TouchComponent component)
		{
			this.type = type;
			this.x = x;
			this.y = y;
			this.component = component;
		}
	}
}
