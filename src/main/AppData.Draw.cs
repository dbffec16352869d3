// Drawing helpers of AppData shared by the forms, the soft keys, the sale effect and the world map
// mode.
//
// Anchors (DrawTextLayout align, DrawCommand/DrawNumImage anchor): 1 left, 2 centre, 4 right; 32 middle,
// 64 bottom, top otherwise. The forms pass 32 (left, middle), 34 (centre, middle), 36 (right, middle).
// Every text goes through Graphics.DrawString / DrawStringBold or a TextLayout; numbers of
// DrawNumImage too (as text in a font the height of the digit sprites of resCom_.seb[seb] frame 0).
// resCom_ sheets used here: seb 0 the blinking command mark, seb 1 the command cursor, seb 3 the icons
// of DrawIcon (frame = icon number: materials 0..4, Item.icon_, 7 + commodity slot, 10.. UI icons),
// seb 13 the world-map points.
// Soft keys: IsPushSoftLabel compares softLabels_[id] with the labels shown on soft1 / soft2
// (Canvas.GetSoftLabel, set by the top form's SetSoftLabel + UpdateSoftLabel) and tests that key's pulse.
// Sale effect: AddEffectSurplus queues "+money"; GameForm calls UpdateEffectSurplus() once a frame and
// DrawEffectSurplus(g, camX, camY) after the port; ClearEffectSurplus() drops them.
//
// World map (map mode, GameForm state 2 and the enemy picker, SubForm 32):
//  - The map's coordinates are game-screen coordinates: resCom_.seb[13] frame = country id (frames past
//    the last country are other enemy spots), layer 1 = the point at sprite [6],[7]; Enemy.x_/y_ are
//    those coordinates × 4096; Ship.GetMapPos gives them; mapModeCursorX_/Y_ are kept in them (TitleForm
//    starts the cursor on the home port, a tap puts it at the touch point).
//  - The sea area runs from MAPVIEW_Y for MAP_H (185) pixels, the battle strip below it
//    (5, MAPVIEW_Y + 185, 229 × 50: Enemy.DrawView of the enemy fighting).
//  - resMap_ (record 8): seb 0 = the sea chart, drawn at (0, MAPVIEW_Y); seb 10 + ship type = a ship or
//    enemy on the map (frame 0 facing left, 1 right); seb 21 = the enemy mark. resCountry_ (record 13),
//    when loaded: seb[country id] drawn at the country point.
//  - Routes are lines from the home port to each country: white = open, grey = closed, red = an enemy
//    attacks on it.
//  - Selection (GetSelectMapObject): the country point or enemy nearest the cursor within MAP_PICK_RANGE.
using System;
using form;
using game;
using java.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

namespace main
{
	public partial class AppData
	{
		private const int ANCHOR_LEFT = 1;
		private const int ANCHOR_HCENTER = 2;
		private const int ANCHOR_RIGHT = 4;
		private const int ANCHOR_VCENTER = 32;
		private const int ANCHOR_BOTTOM = 64;

		/** soft keys: soft1 (left), soft2 (right) */
		private const int KEY_SOFT1 = 2097152;
		private const int KEY_SOFT2 = 4194304;

		private const int KEY_LEFT = 65536;
		private const int KEY_UP = 131072;
		private const int KEY_RIGHT = 262144;
		private const int KEY_DOWN = 524288;

		/** world map: height of the sea area below MAPVIEW_Y, battle strip */
		private const int MAP_H = 185;
		private const int MAP_BATTLE_X = 5;
		private const int MAP_BATTLE_W = 229;
		private const int MAP_BATTLE_H = 50;
		private const int MAP_PICK_RANGE = 14;
		private const int MAP_CURSOR_SPEED = 3;

		/** sale effect: frames it rises */
		private const int SURPLUS_LIFE = 20;
		private const int SURPLUS_MAX = 16;

		private static TextLayout drawTextLayout_;
		private static readonly object drawTextLayoutLock_ = new object();

		/** {x, y, money, frame} in port (world) pixels */
		private Vector surplusEffects_ = new Vector();

		/** the object picked on the world map, or null */
		private MapObject selectMapObject_;

		// ==========================================================================
		// text
		// ==========================================================================

