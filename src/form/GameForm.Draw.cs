/*
 * Renders the port screen each frame from state kept by GameForm.cs and AppData. It draws a top
 * bar with the date, the funds, bouncing icons for recent sales and soft-key buttons, then either
 * the port or the sea chart, then tutorials and popup messages. The port is painted one isometric
 * diagonal at a time from back to front. People, the bus and ships are collected per diagonal and
 * drawn after that diagonal's chips, so nearer things cover farther ones. Touch areas for buttons
 * and the view are registered while drawing, only when this form is on top. The visible diagonal
 * range is cached and rebuilt when the camera moves or when other code sets apdat_.offscreenCamX_
 * to int.MaxValue.
 */
using game;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using surface;

namespace form
{
	/// <summary>
	/// GameForm, the drawing: the head-up line (date, funds, the soft keys as buttons), the port
	/// (chips row by row with the people, the bus and the ships of each row, so the nearer hide the
	/// farther), effects, speech bubbles, the cursor and its info line, or the sea chart; then the
	/// tutorials and the popup messages. The touch areas are registered here, only while this form is
	/// the top form.
	/// </summary>
	public partial class GameForm : MyFormBase
	{
		/** resPort_ の seb */
		private const int SEB_SMOKE = 8;
		/// <summary>
		/// Index of the splash sprite set in resPort_, drawn under each ship hull by DrawShip.
		/// </summary>
		private const int SEB_SPLASH = 9;
		/// <summary>
		/// Index of the mark drawn by DrawTerminalMarks over terminals waiting for demolition.
		/// </summary>
		private const int SEB_DESTRUCT_MARK = 10;

		/** 海が動く速さ (画質優先) */
		private const int SEA_ANIM_WAIT = 4;

		/** 描く範囲の上下のゆとり (高い建物) */
		private const int DRAW_MARGIN_TOP = 64;

		/** 情報の行の高さ */
		private const int INFO_LINE_H = 14;

		/** 港の絵: 対角線 (xi + yi) ごとの人・船 */
		private Vector[] actorRows_ = new Vector[0];

		/** 描く対角線の範囲 (カメラが動いたら計算し直す) */
		private int drawRow0_;
		/// <summary>
		/// Inclusive bounds of the diagonals whose chips are drawn. They are computed in DrawMap
		/// only when the camera position differs from the cached one.
		/// </summary>
		private int drawRow1_;
		/// <summary>
		/// Cached camera y that goes with apdat_.offscreenCamX_. It starts at int.MaxValue so the
		/// first DrawMap always computes the row range.
		/// </summary>
		private int offscreenCamY_ = int.MaxValue;

		/** 対角線ごとに並べる物 */
		private class Actor
		{
			/// <summary>
			/// The worker, human, bus or ship to draw; DrawActorRow picks the draw call by its
			/// runtime type.
			/// </summary>
			public object obj_;
			/// <summary>
			/// Sort key within a diagonal: the y used to place the actor (a ship's y includes its
			/// Ship.DEPTH offset). Smaller keys are drawn first, i.e. farther back.
			/// </summary>
			public int key_;
		}

