// Stand-in for the maker's framework (kairo.unity.type.Rect), written from its callers.
namespace kairo.unity.type
{
	/// <summary>
	/// A rectangle of whole pixels. A struct, so a static Rect field read before any write is an
	/// empty rectangle rather than null (SubForm.MainMenuRect).
	/// </summary>
	public struct Rect
	{
		public int X;

		public int Y;

		public int Width;

		public int Height;

		public Rect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}