		/// <summary>
		/// Draws s (TextLayout markup allowed) in the box (x, y, w, h): lines break at w, align is an
		/// anchor in the box (32 left, 34 centre, 36 right, all vertically centred). A text taller than
		/// the box is drawn smaller, down to size 6, until it fits.
		/// </summary>
		public static void DrawTextLayout(Graphics g, string s, int x, int y, int w, int h, int color, int fontSize, int align)
		{
			if (s == null || s.Length == 0)
			{
				return;
			}
			lock (drawTextLayoutLock_)
			{
				if (drawTextLayout_ == null)
				{
					drawTextLayout_ = new TextLayout(false, false);
				}
				TextLayout layout = drawTextLayout_;
				layout.SetSize(w, h);
				layout.SetColor(color);
				layout.SetLineSpace(0);
				layout.SetAnchor(align);
				int size = fontSize;
				for (;;)
				{
					layout.SetFontSize(size);
					layout.SetText(s);
					layout.Flush();
					if (layout.GetHeight() <= h || size <= 6)
					{
						break;
					}
					size--;
				}
				layout.Draw(g, x, y);
			}
		}

		/// <summary>A small label: color text with a white edge, size pixels high, top-left at (x, y).</summary>
		public static void DrawStringCover(Graphics g, string s, int x, int y, int color, int size)
		{
			DrawStringCover(g, s, x, y, color, Graphics.GetColorOfRGB(255, 255, 255), size);
		}

		/// <summary>A small label: color text with a coverColor edge, size pixels high, top-left at (x, y).</summary>
		public static void DrawStringCover(Graphics g, string s, int x, int y, int color, int coverColor, int size)
		{
			if (s == null || s.Length == 0)
			{
				return;
			}
			int baseSize = g.GetFont(null).GetHeight();
			float scale = (size > 0 && baseSize > 0) ? (float)size / baseSize : 1f;
			g.PushOrigin(x, y, true);
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
			g.SetColor(color);
			g.DrawStringBold(s, 0, 0, coverColor);
			g.PopMatrix();
			g.PopOrigin();
		}

		// ==========================================================================
		// windows and boxes
		// ==========================================================================

		/// <summary>
		/// A window w × h centred at (120, 120 + offsetY) with title in its title bar (18 pixels).
		/// </summary>
		public void DrawWindow(Graphics g, int w, int h, int offsetY, string title)
		{
			int x = 120 - w / 2;
			int y = 120 + offsetY - h / 2;
			// shadow, frame, body
			g.SetColor(Graphics.GetColorOfRGB(20, 30, 60));
			g.FillRect(x + 2, y + 2, w, h);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.FillRect(x, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(225, 235, 250));
			g.FillRect(x + 3, y + 18, w - 6, h - 21);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawRect(x, y, w - 1, h - 1);
			if (title != null && title.Length > 0)
			{
				DrawTextLayout(g, title, x + 4, y + 2, w - 8, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, ANCHOR_HCENTER | ANCHOR_VCENTER);
			}
		}

		/// <summary>An inner panel with the corners (x1, y1) and (x2, y2).</summary>
		public void DrawBox(Graphics g, int x1, int y1, int x2, int y2)
		{
			int w = x2 - x1;
			int h = y2 - y1;
			if (w <= 0 || h <= 0)
			{
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect(x1, y1, w, h);
			g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
			g.DrawRect(x1, y1, w - 1, h - 1);
		}

		// ==========================================================================
		// numbers, icons, sprites
		// ==========================================================================

		/// <summary>
		/// A number in the digit style of resCom_.seb[seb] (digits 0..9 = frames 0..9), with exactly
		/// digits digits (zero-filled, larger values show as nines). Drawn as text in a font the height
		/// of the digit sprites.
		/// </summary>
		public void DrawNumImage(Graphics g, int seb, int value, int x, int y, int digits)
		{
			if (digits <= 0)
			{
				return;
			}
			long max = 1;
			for (int i = 0; i < digits; i++)
			{
				max *= 10;
			}
			long v = Clamp((long)value, 0L, max - 1);
			string s = v.ToString().PadLeft(digits, '0');
			g.DrawString(GetNumFont(seb), s, x, y);
		}

		/// <summary>
		/// prefix + value + suffix in the digit style of resCom_.seb[seb], anchored at (x, y); padding
		/// = pixels between digits. A negative value gets a minus sign.
		/// </summary>
		public void DrawNumImage(Graphics g, int seb, string prefix, int value, string suffix, int x, int y, int padding, int anchor)
		{
			Font font = GetNumFont(seb);
			string num = value.ToString();
			string s = (prefix == null ? string.Empty : prefix) + num + (suffix == null ? string.Empty : suffix);
			if (padding > 0)
			{
				// the digits stand apart by padding pixels: the width grows by that much per digit
				int width = font.StringWidth(s) + padding * (num.Length - 1);
				if ((anchor & ANCHOR_HCENTER) != 0)
				{
					x -= width / 2;
				}
				else if ((anchor & ANCHOR_RIGHT) != 0)
				{
					x -= width;
				}
				anchor &= ~(ANCHOR_HCENTER | ANCHOR_RIGHT);
			}
			g.DrawString(font, s, x, y, anchor);
		}

		/// <summary>The font matching the digit sprites of resCom_.seb[seb] (their height), 8 by default.</summary>
		private Font GetNumFont(int seb)
		{
			int size = 8;
			if (resCom_ != null && seb >= 0 && seb < resCom_.seb.Length && resCom_.seb[seb] != null)
			{
				int[] spr = resCom_.seb[seb].GetSprite(0, 0);
				if (spr != null && spr[5] > 0)
				{
					size = spr[5];
				}
			}
			return new Font(size);
		}

		/// <summary>
		/// An icon of resCom_.seb[ICON_SEB]: frame = icon number (materials 0..4, item icon_, 7 + slot for
		/// the commodity slots, 10.. UI icons).
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, int icon)
		{
			if (resCom_ == null || ICON_SEB >= resCom_.seb.Length || icon < 0)
			{
				return;
			}
			resCom_.seb[ICON_SEB].DrawFrame(g, x, y, resCom_.img, icon, -1);
		}