		/// <summary>
		/// Nothing game-specific is drawn until Update or Init has run StartGame for the current
		/// save, because the check below compares apdat_.save_ with gameSave_ by reference. The HUD
		/// goes after the port or chart so the bar's buttons stay on top, and the tutorial and
		/// popups are drawn last, over everything.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			UpdateViewRect();
			if (apdat_.save_ == null || apdat_.port_ == null || apdat_.save_ != gameSave_)
			{
				return;
			}
			bool top = Active();
			if (state_ == STATE_MAP)
			{
				DrawSeaChart(g, top);
			}
			else
			{
				DrawPort(g, top);
			}
			DrawHud(g, top);
			apdat_.DrawTutorial(g, VIEW_Y - 20, VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			apdat_.DrawPopupMessage(g, VIEW_Y + VIEW_H, VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
		}

		/**
		 * 倉庫の在庫: 在庫のある品目のアイコンと数, 3 列
		 */
		public void DrawStockPanel(Graphics g, int x, int y, MapChip chip)
		{
			// A null stock array draws nothing. Only items with a positive count take a slot, so
			// the slots have no gaps. For example, the fourth shown item (n = 3) lands at column 0
			// of row 1, i.e. (x, y + 16). The index i still selects the item's icon from
			// apdat_.items_.
			int[] stocks = chip.GetStocks();
			int n = 0;
			for (int i = 0; stocks != null && i < stocks.Length; i++) {
				if (stocks[i] <= 0) {
					continue;
				}
				int px = x + (n % 3) * 60;
				int py = y + (n / 3) * 16;
				apdat_.DrawIcon(g, px, py, apdat_.items_[i].icon_);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(java.lang.JString.ValueOf(stocks[i]), px + 16, py);
				n++;
			}
		}

		// ==========================================================================
		// head-up
		// ==========================================================================

		/**
		 * 上の帯: 日付「<0>年 <1>月 <2>周」, 資金, 売れた商品のアイコン, 右にボタン
		 * (港: [海图] [菜单] ([跳过]), 海図: [菜单] [返回], 建設: [建造] [返回], 撤去: [拆除] [返回]).
		 * ボタンは押すとそのキーを送る.
		 */
		private void DrawHud(Graphics g, bool top)
		{
			Font font = g.GetFont(null);
			int width = VIEW_X + VIEW_W;
			g.SetColor(Graphics.GetColorOfRGB(40, 50, 90));
			g.FillRect(0, 0, width, VIEW_Y);
			g.SetColor(Graphics.GetColorOfRGB(120, 140, 200));
			g.DrawLine(0, VIEW_Y - 1, width, VIEW_Y - 1);

			int[] ints = apdat_.save_.ints;
			// The save counts year, month and week from zero, so each is shown plus one: ints 0,
			// 0, 0 read as year 1, month 1, week 1. The tab-separated values fill the <0>, <1>,
			// <2> slots of the LT template.
			string date = LT("<0>年 <1>月 <2>周", (ints[1] + 1) + "\t" + (ints[2] + 1) + "\t" + (ints[3] + 1));
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(date, 3, (VIEW_Y - font.GetHeight()) / 2);

			// ボタン (右から)
			int right = width - 2;
			// Buttons are laid out right to left. Each DrawButton returns its left edge, and 2 is
			// subtracted for a gap, so soft2 ends up rightmost, soft1 left of it and the sea-chart
			// button left of both.
			int soft2 = SoftLabelOf(false);
			if (soft2 != SOFT_NONE)
			{
				right = DrawButton(g, top, right, AppData.softLabels_[soft2], KEY_SOFT2) - 2;
			}
			// SoftLabelOf must give the same labels as SetModeSoftLabel in GameForm.cs, or the
			// drawn buttons would differ from the keys the form listens for.
			right = DrawButton(g, top, right, AppData.softLabels_[SoftLabelOf(true)], KEY_SOFT1) - 2;
			if (state_ == STATE_PORT && IsOpenedSeaChart())
			{
				right = DrawButton(g, top, right, LT("海图"), KEY_MAP) - 2;
			}

			// Funds are placed just left of the leftmost button and turn red when negative;
			// monthly upkeep and building can push them below zero.
			long money = apdat_.save_.lngs[0];
			string funds = LT("<0>Ｇ", AppData.CommaSeparate(money));
			int fundsX = right - 2 - font.StringWidth(funds);
			g.SetColor(money < 0 ? Graphics.GetColorOfRGB(255, 110, 110) : Graphics.GetColorOfRGB(255, 230, 120));
			g.DrawString(funds, fundsX, (VIEW_Y - font.GetHeight()) / 2);

			// 売れた商品: その枠のアイコンが跳ねる
			int iconX = fundsX - 14;
			// Only the first ints[13] sale slots are shown, and a slot is skipped once its counter
			// reaches SALE_FLASH (Update stops counting there) or when its commoditySlot_ entry is
			// -1. Each shown icon sits 14 pixels left of the one before.
			for (int i = 0; i < apdat_.saleEffectFrame_.Length && i < ints[13]; i++)
			{
				int frame = apdat_.saleEffectFrame_[i];
				if (frame >= SALE_FLASH || apdat_.commoditySlot_[i][0] == -1)
				{
					continue;
				}
				// The offset rises then falls over SALE_FLASH = 10 frames. Frame 3 gives bounce 3
				// and y 2; frame 5 gives bounce 5 and y 1; frame 9 gives bounce 1 and y 3.
				int bounce = (frame < SALE_FLASH / 2) ? frame : SALE_FLASH - frame;
				apdat_.DrawIcon(g, iconX, 3 - bounce / 2, 7 + i);
				iconX -= 14;
			}
		}

		/** 今の状態の soft1 (true) / soft2 (false) の番号 (SetModeSoftLabel と同じ) */
		private int SoftLabelOf(bool first)
		{
			// In the port state soft2 is the skip button only when MyConfig.SKIP_ENABLE is set;
			// otherwise SOFT_NONE, and DrawHud draws no soft2 button.
			if (state_ == STATE_BUILD)
			{
				return first ? SOFT_BUILD : SOFT_BACK;
			}
			if (state_ == STATE_DESTRUCT)
			{
				return first ? SOFT_DESTRUCT : SOFT_BACK;
			}
			if (state_ == STATE_MAP)
			{
				return first ? SOFT_MENU : SOFT_BACK;
			}
			if (first)
			{
				return SOFT_MENU;
			}
			return cfg.MyConfig.SKIP_ENABLE ? SOFT_SKIP : SOFT_NONE;
		}

		/** 右端 right のボタン. 左端を返す. */
		private int DrawButton(Graphics g, bool top, int right, string label, int keys)
		{
			Font font = g.GetFont(null);
			// Buttons are at least 30 pixels wide, with 4 pixels of padding on each side of the
			// label. Height fills the bar less 2 pixels top and bottom.
			int w = System.Math.Max(30, font.StringWidth(label) + 8);
			int h = VIEW_Y - 4;
			int x = right - w;
			int y = 2;
			g.SetColor(Graphics.GetColorOfRGB(70, 90, 160));
			g.FillRect(x, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(200, 210, 255));
			g.DrawRect(x, y, w - 1, h - 1);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(label, x + (w - font.StringWidth(label)) / 2, y + (h - font.GetHeight()) / 2);
			// Pressing the registered area sends the given key bits, so a button is read by the
			// same key checks as the physical soft key. It is registered only when this form is on
			// top, so a menu above it cannot be pressed through.
			if (top)
			{
				GameView.AddTouch(g, TOUCH_BUTTON, x, y, w, h, 0, TouchOption.Create().Keys(keys));
			}
			return x;
		}

		// ==========================================================================
		// port
		// ==========================================================================

		private void DrawPort(Graphics g, bool top)
		{
			// Water colour fills the whole view first, so any diagonal skipped by culling or any
			// chip with model id 0 shows as sea.
			g.SetColor(Graphics.GetColorOfRGB(40, 90, 170));
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			if (top)
			{
				AddViewTouch(g, VIEW_Y, VIEW_H);
			}
			// Clipping and the origin shift make everything up to PopOrigin draw in view-relative
			// coordinates. The pops must mirror the pushes. DrawInfo comes after them because it
			// places itself with VIEW_X and VIEW_Y.
			g.ClipRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, false);
			g.PushOrigin(VIEW_X, VIEW_Y, true);

			// Order sets layering: chips and actors first, then the destruct marks, smoke, cursor,
			// money effects, and speech bubbles on top.
			DrawMap(g);
			DrawTerminalMarks(g);
			DrawSmokes(g);
			DrawCursor(g);
			apdat_.DrawEffectSurplus(g, camX_, camY_);
			DrawBubbles(g);

			g.PopOrigin();
			g.PopClip();
			DrawInfo(g);
		}

