// Stand-in for the maker's framework (kairo.unity.ui.TextLayout), written from its callers.
// A text box that understands the markup of the game's texts, breaks lines to the box width with the Font
// metrics, types the text out frame by frame and draws it through Graphics, so every line is
// recorded. Markup (tags are case-insensitive; anything else in angle brackets, such as an unfilled
// "<0>", stays as text):
//   <br> or a line feed     new line
//   <co=R,G,B> <co=RRGGBB>  colour from here (decimal 0..255 each, or hex) until the matching </co>
//   <po=c> <po=r> <po=l>    this line and the following ones centred, right-aligned or left-aligned
//                           in the box width (overrides the horizontal part of SetAnchor)
// Lines break at the box width; a run of half-width (ASCII) characters is kept whole and moved to the
// next line when a space precedes it on the line. Each line is drawn as one text in the colour of its
// first character. Anchors (SetAnchor and the static Draw): 1 left, 2 centre, 4 right horizontally;
// 32 middle, 64 bottom vertically; without a box they anchor at the point (x, y).
using System;
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui
{
	public class TextLayout
	{
		private const int ANCHOR_HCENTER = 2;

		private const int ANCHOR_RIGHT = 4;

		private const int ANCHOR_VCENTER = 32;

		private const int ANCHOR_BOTTOM = 64;

		private const int ALIGN_NONE = 0;

		private const int ALIGN_LEFT = 1;

		private const int ALIGN_CENTER = 2;

		private const int ALIGN_RIGHT = 3;

		private const int TOKEN_CHAR = 0;

		private const int TOKEN_BREAK = 1;

		private const int TOKEN_ALIGN = 2;

		/// <summary>Typing speed in hundredths of a character per Frame: one character a frame.</summary>
		private const int DEFAULT_SPEED = 100;

		/// <summary>The colour of text outside any &lt;co&gt;: the layout's own colour.</summary>
		private const int BASE_COLOR = -1;

		private class Token
		{
			internal int kind_;

			internal string text_;

			internal int color_;

			internal int align_;
		}

		private class Line
		{
			internal readonly List<string> glyphs_ = new List<string>();

			internal readonly List<int> widths_ = new List<int>();

			internal readonly List<int> colors_ = new List<int>();

			internal int width_;

			internal int align_;
		}

		/// <summary>Whether SetText starts the text hidden, for Frame to type it out.</summary>
		private readonly bool typewriter_;

		/// <summary>Whether drawing shows only the lines that start inside the box (paged text).</summary>
		private readonly bool clipToBox_;

		private float width_;

		private float height_;

		private int color_;

		private int lineSpace_;

		private Font font_ = Font.GetDefault();

		private int speed_ = DEFAULT_SPEED;

		private int anchor_;

		private int checkSize_;

		private string text_ = "";

		private List<Token> tokens_ = new List<Token>();

		private List<Line> lines_ = new List<Line>();

		private bool dirty_;

		private int total_;

		private int shown_;

		private int progress_;

		/// <summary>A layout that types its text out (Frame) until Flush.</summary>
		public TextLayout() : this(true, false)
		{
		}

		/// <summary>
		/// typewriter: SetText hides the text for Frame to type out (false shows it at once).
		/// clipToBox: drawing shows only the lines that start inside the box height, counted from the
		/// scroll offset of Draw(g, x, y, scrollY), which pages the text.
		/// </summary>
		public TextLayout(bool typewriter, bool clipToBox)
		{
			typewriter_ = typewriter;
			clipToBox_ = clipToBox;
		}

		/// <summary>The box: lines break at width w; h places the text vertically and bounds a paged view.</summary>
		public void SetSize(float w, float h)
		{
			width_ = w;
			height_ = h;
			dirty_ = true;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		/// <summary>Extra pixels between two lines.</summary>
		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
			dirty_ = true;
		}

		public void SetFontSize(int size)
		{
			font_ = new Font(size);
			dirty_ = true;
		}

		/// <summary>Typing speed in hundredths of a character per Frame (100 = one, 3000 = thirty).</summary>
		public void SetSpeed(int speed)
		{
			speed_ = speed;
		}

		/// <summary>
		/// Debug check of the text against its box, done at each SetText: a negative size checks that
		/// the text fits the box height, a positive one that it has at most that many lines; a text
		/// that does not fit is reported on the player's output. 0 turns the check off.
		/// </summary>
		public void SetTextCheckSize(int size)
		{
			checkSize_ = size;
		}

		public void SetAnchor(int anchor)
		{
			anchor_ = anchor;
		}

		/// <summary>Sets the text (with markup) and lays it out; a typewriter layout starts it hidden.</summary>
		public void SetText(string text)
		{
			text_ = text != null ? text : "";
			tokens_ = Parse(text_);
			dirty_ = true;
			EnsureLayout();
			shown_ = typewriter_ ? 0 : total_;
			progress_ = 0;
			Check();
		}

		/// <summary>Shows the whole text at once.</summary>
		public void Flush()
		{
			EnsureLayout();
			shown_ = total_;
		}

		/// <summary>Types the text on by the speed (called once per Update).</summary>
		public void Frame()
		{
			EnsureLayout();
			if (shown_ >= total_)
			{
				return;
			}
			progress_ += speed_;
			int n = progress_ / 100;
			progress_ %= 100;
			shown_ = Math.Min(total_, shown_ + n);
		}

		/// <summary>Whether the whole text is shown.</summary>
		public bool IsEnd()
		{
			EnsureLayout();
			return shown_ >= total_;
		}

		/// <summary>The height of the laid-out text: lines × line step, less the space after the last line.</summary>
		public int GetHeight()
		{
			EnsureLayout();
			if (lines_.Count == 0)
			{
				return 0;
			}
			return lines_.Count * GetLineStep() - lineSpace_;
		}

		/// <summary>Pixels from one line to the next: the font height plus the line space.</summary>
		public int GetLineStep()
		{
			return font_.GetHeight() + lineSpace_;
		}

		public void Draw(Graphics g, int x, int y)
		{
			Draw(g, x, y, 0);
		}

		/// <summary>Draws the shown part of the text with the box at (x, y), scrolled up by scrollY pixels.</summary>
		public void Draw(Graphics g, int x, int y, int scrollY)
		{
			EnsureLayout();
			int step = GetLineStep();
			int textHeight = GetHeight();
			int boxWidth = (int) width_;
			int boxHeight = (int) height_;
			int top0 = 0;
			if ((anchor_ & ANCHOR_VCENTER) != 0)
			{
				top0 = boxHeight > 0 ? (boxHeight - textHeight) / 2 : -textHeight / 2;
			}
			else if ((anchor_ & ANCHOR_BOTTOM) != 0)
			{
				top0 = boxHeight > 0 ? boxHeight - textHeight : -textHeight;
			}
			int remaining = shown_;
			for (int i = 0; i < lines_.Count && remaining > 0; i++)
			{
				Line line = lines_[i];
				int n = Math.Min(line.glyphs_.Count, remaining);
				remaining -= line.glyphs_.Count;
				int top = i * step;
				if (clipToBox_ && boxHeight > 0 && (top < scrollY || top >= scrollY + boxHeight))
				{
					continue;
				}
				if (n <= 0)
				{
					continue;
				}
				StringBuilder sb = new StringBuilder();
				for (int k = 0; k < n; k++)
				{
					sb.Append(line.glyphs_[k]);
				}
				int color = line.colors_[0] != BASE_COLOR ? line.colors_[0] : color_;
				g.DrawText(font_, sb.ToString(), x + LineOffset(line, boxWidth), y + top0 + top - scrollY, color);
			}
		}

		/// <summary>Drops the text.</summary>
		public void Dispose()
		{
			text_ = "";
			tokens_ = new List<Token>();
			lines_ = new List<Line>();
			total_ = 0;
			shown_ = 0;
			progress_ = 0;
			dirty_ = false;
		}

		/// <summary>Draws text laid out in the box (x, y, w, h) with the current font of g.</summary>
		public static void Draw(Graphics g, string text, int x, int y, float w, float h, int color, int lineSpace, int anchor)
		{
			TextLayout layout = new TextLayout(false, false);
			layout.font_ = g.GetFont(null);
			layout.SetSize(w, h);
			layout.SetColor(color);
			layout.SetLineSpace(lineSpace);
			layout.SetAnchor(anchor);
			layout.SetText(text);
			layout.Draw(g, x, y);
		}

		/// <summary>Draws text in font, anchored at the point (x, y); lines break only where the markup says.</summary>
		public static void Draw(Font font, Graphics g, string text, int x, int y, int color, int anchor)
		{
			DrawMarkup(g, font != null ? font : g.GetFont(null), text, x, y, color, anchor);
		}

		/// <summary>Draws text in the current font of g, anchored at the point (x, y).</summary>
		public static void Draw(Graphics g, string text, int x, int y, int color, int anchor)
		{
			DrawMarkup(g, g.GetFont(null), text, x, y, color, anchor);
		}

		/// <summary>Whether s has anything a TextLayout interprets.</summary>
		internal static bool HasMarkup(string s)
		{
			return s.IndexOf('<') >= 0 || s.IndexOf('\n') >= 0;
		}

		/// <summary>Draws s without a box: lines break only at the markup, anchored at (x, y).</summary>
		internal static void DrawMarkup(Graphics g, Font font, string s, int x, int y, int color, int anchor)
		{
			TextLayout layout = new TextLayout(false, false);
			layout.font_ = font;
			layout.SetColor(color);
			layout.SetAnchor(anchor);
			layout.SetText(s);
			layout.Draw(g, x, y);
		}

		// ----------------------------------------------------------------- layout

		private void EnsureLayout()
		{
			if (!dirty_)
			{
				return;
			}
			bool wasEnd = shown_ >= total_;
			lines_ = Layout(tokens_, (int) width_);
			total_ = 0;
			foreach (Line line in lines_)
			{
				total_ += line.glyphs_.Count;
			}
			shown_ = wasEnd ? total_ : Math.Min(shown_, total_);
			dirty_ = false;
		}

		private List<Line> Layout(List<Token> tokens, int maxWidth)
		{
			List<Line> lines = new List<Line>();
			if (tokens.Count == 0)
			{
				return lines;
			}
			int align = ALIGN_NONE;
			Line cur = NewLine(align);
			foreach (Token t in tokens)
			{
				if (t.kind_ == TOKEN_BREAK)
				{
					lines.Add(Finish(cur));
					cur = NewLine(align);
					continue;
				}
				if (t.kind_ == TOKEN_ALIGN)
				{
					align = t.align_;
					cur.align_ = align;
					continue;
				}
				int w = font_.ElementWidth(t.text_);
				if (maxWidth > 0 && cur.glyphs_.Count > 0 && cur.width_ + w > maxWidth)
				{
					Line next = NewLine(align);
					if (IsWordChar(t.text_))
					{
						MoveLastWord(cur, next);
					}
					lines.Add(Finish(cur));
					cur = next;
					if (t.text_ == " " && cur.glyphs_.Count == 0)
					{
						continue;
					}
				}
				Add(cur, t.text_, w, t.color_);
			}
			lines.Add(Finish(cur));
			return lines;
		}

		private static Line NewLine(int align)
		{
			Line line = new Line();
			line.align_ = align;
			return line;
		}

		private static void Add(Line line, string glyph, int width, int color)
		{
			line.glyphs_.Add(glyph);
			line.widths_.Add(width);
			line.colors_.Add(color);
			line.width_ += width;
		}

		/// <summary>Drops the spaces at the end of the line; an empty line gets the base colour.</summary>
		private static Line Finish(Line line)
		{
			while (line.glyphs_.Count > 0 && line.glyphs_[line.glyphs_.Count - 1] == " ")
			{
				int last = line.glyphs_.Count - 1;
				line.width_ -= line.widths_[last];
				line.glyphs_.RemoveAt(last);
				line.widths_.RemoveAt(last);
				line.colors_.RemoveAt(last);
			}
			if (line.colors_.Count == 0)
			{
				line.colors_.Add(BASE_COLOR);
			}
			return line;
		}

		/// <summary>
		/// When the line ends in a word of half-width characters that follows a space, moves that word
		/// to the next line so it is not cut.
		/// </summary>
		private static void MoveLastWord(Line from, Line to)
		{
			int start = from.glyphs_.Count;
			while (start > 0 && IsWordChar(from.glyphs_[start - 1]))
			{
				start--;
			}
			if (start == 0 || from.glyphs_[start - 1] != " " || start == from.glyphs_.Count)
			{
				return;
			}
			for (int i = start; i < from.glyphs_.Count; i++)
			{
				Add(to, from.glyphs_[i], from.widths_[i], from.colors_[i]);
			}
			for (int i = from.glyphs_.Count - 1; i >= start; i--)
			{
				from.width_ -= from.widths_[i];
				from.glyphs_.RemoveAt(i);
				from.widths_.RemoveAt(i);
				from.colors_.RemoveAt(i);
			}
		}

		private static bool IsWordChar(string glyph)
		{
			return glyph.Length == 1 && glyph[0] > ' ' && glyph[0] < 0x7F;
		}

		private int LineOffset(Line line, int boxWidth)
		{
			int align = line.align_;
			if (align == ALIGN_NONE)
			{
				if ((anchor_ & ANCHOR_HCENTER) != 0)
				{
					align = ALIGN_CENTER;
				}
				else if ((anchor_ & ANCHOR_RIGHT) != 0)
				{
					align = ALIGN_RIGHT;
				}
				else
				{
					align = ALIGN_LEFT;
				}
			}
			if (align == ALIGN_CENTER)
			{
				return boxWidth > 0 ? (boxWidth - line.width_) / 2 : -line.width_ / 2;
			}
			if (align == ALIGN_RIGHT)
			{
				return boxWidth > 0 ? boxWidth - line.width_ : -line.width_;
			}
			return 0;
		}

		private void Check()
		{
			if (checkSize_ == 0 || lines_.Count == 0)
			{
				return;
			}
			bool over = checkSize_ > 0 ? lines_.Count > checkSize_ : (height_ > 0 && GetHeight() > height_);
			if (over)
			{
				UnityEngine.Player.Out.WriteLine("[text check] " + lines_.Count + " lines, " + GetHeight()
					+ " px high, do not fit the " + (int) width_ + "x" + (int) height_ + " box: " + text_);
			}
		}

		// ----------------------------------------------------------------- markup

		private static List<Token> Parse(string s)
		{
			List<Token> tokens = new List<Token>();
			Stack<int> colors = new Stack<int>();
			int color = BASE_COLOR;
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (c == '\r')
				{
					i++;
					continue;
				}
				if (c == '\n')
				{
					tokens.Add(NewToken(TOKEN_BREAK, null, color, 0));
					i++;
					continue;
				}
				if (c == '<')
				{
					int end = s.IndexOf('>', i + 1);
					if (end > i)
					{
						string tag = s.Substring(i + 1, end - i - 1).Trim().ToLowerInvariant();
						int value;
						if (tag == "br")
						{
							tokens.Add(NewToken(TOKEN_BREAK, null, color, 0));
							i = end + 1;
							continue;
						}
						if (tag == "/co")
						{
							color = colors.Count > 0 ? colors.Pop() : BASE_COLOR;
							i = end + 1;
							continue;
						}
						if (tag.StartsWith("co=") && TryParseColor(tag.Substring(3), out value))
						{
							colors.Push(color);
							color = value;
							i = end + 1;
							continue;
						}
						if (tag.StartsWith("po=") && TryParseAlign(tag.Substring(3), out value))
						{
							tokens.Add(NewToken(TOKEN_ALIGN, null, color, value));
							i = end + 1;
							continue;
						}
					}
				}
				int len = char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]) ? 2 : 1;
				tokens.Add(NewToken(TOKEN_CHAR, s.Substring(i, len), color, 0));
				i += len;
			}
			return tokens;
		}

		private static Token NewToken(int kind, string text, int color, int align)
		{
			Token t = new Token();
			t.kind_ = kind;
			t.text_ = text;
			t.color_ = color;
			t.align_ = align;
			return t;
		}

		private static bool TryParseColor(string s, out int color)
		{
			color = 0;
			string[] parts = s.Split(',');
			if (parts.Length == 3)
			{
				int r, g, b;
				if (int.TryParse(parts[0].Trim(), out r) && int.TryParse(parts[1].Trim(), out g) && int.TryParse(parts[2].Trim(), out b))
				{
					color = Graphics.GetColorOfRGB(r, g, b);
					return true;
				}
				return false;
			}
			if (s.StartsWith("#"))
			{
				s = s.Substring(1);
			}
			if (s.Length == 6 && int.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out color))
			{
				return true;
			}
			color = 0;
			return false;
		}

		private static bool TryParseAlign(string s, out int align)
		{
			switch (s)
			{
			case "c":
				align = ALIGN_CENTER;
				return true;
			case "r":
				align = ALIGN_RIGHT;
				return true;
			case "l":
				align = ALIGN_LEFT;
				return true;
			default:
				align = ALIGN_NONE;
				return false;
			}
		}
	}
}