		/** resCom_ sheet of the item and slot icons */
		private const int ICON_SEB = 3;

		/// <summary>Draws frame of seb with every sprite cut from the one image img (a tinted copy).</summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame)
		{
			if (seb == null || img == null)
			{
				return;
			}
			int[][] sprites = seb.GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++)
			{
				int[] spr = sprites[i];
				if (spr == null || spr[1] < 0)
				{
					continue;
				}
				g.DrawImage(img, x + spr[6], y + spr[7], spr[2], spr[3], spr[4], spr[5]);
			}
		}

		/// <summary>Draws frame of seb scaled by scaleX/1000 and scaleY/1000 about (x, y).</summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int scaleX, int scaleY)
		{
			DrawSeb(g, x, y, seb, imgs, frame, scaleX, scaleY, -1, -1);
		}

		/// <summary>
		/// Draws frame of seb stretched to w × h (-1 = its own width or height) and then scaled by
		/// scaleX/1000 and scaleY/1000 about (x, y).
		/// </summary>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int scaleX, int scaleY, int w, int h)
		{
			if (seb == null || imgs == null)
			{
				return;
			}
			int[] rect = GetBRectSeb(seb, 0, 0, frame);
			float fx = scaleX / 1000f;
			float fy = scaleY / 1000f;
			if (w >= 0 && rect[2] > 0)
			{
				fx = fx * w / rect[2];
			}
			if (h >= 0 && rect[3] > 0)
			{
				fy = fy * h / rect[3];
			}
			int[][] sprites = seb.GetSprites(frame);
			for (int i = 0; i < sprites.Length; i++)
			{
				int[] spr = sprites[i];
				if (spr == null || spr[1] < 0 || spr[1] >= imgs.Length)
				{
					continue;
				}
				g.DrawScaledImage(imgs[spr[1]], x + spr[6] * fx, y + spr[7] * fy, spr[4] * fx, spr[5] * fy,
					spr[2], spr[3], spr[4], spr[5]);
			}
		}

		/// <summary>
		/// A customer: resHuman_.seb[dir] (0..3) at frame, cut from the image of character resourceId.
		/// </summary>
		public void DrawHuman(Graphics g, int x, int y, int resourceId, int dir, int frame)
		{
			if (resHuman_ == null || resourceId < 0 || resHuman_.img.Length == 0 || dir < 0 || dir >= resHuman_.seb.Length)
			{
				return;
			}
			Seb seb = resHuman_.seb[dir];
			int max = seb.GetMaxFrame();
			DrawSeb(g, x, y, seb, resHuman_.img[resourceId % resHuman_.img.Length], (max > 0) ? frame % max : 0);
		}

		// ==========================================================================
		// speech bubbles
		// ==========================================================================

