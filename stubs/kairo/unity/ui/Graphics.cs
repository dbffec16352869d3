// Stand-in for the maker's framework (kairo.unity.ui.Graphics), written from its callers.
// A renderer that paints nothing. It keeps the drawing state (origin, clip, colour, font, render and blend
// modes, matrices) and records every text drawn with its absolute position, which
// Canvas.PrintScreen lists. Images and shapes change nothing visible; they are only counted.
using System;
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Graphics
	{
		/// <summary>One text drawn in the frame: its top-left corner in absolute coordinates.</summary>
		internal class TextRecord
		{
			internal int x_;

			internal int y_;

			internal int color_;

			internal string text_;

			internal int order_;
		}

		private const int ANCHOR_HCENTER = 2;

		private const int ANCHOR_RIGHT = 4;

		private const int ANCHOR_VCENTER = 32;

		private const int ANCHOR_BOTTOM = 64;

		private static volatile bool autoTextLayout_;

		private static int outlineQuality_;

		private readonly List<TextRecord> texts_ = new List<TextRecord>();

		private readonly Stack<int[]> origins_ = new Stack<int[]>();

		private readonly Stack<int[]> clips_ = new Stack<int[]>();

		private readonly Stack<int[]> renderModes_ = new Stack<int[]>();

		private readonly Stack<int[]> blendModes_ = new Stack<int[]>();

		private readonly Stack<float[]> matrices_ = new Stack<float[]>();

		private int originX_;

		private int originY_;

		/// <summary>The clip in absolute coordinates {x, y, w, h}, or null for none.</summary>
		private int[] clip_;

		private int color_;

		private Font font_;

		private int renderMode_;

		private int renderSrc_;

		private int renderDst_;

		private float scaleX_;

		private float scaleY_;

		private int paintCount_;

		internal Graphics()
		{
			ResetState();
		}

		/// <summary>A colour value from red, green and blue (0..255 each).</summary>
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		/// <summary>
		/// Turns markup in DrawString texts on or off: while on, a text with TextLayout markup
		/// (&lt;br&gt;, &lt;co=…&gt;, &lt;po=…&gt;, line feeds) is laid out like a TextLayout without a box.
		/// </summary>
		public static void SetAutoTextLayout(bool enable)
		{
			autoTextLayout_ = enable;
		}

		/// <summary>The quality of outlined (bold) text; the title screen sets 1.</summary>
		public static void SetOutlineQuality(int quality)
		{
			outlineQuality_ = quality;
		}

		// ----------------------------------------------------------------- origin

		/// <summary>Moves the origin to (x, y) in absolute coordinates.</summary>
		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		/// <summary>
		/// Saves the origin and sets a new one: (x, y) added to the current origin when relative,
		/// otherwise absolute (PushOrigin(0, 0, false) draws in screen coordinates).
		/// </summary>
		public void PushOrigin(int x, int y, bool relative)
		{
			origins_.Push(new int[] { originX_, originY_ });
			if (relative)
			{
				originX_ += x;
				originY_ += y;
			}
			else
			{
				originX_ = x;
				originY_ = y;
			}
		}

		/// <summary>Restores the origin saved by the matching PushOrigin.</summary>
		public void PopOrigin()
		{
			if (origins_.Count > 0)
			{
				int[] o = origins_.Pop();
				originX_ = o[0];
				originY_ = o[1];
			}
		}

		// ----------------------------------------------------------------- clip

		/// <summary>Sets the clip to a rectangle given relative to the origin, replacing the old one.</summary>
		public void SetClip(int x, int y, int w, int h)
		{
			clip_ = new int[] { originX_ + x, originY_ + y, Math.Max(0, w), Math.Max(0, h) };
		}

		/// <summary>Removes the clip.</summary>
		public void ClearClip()
		{
			clip_ = null;
		}

		/// <summary>
		/// Saves the clip and sets a rectangle relative to the origin; when intersect is true the new
		/// clip is its overlap with the current one.
		/// </summary>
		public void ClipRect(int x, int y, int w, int h, bool intersect)
		{
			clips_.Push(clip_);
			int[] rect = new int[] { originX_ + x, originY_ + y, Math.Max(0, w), Math.Max(0, h) };
			if (intersect && clip_ != null)
			{
				int left = Math.Max(rect[0], clip_[0]);
				int top = Math.Max(rect[1], clip_[1]);
				int right = Math.Min(rect[0] + rect[2], clip_[0] + clip_[2]);
				int bottom = Math.Min(rect[1] + rect[3], clip_[1] + clip_[3]);
				rect = new int[] { left, top, Math.Max(0, right - left), Math.Max(0, bottom - top) };
			}
			clip_ = rect;
		}

		/// <summary>Restores the clip saved by the matching ClipRect.</summary>
		public void PopClip()
		{
			if (clips_.Count > 0)
			{
				clip_ = clips_.Pop();
			}
		}

		// ----------------------------------------------------------------- colour, font, modes

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		/// <summary>The given font, or the current font when font is null.</summary>
		public Font GetFont(Font font)
		{
			return font != null ? font : font_;
		}

		/// <summary>Mode 0 draws normally; mode 1 blends with source and destination weights src and dst.</summary>
		public void SetRenderMode(int mode, int src, int dst)
		{
			renderMode_ = mode;
			renderSrc_ = src;
			renderDst_ = dst;
		}

		/// <summary>Back to normal drawing.</summary>
		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 0);
		}

		public void PushRenderMode(int mode, int src, int dst)
		{
			renderModes_.Push(new int[] { renderMode_, renderSrc_, renderDst_ });
			SetRenderMode(mode, src, dst);
		}

		public void PopRenderMode()
		{
			if (renderModes_.Count > 0)
			{
				int[] m = renderModes_.Pop();
				SetRenderMode(m[0], m[1], m[2]);
			}
		}

		/// <summary>Starts blending with mode and the colour (r, g, b, a) until the matching PopBlendMode.</summary>
		public void PushBlendMode(BLEND mode, int r, int g, int b, int a)
		{
			blendModes_.Push(new int[] { (int) mode, r, g, b, a });
		}

		public void PopBlendMode()
		{
			if (blendModes_.Count > 0)
			{
				blendModes_.Pop();
			}
		}

		/// <summary>Multiplies the current transform by matrix (a scale about the origin) until the matching PopMatrix.</summary>
		public void PushMatrix(Matrix matrix)
		{
			matrices_.Push(new float[] { scaleX_, scaleY_ });
			scaleX_ *= matrix.scaleX_;
			scaleY_ *= matrix.scaleY_;
		}

		public void PopMatrix()
		{
			if (matrices_.Count > 0)
			{
				float[] m = matrices_.Pop();
				scaleX_ = m[0];
				scaleY_ = m[1];
			}
		}

		// ----------------------------------------------------------------- text

		/// <summary>Draws s with its top-left corner at (x, y) in the current colour.</summary>
		public void DrawString(string s, int x, int y)
		{
			DrawString(font_, s, x, y, 0);
		}

		/// <summary>Draws s anchored at (x, y): 1 left, 2 centre, 4 right; 32 middle, 64 bottom; top by default.</summary>
		public void DrawString(string s, int x, int y, int anchor)
		{
			DrawString(font_, s, x, y, anchor);
		}

		public void DrawString(Font font, string s, int x, int y)
		{
			DrawString(font, s, x, y, 0);
		}

		public void DrawString(Font font, string s, int x, int y, int anchor)
		{
			DrawAnchored(font != null ? font : font_, s, x, y, anchor, color_);
		}

		/// <summary>Outlined text: the current colour with an edge of edgeColor. Recorded as one text.</summary>
		public void DrawStringBold(string s, int x, int y, int edgeColor)
		{
			DrawStringBold(s, x, y, edgeColor, 0);
		}

		public void DrawStringBold(string s, int x, int y, int edgeColor, int anchor)
		{
			if (outlineQuality_ > 0)
			{
				// the edge is one more paint pass under the text
				paintCount_++;
			}
			DrawAnchored(font_, s, x, y, anchor, color_);
		}

		// ----------------------------------------------------------------- shapes and images

		public void FillRect(int x, int y, int w, int h)
		{
			paintCount_++;
		}

		public void DrawRect(int x, int y, int w, int h)
		{
			paintCount_++;
		}

		public void DrawLine(int x1, int y1, int x2, int y2)
		{
			paintCount_++;
		}

		public void DrawLine(int x1, int y1, int x2, int y2, float width)
		{
			paintCount_++;
		}

		public void FillArc(int x, int y, int w, int h, int startAngle, int arcAngle)
		{
			paintCount_++;
		}

		public void DrawImage(Image image, int x, int y)
		{
			CountImage(image);
		}

		/// <summary>Draws the part (sx, sy, sw, sh) of image at (dx, dy).</summary>
		public void DrawImage(Image image, int dx, int dy, int sx, int sy, int sw, int sh)
		{
			CountImage(image);
		}

		/// <summary>Draws the part (sx, sy, sw, sh) of image scaled into (dx, dy, dw, dh).</summary>
		public void DrawScaledImage(Image image, float dx, float dy, float dw, float dh, int sx, int sy, int sw, int sh)
		{
			CountImage(image);
		}

		// ----------------------------------------------------------------- for the framework

		/// <summary>Back to the state of a fresh Graphics (before each form and each surface draws).</summary>
		internal void ResetState()
		{
			originX_ = 0;
			originY_ = 0;
			origins_.Clear();
			clip_ = null;
			clips_.Clear();
			color_ = 0;
			font_ = Font.GetDefault();
			renderMode_ = 0;
			renderSrc_ = 255;
			renderDst_ = 0;
			renderModes_.Clear();
			blendModes_.Clear();
			scaleX_ = 1f;
			scaleY_ = 1f;
			matrices_.Clear();
		}

		/// <summary>
		/// Records text with its top-left corner at (x, y) relative to the origin, taking the matrix
		/// and the clip into account; markup is not interpreted. TextLayout draws its lines with it.
		/// </summary>
		internal void DrawText(Font font, string text, int x, int y, int color)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			int ax = originX_ + (int) Math.Round(x * scaleX_);
			int ay = originY_ + (int) Math.Round(y * scaleY_);
			int w = (int) Math.Round(font.StringWidth(text) * scaleX_);
			int h = (int) Math.Round(font.GetHeight() * scaleY_);
			if (clip_ != null)
			{
				if (ax >= clip_[0] + clip_[2] || ax + w <= clip_[0] || ay >= clip_[1] + clip_[3] || ay + h <= clip_[1])
				{
					return;
				}
			}
			TextRecord r = new TextRecord();
			r.x_ = ax;
			r.y_ = ay;
			r.color_ = color;
			r.text_ = text;
			r.order_ = texts_.Count;
			texts_.Add(r);
			paintCount_++;
		}

		/// <summary>The texts of this frame sorted top to bottom, then left to right, then in drawing order.</summary>
		internal List<TextRecord> GetTexts()
		{
			List<TextRecord> list = new List<TextRecord>(texts_);
			list.Sort(delegate(TextRecord a, TextRecord b)
			{
				if (a.y_ != b.y_)
				{
					return a.y_.CompareTo(b.y_);
				}
				if (a.x_ != b.x_)
				{
					return a.x_.CompareTo(b.x_);
				}
				return a.order_.CompareTo(b.order_);
			});
			return list;
		}

		private void DrawAnchored(Font font, string s, int x, int y, int anchor, int color)
		{
			if (string.IsNullOrEmpty(s))
			{
				return;
			}
			if (autoTextLayout_ && TextLayout.HasMarkup(s))
			{
				TextLayout.DrawMarkup(this, font, s, x, y, color, anchor);
				return;
			}
			int w = font.StringWidth(s);
			int h = font.GetHeight();
			if ((anchor & ANCHOR_HCENTER) != 0)
			{
				x -= w / 2;
			}
			else if ((anchor & ANCHOR_RIGHT) != 0)
			{
				x -= w;
			}
			if ((anchor & ANCHOR_VCENTER) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & ANCHOR_BOTTOM) != 0)
			{
				y -= h;
			}
			DrawText(font, s, x, y, color);
		}

		/// <summary>A null image fails as it would in the real renderer; a disposed one paints nothing.</summary>
		private void CountImage(Image image)
		{
			if (!image.IsDisposed())
			{
				paintCount_++;
			}
		}
	}
}
