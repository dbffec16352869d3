// Stand-in for the maker's framework (kairo.unity.ui.Seb), written from its callers.
// A sprite animation of frames, each made of layers; a layer is a sprite int[8]
// {unused, imageIndex, sx, sy, sw, sh, dx, dy} (image index below 0 = nothing to draw) or absent.
// Drawing puts the part (sx, sy, sw, sh) of image imageIndex at (x + dx, y + dy) through Graphics.
namespace kairo.unity.ui
{
	public class Seb
	{
		/// <summary>A layer that draws nothing, given by GetSprites in place of an absent layer.</summary>
		private static readonly int[] EMPTY_SPRITE = { 0, -1, 0, 0, 0, 0, 0, 0 };

		/// <summary>[frame][layer] → sprite, or null where the layer is absent.</summary>
		private readonly int[][][] sprites_;

		private readonly int layers_;

		private int frame_;

		internal Seb(int[][][] sprites, int layers)
		{
			sprites_ = sprites;
			layers_ = layers;
		}

		/// <summary>Advances the current frame by one, back to 0 after the last.</summary>
		public void Frame()
		{
			if (sprites_.Length > 0)
			{
				frame_ = (frame_ + 1) % sprites_.Length;
			}
		}

		public int GetMaxFrame()
		{
			return sprites_.Length;
		}

		public int GetLayersNum()
		{
			return layers_;
		}

		/// <summary>The sprite of a layer in a frame, or null when that layer (or frame) does not exist.</summary>
		public int[] GetSprite(int frame, int layer)
		{
			if (frame < 0 || frame >= sprites_.Length || layer < 0 || layer >= layers_)
			{
				return null;
			}
			return sprites_[frame][layer];
		}

		/// <summary>
		/// One sprite per layer of the frame, in layer order; an absent layer is given as a sprite with
		/// image index -1, which callers skip. A frame that does not exist has no layers.
		/// </summary>
		public int[][] GetSprites(int frame)
		{
			if (frame < 0 || frame >= sprites_.Length)
			{
				return new int[0][];
			}
			int[][] list = new int[layers_][];
			for (int i = 0; i < layers_; i++)
			{
				list[i] = sprites_[frame][i] != null ? sprites_[frame][i] : EMPTY_SPRITE;
			}
			return list;
		}

		/// <summary>Draws every layer of the current frame.</summary>
		public void Draw(Graphics g, int x, int y, Image[] img)
		{
			DrawFrame(g, x, y, img, frame_, -1);
		}

		/// <summary>Draws one layer of the current frame, or all with layer -1.</summary>
		public void Draw(Graphics g, int x, int y, Image[] img, int layer)
		{
			DrawFrame(g, x, y, img, frame_, layer);
		}

		public void Draw(Graphics g, float x, float y, Image[] img)
		{
			DrawFrame(g, x, y, img, frame_, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] img, int layer)
		{
			DrawFrame(g, x, y, img, frame_, layer);
		}

		/// <summary>Draws every layer of the given frame.</summary>
		public void DrawFrame(Graphics g, int x, int y, Image[] img, int frame)
		{
			DrawFrame(g, x, y, img, frame, -1);
		}

		/// <summary>Draws one layer of the given frame, or all with layer -1. A frame that does not exist draws nothing.</summary>
		public void DrawFrame(Graphics g, int x, int y, Image[] img, int frame, int layer)
		{
			if (frame < 0 || frame >= sprites_.Length)
			{
				return;
			}
			for (int i = 0; i < layers_; i++)
			{
				int[] sp = sprites_[frame][i];
				if ((layer < 0 || layer == i) && sp != null && sp[1] >= 0)
				{
					g.DrawImage(img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5]);
				}
			}
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame)
		{
			DrawFrame(g, x, y, img, frame, -1);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame, int layer)
		{
			if (frame < 0 || frame >= sprites_.Length)
			{
				return;
			}
			for (int i = 0; i < layers_; i++)
			{
				int[] sp = sprites_[frame][i];
				if ((layer < 0 || layer == i) && sp != null && sp[1] >= 0)
				{
					g.DrawScaledImage(img[sp[1]], x + sp[6], y + sp[7], sp[4], sp[5], sp[2], sp[3], sp[4], sp[5]);
				}
			}
		}
	}
}