		/// <summary>A speech bubble with FUKIDASHITEXT[no] whose tail points at (x, y).</summary>
		public void DrawFukidashi(Graphics g, int x, int y, int no)
		{
			if (no < 0 || no >= FUKIDASHITEXT.Length)
			{
				return;
			}
			DrawBubble(g, x, y, Language.LT(FUKIDASHITEXT[no]));
		}

		/// <summary>
		/// A country's speech bubble: FUKIDASHICOUNTRYTEXT[textIdx] with &lt;0&gt; = num and &lt;1&gt; =
		/// unit (个 / 人), tail at (x, y).
		/// </summary>
		public void DrawFukidashiCountry(Graphics g, int x, int y, int textIdx, int num, string unit)
		{
			if (textIdx <= 0 || textIdx >= FUKIDASHICOUNTRYTEXT.Length)
			{
				return;
			}
			DrawBubble(g, x, y, Language.LT(FUKIDASHICOUNTRYTEXT[textIdx], num + "\t" + (unit == null ? string.Empty : unit)));
		}

		private void DrawBubble(Graphics g, int x, int y, string text)
		{
			if (text == null || text.Length == 0)
			{
				return;
			}
			Font font = new Font(10);
			int w = font.StringWidth(text) + 8;
			int h = font.GetHeight() + 6;
			int left = x - w / 2;
			int top = y - 5 - h;
			g.SetColor(Graphics.GetColorOfRGB(60, 60, 60));
			g.FillRect(left - 1, top - 1, w + 2, h + 2);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.FillRect(left, top, w, h);
			// tail
			for (int i = 0; i < 5; i++)
			{
				g.DrawLine(x - 2 + i / 2, top + h + i, x + 2 - i / 2, top + h + i);
			}
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.DrawString(font, text, x, top + 3, ANCHOR_HCENTER);
		}

		// ==========================================================================
		// commands (buttons)
		// ==========================================================================

		/// <summary>
		/// A command text at (x, y) by anchor in the current colour (grey when not active), margin
		/// pixels on each side; cursor marks it (blinking with loopCounter while form is the top form).
		/// Returns the rectangle {x, y, w, h} for the touch area.
		/// </summary>
		public int[] DrawCommand(Graphics g, string s, int x, int y, int anchor, bool active, int margin, bool cursor, FormBase form, int loopCounter)
		{
			Font font = g.GetFont(null);
			int w = font.StringWidth(s) + margin * 2;
			return DrawCommandRect(g, s, x, y, w, anchor, active, cursor, form, loopCounter);
		}

		/// <summary>
		/// A command w pixels wide with its text centred, at (x, y) by anchor; otherwise as the other
		/// DrawCommand.
		/// </summary>
		public int[] DrawCommand(Graphics g, string s, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int loopCounter)
		{
			return DrawCommandRect(g, s, x, y, w, anchor, active, cursor, form, loopCounter);
		}

		private int[] DrawCommandRect(Graphics g, string s, int x, int y, int w, int anchor, bool active, bool cursor, FormBase form, int loopCounter)
		{
			Font font = g.GetFont(null);
			int h = font.GetHeight() + 4;
			int left = x;
			int top = y - 2;
			if ((anchor & ANCHOR_HCENTER) != 0)
			{
				left = x - w / 2;
			}
			else if ((anchor & ANCHOR_RIGHT) != 0)
			{
				left = x - w;
			}
			if ((anchor & ANCHOR_VCENTER) != 0)
			{
				top = y - h / 2;
			}
			else if ((anchor & ANCHOR_BOTTOM) != 0)
			{
				top = y - h;
			}
			if (cursor && resCom_ != null && resCom_.seb.Length > 1)
			{
				// the list cursor under the command, and the mark beside it blinking on the top form
				resCom_.seb[1].Draw(g, left, top + h / 2, resCom_.img, -1);
				bool onTop = (form == null) || IsTopForm(form);
				if (onTop && (loopCounter / 4) % 2 == 0)
				{
					resCom_.seb[0].Draw(g, left - 10, top + h / 2, resCom_.img, -1);
				}
			}
			if (s != null)
			{
				if (active)
				{
					g.DrawString(font, s, left + w / 2, top + 2, ANCHOR_HCENTER);
				}
				else
				{
					// an inactive command is grey; the caller's colour stays set
					TextLayout.Draw(font, g, s, left + w / 2, top + 2, Graphics.GetColorOfRGB(128, 128, 128), ANCHOR_HCENTER);
				}
			}
			return new int[] { left, top, w, h };
		}

