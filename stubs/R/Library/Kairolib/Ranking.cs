// Stand-in for the maker's framework, written from its callers: R.Library.Kairolib.Ranking.
// Its callers: system.form.RankingForm. The library's ranking-button picture, here a blank
// placeholder of the button's size.
using kairo.unity.ui;

namespace R.Library.Kairolib
{
	public static class Ranking
	{
		private const int WIDTH = 200;

		private const int HEIGHT = 80;

		private static Image image_;

		/// <summary>
		/// The sprite of a frame and layer: [1] picture 0, [2..5] source x, y, width, height,
		/// [6], [7] offset x, y; one frame, one layer, the whole picture at offset 0.
		/// </summary>
		public static int[] GetSprite(int frame, int layer)
		{
			return new int[] { 0, 0, 0, 0, WIDTH, HEIGHT, 0, 0 };
		}

		/// <summary>Draws the picture with its top left corner at (<paramref name="x"/>, <paramref name="y"/>).</summary>
		public static void Draw(Graphics g, int x, int y)
		{
			lock (typeof(Ranking))
			{
				if (image_ == null)
				{
					image_ = new Image(WIDTH, HEIGHT);
				}
			}
			g.DrawImage(image_, x, y);
		}
	}
}