		/** 港・海図のドラッグとタップの範囲. ドラッグ中は画面の外へ出ても追う. */
		private void AddViewTouch(Graphics g, int y, int h)
		{
			// When view_.CheckFirstTouch(TOUCH_VIEW) holds, a 2000 × 2000 area is registered with
			// flag 40 so the drag keeps reporting after the finger leaves the view. Otherwise only
			// the visible view rectangle is touchable.
			if (view_.CheckFirstTouch(TOUCH_VIEW))
			{
				GameView.AddTouch(g, TOUCH_VIEW, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
			}
			else
			{
				GameView.AddTouch(g, TOUCH_VIEW, VIEW_X, y, VIEW_W, h, 0, TouchOption.Drag(1, 1));
			}
		}

		/**
		 * チップを対角線 (xi + yi) の奥から順に描き, 各対角線のあとにそこに立つ人・バス・船を
		 * 奥から描く. 船の奥行きは Ship.DEPTH だけずらす (貨物船は岸のクレーンの下).
		 */
		private void DrawMap(Graphics g)
		{
			Port port = apdat_.port_;
			MapChip[][] chips = port.chips_;
			int height = chips.Length;
			int width = port.GetWidthNum();
			// Diagonal index = xi + yi, so a port 3 wide and 2 high has diagonals 0 to 3.
			int maxRow = width + height - 2;

			// カメラが動いた, チップが変わった時だけ描く範囲を計算し直す
			if (apdat_.offscreenCamX_ != camX_ || offscreenCamY_ != camY_)
			{
				// Camera pixels are turned into a diagonal index by floor division by Port.STEP_Y,
				// widened by one chip height above and DRAW_MARGIN_TOP below. FloorDiv rounds down
				// for a camera above the map, where the value is negative.
				drawRow0_ = AppData.ClampMin(FloorDiv(camY_ - Port.SIZE_H, Port.STEP_Y), 0);
				drawRow1_ = AppData.ClampMax(FloorDiv(camY_ + VIEW_H + DRAW_MARGIN_TOP, Port.STEP_Y), maxRow);
				apdat_.offscreenCamX_ = camX_;
				offscreenCamY_ = camY_;
			}

			// Actor lists are rebuilt every frame, and actors are drawn for every diagonal, even
			// ones whose chips are culled.
			CollectActors(maxRow);
			// List 0 holds actors whose cell lies before diagonal 0, so they go under every chip.
			DrawActorRow(g, 0);
			for (int row = 0; row <= maxRow; row++)
			{
				if (row >= drawRow0_ && row <= drawRow1_)
				{
					// Cells on diagonal row run from xi = max(row − (height − 1), 0) to min(row,
					// width − 1), with yi = row − xi. In the 3 × 2 example, row 3 gives only xi =
					// 2, i.e. chips[1][2].
					int x0 = AppData.ClampMin(row - (height - 1), 0);
					int x1 = AppData.ClampMax(row, width - 1);
					for (int xi = x0; xi <= x1; xi++)
					{
						MapChip chip = chips[row - xi][xi];
						DrawChip(g, chip);
						// The redraw_ flag is cleared only for chips actually drawn this frame.
						chip.redraw_ = false;
					}
				}
				// Actors on diagonal row are stored at index row + 1 by AddActor, so they are
				// painted right after that diagonal's chips and before the next, nearer one.
				DrawActorRow(g, row + 1);
			}
			DrawActorRow(g, maxRow + 2);
		}

		/** 人・バス・船を対角線ごとに, 奥 (y の小さい方) から並べる */
		private void CollectActors(int maxRow)
		{
			// The list array holds maxRow + 3 entries (one before diagonal 0, one per diagonal,
			// one after the last). It is reallocated only when the port size changes; otherwise
			// the lists are emptied and reused.
			if (actorRows_.Length != maxRow + 3)
			{
				actorRows_ = new Vector[maxRow + 3];
				for (int i = 0; i < actorRows_.Length; i++)
				{
					actorRows_[i] = new Vector();
				}
			}
			for (int i = 0; i < actorRows_.Length; i++)
			{
				actorRows_[i].RemoveAllElements();
			}
			Vector workers = apdat_.port_.workers_;
			for (int i = 0; i < workers.Size(); i++)
			{
				Worker w = (Worker)workers.ElementAt(i);
				if (w.state_ != Worker.STATE_INDOOR)
				{
					AddActor(w, w.x_, w.y_, maxRow);
				}
			}
			Vector humans = apdat_.humans_;
			for (int i = 0; i < humans.Size(); i++)
			{
				Human h = (Human)humans.ElementAt(i);
				if (h.Visible())
				{
					AddActor(h, (int)h.x_, (int)h.y_, maxRow);
				}
			}
			if (apdat_.bus_ != null)
			{
				AddActor(apdat_.bus_, (int)apdat_.bus_.x_, (int)apdat_.bus_.y_, maxRow);
			}
			Vector ships = apdat_.ships_;
			for (int i = 0; i < ships.Size(); i++)
			{
				Ship s = (Ship)ships.ElementAt(i);
				if (s.CheckPortInside())
				{
					// Ship.DEPTH shifts only the sort y, not where the ship is drawn, moving the
					// ship to a later diagonal or a later slot in its list. A type outside the
					// table gets no shift.
					int depth = (s.type_ >= 0 && s.type_ < Ship.DEPTH.Length) ? Ship.DEPTH[s.type_] : 0;
					AddActor(s, (int)s.x_, (int)s.y_ + depth, maxRow);
				}
			}
		}

		private void AddActor(object obj, int x, int y, int maxRow)
		{
			// tmp_ is a shared buffer also used by other helpers, so the cell values are read at
			// once before any other call can overwrite them.
			int[] cell = apdat_.GetCellLocation(x, y, tmp_);
			// Clamping to −1..maxRow + 1 and adding 1 maps every position, even off the map, to a
			// valid index 0..maxRow + 2.
			int row = AppData.Clamp(cell[0] + cell[1], -1, maxRow + 1) + 1;
			Vector list = actorRows_[row];
			Actor actor = new Actor();
			actor.obj_ = obj;
			actor.key_ = y;
			int pos = list.Size();
			// Insertion from the end keeps each list sorted by key_ and stable: equal keys stay in
			// arrival order. Inserting 20 into keys [10, 20, 30] steps back past 30 only and gives
			// [10, 20, 20, 30].
			while (pos > 0 && ((Actor)list.ElementAt(pos - 1)).key_ > y)
			{
				pos--;
			}
			list.InsertElementAt(actor, pos);
		}

		private void DrawActorRow(Graphics g, int index)
		{
			Vector list = actorRows_[index];
			for (int i = 0; i < list.Size(); i++)
			{
				object obj = ((Actor)list.ElementAt(i)).obj_;
				if (obj is Worker)
				{
					((Worker)obj).Draw(g, camX_, camY_);
				}
				else if (obj is Human)
				{
					((Human)obj).Draw(g, camX_, camY_);
				}
				else if (obj is Bus)
				{
					((Bus)obj).Draw(g, camX_, camY_);
				}
				else if (obj is Ship)
				{
					// Ships are drawn by the form, not by themselves, because their sprites come
					// from this form's resShips_ packs.
					DrawShip(g, (Ship)obj);
				}
			}
		}

		/**
		 * チップ: 建設中は resOptChip_ (建設の段階 GetBuildFrame), でなければ resChip_ (sebId_ が
		 * 100 以上なら季節のチップの sebId_ % 100) のフレーム GetFrame(). 画質優先なら海が動く.
		 */
		private void DrawChip(Graphics g, MapChip chip)
		{
			ChipModel model = chip.GetModel();
			// Model id 0 draws nothing, leaving the sea fill visible.
			if (model.id_ == 0)
			{
				return;
			}
			int x = chip.drawX_ - camX_;
			int y = chip.drawY_ - camY_;
			// Only horizontal culling happens here; vertical culling comes from the diagonal range
			// in DrawMap.
			if (x + Port.SIZE_W < 0 || x > VIEW_W)
			{
				return;
			}
			// While a chip is under construction its stage frame from resOptChip_ replaces the
			// normal picture. If that sprite set is missing, the normal chip is drawn instead.
			if (chip.buildWait_ > 0 && chip.buildMaxWait_ > 0)
			{
				Seb build = GetSeb(resOptChip_, model.sebId_ % 100);
				if (build != null)
				{
					build.DrawFrame(g, x, y, resOptChip_.img, chip.GetBuildFrame(), -1);
					return;
				}
			}
			ResourceManager res = GetChipResource(model);
			Seb seb = GetSeb(res, model.sebId_ % 100);
			if (seb == null)
			{
				return;
			}
			int frame = chip.GetFrame();
			if (quality_ && model.IsSeaAnimation() && seb.GetMaxFrame() > 0)
			{
				// With quality on, sea chips step one frame every SEA_ANIM_WAIT = 4 game frames,
				// offset by their own frame. Base frame 1, frame_ 42 and 4 frames give (1 + 10) %
				// 4 = 3.
				frame = (frame + frame_ / SEA_ANIM_WAIT) % seb.GetMaxFrame();
			}
			seb.DrawFrame(g, x, y, res.img, frame, -1);
		}

		private ResourceManager GetChipResource(ChipModel model)
		{
			// Model sebId_ of 100 or more selects the seasonal pack loaded by LoadSeasonChips;
			// callers then take sebId_ % 100 as the index inside the chosen pack.
			return (model.sebId_ >= 100) ? resChipSeason_ : resChip_;
		}

		private static Seb GetSeb(ResourceManager res, int index)
		{
			// Returns null for a missing pack or an index outside it, so callers skip drawing
			// instead of failing.
			if (res == null || index < 0 || index >= res.seb.Length)
			{
				return null;
			}
			return res.seb[index];
		}

		/**
		 * 船: 水しぶき (splashEnable_, splashFrame_; resPort_ seb 9) の上に船体
		 * (resShips_[GetPortShipResId(type_)] seb 0 のフレーム angle_)
		 */
		private void DrawShip(Graphics g, Ship ship)
		{
			// The hull frame is the ship's angle_, so the sprite set holds one frame per
			// direction. The splash is drawn first so it sits under the hull.
			ResourceManager res = resShips_[apdat_.GetPortShipResId(ship.type_)];
			int x = (int)ship.x_ - camX_;
			int y = (int)ship.y_ - camY_;
			if (ship.splashEnable_ && ship.splashFrame_ >= 0)
			{
				Seb splash = GetSeb(resPort_, SEB_SPLASH);
				if (splash != null && splash.GetMaxFrame() > 0)
				{
					splash.DrawFrame(g, x, y, resPort_.img, ship.splashFrame_ % splash.GetMaxFrame(), -1);
				}
			}
			Seb hull = GetSeb(res, 0);
			if (hull != null)
			{
				hull.DrawFrame(g, x, y, res.img, ship.angle_, -1);
			}
		}

		/** 撤去予定のターミナル: 印 (resPort_ seb 10) と「预计拆毁地」 */
		private void DrawTerminalMarks(Graphics g)
		{
			Vector terminals = apdat_.port_.terminals_;
			Seb mark = GetSeb(resPort_, SEB_DESTRUCT_MARK);
			for (int i = 0; i < terminals.Size(); i++)
			{
				Terminal terminal = (Terminal)terminals.ElementAt(i);
				if (terminal.state_ != Terminal.STATE_DESTRUCTION)
				{
					continue;
				}
				// The mark and label are centred on cell (x_ + 1, y_ + 1) of the terminal.
				int[] pos = apdat_.GetCellCenterPosition(terminal.x_ + 1, terminal.y_ + 1, tmp_);
				int x = pos[0] - camX_;
				int y = pos[1] - camY_;
				if (mark != null)
				{
					mark.Draw(g, x, y, resPort_.img, -1);
				}
				AppData.DrawTextLayout(g, LT("预计拆毁地"), x - 20, y - 10, 60, 20, Graphics.GetColorOfRGB(0xFF, 0xFF, 200), 10, 32);
			}
		}

		/** 煙: 撤去の煙, 工場の煙突 (MapChip の煙のフレーム), 船の煙 (smokes_) ; resPort_ seb 8 */
		private void DrawSmokes(Graphics g)
		{
			// All three smoke kinds share resPort_ sprite set 8; without it no smoke is drawn.
			Seb smoke = GetSeb(resPort_, SEB_SMOKE);
			if (smoke == null)
			{
				return;
			}
			Vector smokes = apdat_.destructSmokes_;
			for (int i = 0; i < smokes.Size(); i++)
			{
				int[] s = (int[])smokes.ElementAt(i);
				// Demolition smokes are {x, y, frame} arrays; UpdateSmokes advances the frame and
				// drops each one after its last frame.
				smoke.DrawFrame(g, s[0] + Port.STEP_X - camX_, s[1] + Port.STEP_Y - camY_, resPort_.img, s[2], -1);
			}

			Vector plants = apdat_.port_.GetPlants();
			for (int i = 0; i < plants.Size(); i++)
			{
				MapChip chip = (MapChip)plants.ElementAt(i);
				ChipModel model = chip.GetModel();
				Seb seb = GetSeb(GetChipResource(model), model.sebId_ % 100);
				for (int f = 0; f < model.GetFunnelNum(); f++)
				{
					int frame = chip.GetSmokeFrame(f);
					// A smoke frame of -1 means that funnel is not smoking now.
					if (frame == -1)
					{
						continue;
					}
					// 煙突の位置: チップの絵の層 f の上の真ん中
					int x = chip.drawX_ + Port.STEP_X;
					int y = chip.drawY_;
					// Sprite layer f of the chip's current frame places funnel f: the x is layer
					// offset sp[6] plus half of sp[4], the y is sp[7]. Without sprite data the
					// smoke falls back to the chip's top middle.
					int[] sp = (seb != null) ? seb.GetSprite(chip.GetFrame(), f) : null;
					if (sp != null)
					{
						x = chip.drawX_ + sp[6] + sp[4] / 2;
						y = chip.drawY_ + sp[7];
					}
					smoke.DrawFrame(g, x - camX_, y - camY_, resPort_.img, frame, -1);
				}
			}

			Vector ships = apdat_.ships_;
			for (int i = 0; i < ships.Size(); i++)
			{
				Ship ship = (Ship)ships.ElementAt(i);
				if (!ship.CheckPortInside() || ship.smokes_ == null)
				{
					continue;
				}
				for (int f = 0; f < ship.smokes_.Length; f++)
				{
					int[] s = ship.smokes_[f];
					// Only ship smoke entries whose s[3] is 1 are drawn, at s[0], s[1] with frame
					// s[2].
					if (s[3] == 1)
					{
						smoke.DrawFrame(g, s[0] - camX_, s[1] - camY_, resPort_.img, s[2], -1);
					}
				}
			}
		}

		/**
		 * 吹き出し (fukidashiNo_ != -1): チップ, ワーカー, 客, 船. 絵の上の真ん中から.
		 */
		private void DrawBubbles(Graphics g)
		{
			Port port = apdat_.port_;
			MapChip[][] chips = port.chips_;
			// Bubbles are drawn in four passes (chips, workers, humans, ships), so a later pass
			// covers an earlier one where they overlap.
			for (int yi = 0; yi < chips.Length; yi++)
			{
				for (int xi = 0; xi < chips[yi].Length; xi++)
				{
					MapChip chip = chips[yi][xi];
					if (chip.fukidashiNo_ == -1)
					{
						continue;
					}
					int x = chip.drawX_ - camX_;
					int y = chip.drawY_ - camY_;
					int[] rect = null;
					ChipModel model = chip.GetModel();
					Seb seb = GetSeb(GetChipResource(model), model.sebId_ % 100);
					if (seb != null)
					{
						rect = apdat_.GetBRectSeb(seb, x, y, chip.GetFrame());
					}
					// A chip bubble sits at the top middle of its sprite's bounding box. If the
					// box is missing or has zero width, it falls back to x + STEP_X at the chip's
					// draw y.
					if (rect != null && rect[2] > 0)
					{
						apdat_.DrawFukidashi(g, rect[0] + rect[2] / 2, rect[1], chip.fukidashiNo_);
					}
					else
					{
						apdat_.DrawFukidashi(g, x + Port.STEP_X, y, chip.fukidashiNo_);
					}
				}
			}
			Vector workers = port.workers_;
			for (int i = 0; i < workers.Size(); i++)
			{
				Worker w = (Worker)workers.ElementAt(i);
				if (w.fukidashiNo_ == -1)
				{
					continue;
				}
				int[] rect = w.GetBoundingRect(camX_, camY_);
				if (rect != null)
				{
					apdat_.DrawFukidashi(g, rect[0] + rect[2] / 2, rect[1], w.fukidashiNo_);
				}
			}
			Vector humans = apdat_.humans_;
			for (int i = 0; i < humans.Size(); i++)
			{
				Human h = (Human)humans.ElementAt(i);
				if (h.fukidashiNo_ == -1)
				{
					continue;
				}
				int[] rect = h.GetBoundingRect(camX_, camY_);
				if (rect != null)
				{
					apdat_.DrawFukidashi(g, rect[0] + rect[2] / 2, rect[1], h.fukidashiNo_);
				}
			}
			Vector ships = apdat_.ships_;
			for (int i = 0; i < ships.Size(); i++)
			{
				Ship s = (Ship)ships.ElementAt(i);
				if (s.fukidashiNo_ == -1 || !s.CheckPortInside())
				{
					continue;
				}
				int[] rect = GetShipRect(s);
				if (rect != null)
				{
					apdat_.DrawFukidashi(g, rect[0] + rect[2] / 2, rect[1], s.fukidashiNo_);
				}
			}
		}

		/**
		 * カーソル: 港では黄色, 建設では建てるものの影と足場 (建てられれば緑, でなければ赤),
		 * 撤去では壊すもの (ターミナルはその範囲) を赤/灰.
		 */
		private void DrawCursor(Graphics g)
		{
			if (state_ == STATE_BUILD && buildId_ >= 0)
			{
				// The whole placement shares one colour: green when CanBuild accepts the cursor
				// cell, red otherwise.
				bool ok = CanBuild(buildId_, buildTerminal_, cursorXi_, cursorYi_);
				int color = ok ? Graphics.GetColorOfRGB(80, 255, 80) : Graphics.GetColorOfRGB(255, 60, 60);
				if (buildTerminal_)
				{
					MapChip[][] template = apdat_.terminalChips_[buildId_];
					for (int r = 0; r < template.Length; r++)
					{
						for (int c = 0; c < template[r].Length; c++)
						{
							ChipModel model = template[r][c].GetModel();
							if (model.id_ == 0 || model.IsSea())
							{
								continue;
							}
							// Template row r goes on yi + r − 1, the same offset CanBuild checks,
							// so the ghost shows exactly the cells that would be built. Empty (id
							// 0) and sea template chips get neither ghost nor frame.
							DrawGhost(g, model, template[r][c].GetFrame(), cursorXi_ + c, cursorYi_ + r - 1);
							DrawCellFrame(g, cursorXi_ + c, cursorYi_ + r - 1, color);
						}
					}
				}
				else
				{
					ChipModel model = apdat_.chipModels_[buildId_];
					DrawGhost(g, model, model.frame_, cursorXi_, cursorYi_);
					DrawCellFrame(g, cursorXi_, cursorYi_, color);
				}
				return;
			}
			if (state_ == STATE_DESTRUCT)
			{
				object target = GetDestructTarget(cursorXi_, cursorYi_);
				int color = (target != null) ? Graphics.GetColorOfRGB(255, 60, 60) : Graphics.GetColorOfRGB(160, 160, 160);
				Terminal terminal = target as Terminal;
				if (terminal != null)
				{
					MapChip[][] template = apdat_.terminalChips_[terminal.id_];
					// A terminal's frames cover template rows 1 to Length − 2 and columns 0 to
					// Length − 2, starting at the terminal's own x_, y_.
					for (int r = 1; r < template.Length - 1; r++)
					{
						for (int c = 0; c < template[r].Length - 1; c++)
						{
							DrawCellFrame(g, terminal.x_ + c, terminal.y_ + r, color);
						}
					}
				}
				else
				{
					DrawCellFrame(g, cursorXi_, cursorYi_, color);
				}
				return;
			}
			// The port cursor blinks: it is hidden when (frame_ / 6) % 4 is 3, i.e. for 6 of every
			// 24 frames (frame_ 18 to 23, 42 to 47, …).
			if ((frame_ / 6) % 4 != 3)
			{
				DrawCellFrame(g, cursorXi_, cursorYi_, Graphics.GetColorOfRGB(255, 230, 0));
			}
		}

		/** 建てるものの影 */
		private void DrawGhost(Graphics g, ChipModel model, int frame, int xi, int yi)
		{
			ResourceManager res = GetChipResource(model);
			Seb seb = GetSeb(res, model.sebId_ % 100);
			if (seb == null)
			{
				return;
			}
			int[] pos = apdat_.GetCellPosition(xi, yi, tmp_);
			// The render mode is changed only for the ghost sprite and set back to (0, 0xff, 0),
			// so later drawing is unaffected.
			g.SetRenderMode(1, 0xA0, 0x60);
			seb.DrawFrame(g, pos[0] - camX_, pos[1] - camY_, res.img, frame, -1);
			g.SetRenderMode(0, 0xff, 0);
		}

		/** マスの菱形の枠 */
		private void DrawCellFrame(Graphics g, int xi, int yi, int color)
		{
			int[] pos = apdat_.GetCellPosition(xi, yi, tmp_);
			int x = pos[0] - camX_;
			int y = pos[1] - camY_;
			int w = Port.SIZE_W;
			int h = Port.SIZE_H;
			g.SetColor(color);
			// Four lines join the midpoints of the cell's SIZE_W × SIZE_H box, giving the
			// isometric diamond.
			g.DrawLine(x + w / 2, y, x + w, y + h / 2);
			g.DrawLine(x + w, y + h / 2, x + w / 2, y + h);
			g.DrawLine(x + w / 2, y + h, x, y + h / 2);
			g.DrawLine(x, y + h / 2, x + w / 2, y);
		}

		/**
		 * 港の表示範囲の上の情報の行: カーソルのマスとその上のもの. 建設では建てるものと値段,
		 * 建てられるか; 撤去では壊すものと費用.
		 */
		private void DrawInfo(Graphics g)
		{
			string line1 = null;
			string line2 = null;
			MapChip chip = apdat_.GetOnCell(cursorXi_, cursorYi_);
			// Cell label: the name of the chip's model and its coordinates. Off the map the name
			// is empty.
			string cell = LT("<0>(<1>,<2>)", ((chip != null) ? chip.GetModel().name_ : string.Empty) + "\t" + cursorXi_ + "\t" + cursorYi_);
			if (state_ == STATE_BUILD && buildId_ >= 0)
			{
				int price = GetBuildPrice(buildId_, buildTerminal_);
				line1 = LT("建造『<0>』 <1>Ｇ", GetBuildName(buildId_, buildTerminal_) + "\t" + AppData.CommaSeparate(price));
				// Funds are checked before placement, so a placement that is also invalid still
				// reports the lack of money.
				if (price > apdat_.save_.lngs[0])
				{
					line2 = LT("<0> 资金不够", cell);
				}
				else if (CanBuild(buildId_, buildTerminal_, cursorXi_, cursorYi_))
				{
					line2 = LT("<0> 可以建造", cell);
				}
				else
				{
					line2 = LT("<0> 不能建造", cell);
				}
			}
			else if (state_ == STATE_DESTRUCT)
			{
				line1 = LT("拆除");
				object target = GetDestructTarget(cursorXi_, cursorYi_);
				Terminal terminal = target as Terminal;
				if (target == null)
				{
					line2 = LT("<0> 不能拆除", cell);
				}
				else if (terminal != null && terminal.state_ == Terminal.STATE_DESTRUCTION)
				{
					line2 = LT("『<0>』 预计拆毁", apdat_.terminals_[terminal.id_].name_);
				}
				else if (terminal != null)
				{
					line2 = LT("拆除『<0>』 <1>Ｇ", apdat_.terminals_[terminal.id_].name_ + "\t" + AppData.CommaSeparate(terminal.GetDestructCost()));
				}
				else
				{
					line2 = LT("拆除『<0>』 <1>Ｇ", ((MapChip)target).GetModel().name_ + "\t" + AppData.CommaSeparate(((MapChip)target).GetDestructCost()))
						+ " " + LT("(<0>,<1>)", cursorXi_ + "\t" + cursorYi_);
				}
			}
			else
			{
				Ship ship = GetShipAtCursor();
				if (ship != null)
				{
					line1 = LT("<0> 『<1>』", cell + "\t" + ship.name_);
				}
				else
				{
					line1 = cell;
				}
			}
			// The translucent box grows to two lines (30 pixels) only when a second line exists.
			int lines = (line2 != null) ? 2 : 1;
			g.SetRenderMode(1, 0x90, 0x70);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 40));
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, lines * INFO_LINE_H + 2);
			g.SetRenderMode(0, 0xff, 0);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(line1, VIEW_X + 3, VIEW_Y + 1);
			if (line2 != null)
			{
				g.DrawString(line2, VIEW_X + 3, VIEW_Y + 1 + INFO_LINE_H);
			}
		}

		// ==========================================================================
		// sea chart
		// ==========================================================================

		/**
		 * 海図 (AppData.DrawMapMode: 海図, 航路, 国, 船, 敵, 戦闘, 照準と選んだもの) と操作の説明
		 */
		private void DrawSeaChart(Graphics g, bool top)
		{
			g.SetColor(Graphics.GetColorOfRGB(20, 30, 60));
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
			if (top)
			{
				// The chart's touch area covers only the chart band (MAPVIEW_Y with height
				// MAP_VIEW_H), not the battle strip below it.
				AddViewTouch(g, apdat_.MAPVIEW_Y, MAP_VIEW_H);
			}
			apdat_.DrawMapMode(g);
			int y = apdat_.MAPVIEW_Y + MAP_VIEW_H + MAP_BATTLE_H + 4;
			// The help line is drawn below the chart and battle strip only if it fits inside the
			// view.
			if (y + INFO_LINE_H < VIEW_Y + VIEW_H)
			{
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(LT("海图：选择国家或敌人"), VIEW_X + 4, y);
			}
		}

		private static int FloorDiv(int a, int b)
		{
			int q = a / b;
			// Rounds toward negative infinity where C# division truncates toward zero:
			// FloorDiv(-5, 4) starts at -1, the remainder is nonzero and the signs differ, so it
			// returns -2.
			if ((a % b != 0) && ((a < 0) != (b < 0)))
			{
				q--;
			}
			return q;
		}
	}
}