		// ==========================================================================
		// soft keys
		// ==========================================================================

		/// <summary>
		/// Whether the soft key showing softLabels_[labelId] (as the top form set it) was pressed in this
		/// frame.
		/// </summary>
		public bool IsPushSoftLabel(int labelId)
		{
			if (labelId < 0 || labelId >= softLabels_.Length)
			{
				return false;
			}
			string label = softLabels_[labelId];
			if (label == null || label.Length == 0)
			{
				return false;
			}
			Canvas canvas = Canvas.GetInstance();
			if (canvas.CheckKeyPulse(KEY_SOFT1) && label.Equals(canvas.GetSoftLabel(0)))
			{
				return true;
			}
			if (canvas.CheckKeyPulse(KEY_SOFT2) && label.Equals(canvas.GetSoftLabel(1)))
			{
				return true;
			}
			return false;
		}

		/// <summary>IsPushSoftLabel(labelId), or a key of the mask key went down in this frame.</summary>
		public bool IsPushSoftLabel(int labelId, int key)
		{
			if (IsPushSoftLabel(labelId))
			{
				return true;
			}
			return Canvas.GetInstance().CheckKeyPulse(key);
		}

		// ==========================================================================
		// sale effect
		// ==========================================================================

		/// <summary>A "+money" rising from the port position (x, y) (a sale at the register).</summary>
		public void AddEffectSurplus(int x, int y, int money)
		{
			if (money == 0)
			{
				return;
			}
			lock (surplusEffects_)
			{
				surplusEffects_.AddElement(new int[] { x, y, money, 0 });
				while (surplusEffects_.Size() > SURPLUS_MAX)
				{
					surplusEffects_.RemoveElementAt(0);
				}
			}
		}

		/// <summary>Moves the sale effects on one frame (GameForm's update).</summary>
		public void UpdateEffectSurplus()
		{
			lock (surplusEffects_)
			{
				for (int i = surplusEffects_.Size() - 1; i >= 0; i--)
				{
					int[] e = (int[])surplusEffects_.ElementAt(i);
					e[3]++;
					if (e[3] >= SURPLUS_LIFE)
					{
						surplusEffects_.RemoveElementAt(i);
					}
				}
			}
		}

		/// <summary>Draws the sale effects with the port camera at (camX, camY) (GameForm's draw).</summary>
		public void DrawEffectSurplus(Graphics g, int camX, int camY)
		{
			lock (surplusEffects_)
			{
				for (int i = 0; i < surplusEffects_.Size(); i++)
				{
					int[] e = (int[])surplusEffects_.ElementAt(i);
					string s = ((e[2] > 0) ? "+" : "") + CommaSeparate(e[2]) + "Ｇ";
					int w = new Font(10).StringWidth(s);
					int color = (e[2] > 0) ? Graphics.GetColorOfRGB(255, 230, 0) : Graphics.GetColorOfRGB(255, 80, 80);
					DrawStringCover(g, s, e[0] - camX - w / 2, e[1] - camY - e[3], color, Graphics.GetColorOfRGB(0, 0, 0), 10);
				}
			}
		}

		/// <summary>Drops every sale effect.</summary>
		public void ClearEffectSurplus()
		{
			lock (surplusEffects_)
			{
				surplusEffects_.RemoveAllElements();
			}
		}

		// ==========================================================================
		// world map
		// ==========================================================================

		/// <summary>Selects o on the world map; null clears the selection.</summary>
		public void SelectMapObject(MapObject o)
		{
			selectMapObject_ = o;
		}

		/// <summary>The selected map object as {kind (0 country, 1 enemy), index}, or null.</summary>
		public int[] GetSelectMapObject()
		{
			MapObject o = selectMapObject_;
			if (o == null)
			{
				return null;
			}
			return o.ToArray();
		}

		/// <summary>One frame of map mode with both kinds selectable; keys moves the cursor by the arrows.</summary>
		public void FrameMapMode(bool keys)
		{
			FrameMapMode(keys, true, true);
		}

		/// <summary>
		/// One frame of map mode: with keys the arrow keys move the cursor; the selection becomes the
		/// nearest enemy (if enemies) or country point (if countries) within reach of the cursor.
		/// </summary>
		public void FrameMapMode(bool keys, bool enemies, bool countries)
		{
			if (keys)
			{
				Canvas canvas = Canvas.GetInstance();
				if (canvas.CheckKeyState(KEY_LEFT))
				{
					mapModeCursorX_ -= MAP_CURSOR_SPEED;
				}
				if (canvas.CheckKeyState(KEY_RIGHT))
				{
					mapModeCursorX_ += MAP_CURSOR_SPEED;
				}
				if (canvas.CheckKeyState(KEY_UP))
				{
					mapModeCursorY_ -= MAP_CURSOR_SPEED;
				}
				if (canvas.CheckKeyState(KEY_DOWN))
				{
					mapModeCursorY_ += MAP_CURSOR_SPEED;
				}
			}
			mapModeCursorX_ = Clamp(mapModeCursorX_, GameForm.VIEW_X, GameForm.VIEW_X + GameForm.VIEW_W - 1);
			mapModeCursorY_ = Clamp(mapModeCursorY_, MAPVIEW_Y, MAPVIEW_Y + MAP_H - 1);

			MapObject best = null;
			int bestDist = MAP_PICK_RANGE * MAP_PICK_RANGE + 1;
			if (enemies && enemies_ != null)
			{
				for (int i = 0; i < enemies_.Length; i++)
				{
					Enemy e = enemies_[i];
					if (!e.exist_)
					{
						continue;
					}
					int dx = e.x_ / 4096 - mapModeCursorX_;
					int dy = e.y_ / 4096 - mapModeCursorY_;
					int d = dx * dx + dy * dy;
					if (d < bestDist)
					{
						bestDist = d;
						best = new MapObject(MapObject.KIND_ENEMY, i);
					}
				}
			}
			if (countries && countries_ != null && resCom_ != null && resCom_.seb.Length > 13)
			{
				for (int i = 0; i < countries_.Length; i++)
				{
					int[] p = resCom_.seb[13].GetSprite(i, 1);
					if (p == null)
					{
						continue;
					}
					int dx = p[6] - mapModeCursorX_;
					int dy = p[7] - mapModeCursorY_;
					int d = dx * dx + dy * dy;
					if (d < bestDist)
					{
						bestDist = d;
						best = new MapObject(MapObject.KIND_COUNTRY, i);
					}
				}
			}
			selectMapObject_ = best;
		}

		/// <summary>
		/// Draws the world map: chart, routes, country points and names, ships at sea, enemies, the
		/// battle strip, the cursor and what is selected.
		/// </summary>
		public void DrawMapMode(Graphics g)
		{
			ResourceManager map = resMap_;
			int top = MAPVIEW_Y;
			if (map != null && map.seb.Length > 0)
			{
				map.seb[0].Draw(g, 0, top, map.img, -1);
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(40, 90, 170));
				g.FillRect(GameForm.VIEW_X, top, GameForm.VIEW_W, MAP_H);
			}

			Seb points = (resCom_ != null && resCom_.seb.Length > 13) ? resCom_.seb[13] : null;
			int[] home = (points != null) ? points.GetSprite(0, 1) : null;

			// routes
			if (home != null)
			{
				for (int c = 1; c < countries_.Length; c++)
				{
					int[] p = points.GetSprite(c, 1);
					if (p == null)
					{
						continue;
					}
					int color;
					if (!countries_[c].isOpenedRoute_)
					{
						color = Graphics.GetColorOfRGB(128, 128, 128);
					}
					else if (countries_[c].GetRouteOnEnemy(true) > 0)
					{
						color = Graphics.GetColorOfRGB(255, 80, 80);
					}
					else
					{
						color = Graphics.GetColorOfRGB(255, 255, 255);
					}
					g.SetColor(color);
					g.DrawLine(home[6], home[7], p[6], p[7], 1f);
				}
			}

			// country points and names
			if (points != null)
			{
				for (int c = 0; c < countries_.Length; c++)
				{
					int[] p = points.GetSprite(c, 1);
					if (p == null)
					{
						continue;
					}
					points.DrawFrame(g, 0, 0, resCom_.img, c, 0);
					if (resCountry_ != null && c < resCountry_.seb.Length)
					{
						resCountry_.seb[c].Draw(g, p[6], p[7], resCountry_.img, -1);
					}
					int nameColor = (c == 0 || countries_[c].isOpenedRoute_)
						? Graphics.GetColorOfRGB(0, 0, 0) : Graphics.GetColorOfRGB(90, 90, 90);
					int w = new Font(10).StringWidth(countries_[c].name_);
					DrawStringCover(g, countries_[c].name_, p[6] - w / 2, p[7] + 5, nameColor, Graphics.GetColorOfRGB(255, 255, 255), 10);
				}
			}

			// ships at sea or visiting
			for (int i = 0; i < ships_.Size(); i++)
			{
				Ship ship = (Ship)ships_.ElementAt(i);
				if (ship.state_ != Ship.STATE_SAILING && ship.state_ != Ship.STATE_VISIT)
				{
					continue;
				}
				if (!ship.IsWarShip() && (ship.goCountry_ == 0 ? ship.homeCountry_ : ship.goCountry_) <= 0)
				{
					continue;
				}
				int[] pos = ship.GetMapPos();
				if (map != null && 10 + ship.type_ < map.seb.Length)
				{
					map.seb[10 + ship.type_].DrawFrame(g, pos[0], pos[1], map.img, pos[2]);
				}
				else
				{
					g.SetColor((ship.homeCountry_ == 0) ? Graphics.GetColorOfRGB(255, 255, 255) : Graphics.GetColorOfRGB(255, 200, 0));
					g.FillRect(pos[0] - 2, pos[1] - 2, 5, 5);
				}
			}

			// enemies and the battle strip
			Enemy fighting = null;
			for (int i = 0; i < enemies_.Length; i++)
			{
				Enemy e = enemies_[i];
				if (!e.exist_)
				{
					continue;
				}
				if (map != null && map.seb.Length > 21 && 10 + e.type_ < map.seb.Length)
				{
					e.Draw(g, 0, 0);
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.FillRect(e.x_ / 4096 - 3, e.y_ / 4096 - 3, 7, 7);
				}
				if (fighting == null && e.battleShip_ != null)
				{
					fighting = e;
				}
			}
			if (fighting != null && resBattleSeb_ != null && resBattleImg_ != null)
			{
				fighting.DrawView(g, MAP_BATTLE_X, top + MAP_H, MAP_BATTLE_W, MAP_BATTLE_H);
			}

			// cursor
			int cx = mapModeCursorX_;
			int cy = mapModeCursorY_;
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
			g.DrawLine(cx - 7, cy, cx - 3, cy, 1f);
			g.DrawLine(cx + 3, cy, cx + 7, cy, 1f);
			g.DrawLine(cx, cy - 7, cx, cy - 3, 1f);
			g.DrawLine(cx, cy + 3, cx, cy + 7, 1f);

			// selection
			MapObject o = selectMapObject_;
			if (o == null)
			{
				return;
			}
			int sx = cx;
			int sy = cy;
			string text = null;
			if (o.kind_ == MapObject.KIND_COUNTRY && o.index_ >= 0 && o.index_ < countries_.Length)
			{
				Country c = countries_[o.index_];
				int[] p = (points != null) ? points.GetSprite(o.index_, 1) : null;
				if (p != null)
				{
					sx = p[6];
					sy = p[7];
				}
				if (o.index_ == 0)
				{
					text = Language.LT("<0> (本港)", c.name_);
				}
				else if (!c.isOpenedRoute_)
				{
					text = Language.LT("<0> 航线未开通", c.name_);
				}
				else if (c.GetRouteOnEnemy(true) > 0)
				{
					text = Language.LT("<0> 航线上有敌人", c.name_);
				}
				else
				{
					text = Language.LT("<0> 友好度<1>", c.name_ + "\t" + c.friendship_);
				}
			}
			else if (o.kind_ == MapObject.KIND_ENEMY && o.index_ >= 0 && o.index_ < enemies_.Length)
			{
				Enemy e = enemies_[o.index_];
				sx = e.x_ / 4096;
				sy = e.y_ / 4096;
				text = Language.LT("『<0>』 强度<1>", e.name_ + "\t" + e.strength_);
			}
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 0));
			g.DrawRect(sx - 8, sy - 8, 16, 16);
			if (text != null)
			{
				int boxY = top + MAP_H - 18;
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
				g.FillRect(GameForm.VIEW_X + 4, boxY, GameForm.VIEW_W - 8, 16);
				DrawTextLayout(g, text, GameForm.VIEW_X + 8, boxY + 1, GameForm.VIEW_W - 16, 14,
					Graphics.GetColorOfRGB(255, 255, 255), 12, ANCHOR_HCENTER | ANCHOR_VCENTER);
			}
		}
	}
}
