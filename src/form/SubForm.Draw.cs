/*
 * Draws one pop-up sub-form per frame, picking the layout from type_ in a long if/else chain, and
 * registers touch areas through GameView.AddTouch over the same rectangles it paints, so input
 * lines up with what is on screen. Most branches center themselves vertically with offsetY =
 * (VIEW_H - 240) / 2, draw a frame through apdat_.DrawWindow and DrawBox, then lay out rows whose
 * highlight and cursor follow select_, scrollValue_ and menuInSelect_. AppData.ERR_FORM_LINE is
 * overwritten with a marker number as drawing passes checkpoints. Several branches also step
 * animation counters (frame_, buildFrame_, workerFrame_, eventAnim_), so Draw changes state as
 * well as painting. After the chain the origin is reset, and touch areas are thrown away while the
 * short touch-invalid window is still open.
 */
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.util;
using java.lang;

using game;
using main;

namespace form {
	public partial class SubForm : MyFormBase {
		/**
		 * 描画を行います。
		 */
		public override void Draw(Graphics g) {
			// The base class draws before the hide check, so its output still appears on frames
			// where untilActiveHide_ suppresses the rest of this form.
			base.Draw(g);
			// While untilActiveHide_ is set the method leaves here, so no touch areas are
			// registered for this form and the origin reset and touch clearing at the end are
			// skipped as well.
			if (untilActiveHide_) {
				// クリック待ちの場合は描画しない
				return;
			}

			// エラー行番号の初期化
			AppData.ERR_FORM_LINE = 0;

			// The font is read once and reused by every StringWidth call below, which right-aligns
			// text by subtracting its full width from an x position or centers it by subtracting
			// half.
			Font font = g.GetFont((Font)null);

			// offscreenCamX_ is pushed to int.MaxValue on every draw; only the build-selection
			// branch sets it back to 0, and only on the frame where its opening animation starts.
			apdat_.offscreenCamX_ = int.MaxValue;
			// The dialog, save and no-mymenu types share one layout: a message window with a
			// centered row of choice buttons taken from selectButtons_.
			if (type_ == TYPE_DIALOG || type_ == TYPE_SAVE || type_ == TYPE_NO_MYMENU) {
				// メッセージ
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				// GetFormIndex returns -1 when the title form is not registered; while it is, the
				// window is centered against the live game height instead of the fixed VIEW_H,
				// e.g. a height of 280 gives offsetY = 20.
				if (formMan_.GetFormIndex(apdat_.frmTitle_) != -1) {
					offsetY = (view_.GetGameHeight() - 240) / 2;
				}
				apdat_.DrawWindow(g, 210, 110, offsetY, LT("消息"));
				apdat_.DrawBox(g, 26, 90 + offsetY, 213, 148 + offsetY);
				// The text layout is drawn at its stored position shifted by offsetY, so the
				// message moves with the window when the centering changes.
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
				AppData.ERR_FORM_LINE = 1;

				// 文字の横幅の最大値を求める
				int selectMaxWidth = 0;
				// The widest label is measured first so every button gets the same highlight and
				// touch width, whatever the length of its own text.
				for (int i = 0; i < selectButtons_.Length; i++) {
					int w = font.StringWidth(selectButtons_[i]);
					if (selectMaxWidth < w) selectMaxWidth = w;
				}
				// Two extra pixels keep the highlight bar from touching the edges of the widest
				// label.
				selectMaxWidth += 2;

				AppData.ERR_FORM_LINE = 2;
				int span = 68;
				for (int i = 0; i < selectButtons_.Length; i++) {
					// Buttons are spaced 68 px apart and centered around x = 120: two buttons land
					// at 86 and 154, three at 52, 120 and 188.
					int x = 120 - (selectButtons_.Length - 1) * span / 2 + i * span;
					if (i == select_) {
						// 塗りつぶし
						g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
						// The highlight is painted before the label so the white text lands on top
						// of the filled bar.
						g.FillRect(x - selectMaxWidth / 2, 154 + offsetY, selectMaxWidth, 14);
					}
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					// Each label is centered on its own x by subtracting half of its own width,
					// not half of the shared maximum.
					g.DrawString(selectButtons_[i], x - font.StringWidth(selectButtons_[i]) / 2, 155 + offsetY);
					// With a single button the rectangle-less AddTouch(2) form is used; with
					// several, each button gets its own area widened by 5 px on both sides.
					if (selectButtons_.Length == 1) {
						surface.GameView.AddTouch(2);
					} else {
						// The touch id ORs the button index into 0x020000, so the index has to
						// stay below 0x10000 or it would spill into the high part of the id.
						surface.GameView.AddTouch(g, 2, x - selectMaxWidth / 2 - 5, 154 + offsetY, selectMaxWidth + 10, 14, 0x020000 | i);
					}
				}
				AppData.ERR_FORM_LINE = 3;
			} else if (type_ == TYPE_MAIN_MENU) {
				// frame_ is pinned to maxFrame here, so every frame_ / maxFrame scale below is
				// exactly 1 and the main-menu window always appears at full size, unlike the
				// growing build window.
				int maxFrame = 3;
				frame_ = maxFrame;

				int winX = 64;
				int winY = 24;
				int winW = 173;
				int winH = 167;
				int graphW = 144;
				// The graph is centered in the window: 64 + 173 / 2 - 144 / 2 = 64 + 86 - 72 = 78.
				int graphX = winX + winW / 2 - graphW / 2;
				int graphH = 15;

				AppData.ERR_FORM_LINE = 4;
				// The framed window is drawn only for the plant and material menus; other
				// main-menu entries get no frame from this method.
				if (menus_[select_][0] == MENU_PLANT || menus_[select_][0] == MENU_MATERIAL) {
					// ウインドウ枠
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// Four outlines nest one pixel inside each other, each scaled by frame_ /
					// maxFrame; the closing fill is not scaled because frame_ already equals
					// maxFrame in this branch.
					g.DrawRect(winX, winY, winW * frame_ / maxFrame, winH * frame_ / maxFrame);
					g.SetColor(Graphics.GetColorOfRGB(52, 38, 53));
					g.DrawRect(winX, winY, (winW - 1) * frame_ / maxFrame, (winH - 1) * frame_ / maxFrame);
					g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
					g.DrawRect(winX + 1, winY + 1, (winW - 2) * frame_ / maxFrame, (winH - 2) * frame_ / maxFrame);
					g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
					g.DrawRect(winX + 1, winY + 1, (winW - 3) * frame_ / maxFrame, (winH - 3) * frame_ / maxFrame);
					g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
					g.FillRect(winX + 2, winY + 2, winW - 4, winH - 4);
				}
				AppData.ERR_FORM_LINE = 5;
				// The plant menu lists one row per commodity slot, with a demand graph for the
				// slot under menuInSelect_ below the rows.
				if (menus_[select_][0] == MENU_PLANT) {
					// 商品スロット
					AppData.ERR_FORM_LINE = 6;
					int top = 35;
					int slotY = top;
					apdat_.DrawBox(g, 70, top - 5, 232, 170 + top - 20);
					AppData.ERR_FORM_LINE = 7;
					// The slot count is read from save_.ints[13], so commoditySlot_ must hold at
					// least that many entries; each row is 40 px tall.
					for (int slot = 0; slot < apdat_.save_.ints[13]; slot++) {
						int slotX = 72;
						int[] commodity = apdat_.commoditySlot_[slot];
						int itemId = commodity[0];
						// An item id of -1 marks an empty slot, drawn with frame 0 of seb 28 and a
						// grey placeholder label.
						if (itemId == -1) {
							apdat_.resCom_.seb[28].DrawFrame(g, slotX, slotY, apdat_.resCom_.img, 0, -1);
							apdat_.DrawIcon(g, slotX + 5, slotY + 5, 7 + slot);
							// The selection highlight is filled before the label so the text sits
							// on top of it.
							if (menuInSelect_ == slot && menuIn_) {
								g.SetColor(Graphics.GetColorOfRGB(166, 216, 252));
								g.FillRect(slotX + 29, slotY + 10, 88, 14);
							}
							AppData.DrawTextLayout(g, LT("商品未登录"), slotX + 27, slotY + 11, 95, 12, Graphics.GetColorOfRGB(128, 128, 128), 12, 34);
						} else {
							// Filled slots use frame 1 + commodity[1], so the production flag (0
							// or 1, shown as OFF or ON below) picks frame 1 or 2.
							apdat_.resCom_.seb[28].DrawFrame(g, slotX, slotY, apdat_.resCom_.img, 1 + commodity[1], -1);
							apdat_.DrawIcon(g, slotX + 5, slotY + 5, 7 + slot);
							AppData.DrawStringCover(g, LT("商品"), slotX + 27, slotY + 2, Graphics.GetColorOfRGB(128, 128, 128), 8);
							AppData.DrawStringCover(g, LT("人气"), slotX + 120, slotY + 2, Graphics.GetColorOfRGB(128, 128, 128), 8);
							AppData.DrawStringCover(g, LT("库存"), slotX + 40, slotY + 27, Graphics.GetColorOfRGB(128, 128, 128), 8);
							AppData.DrawStringCover(g, LT("价格"), slotX + 100, slotY + 27, Graphics.GetColorOfRGB(128, 128, 128), 8);
							AppData.DrawTextLayout(g, LT("个"), slotX + 88, slotY + 27, 12, 9, Graphics.GetColorOfRGB(0, 0, 0), 9, 32);
							AppData.DrawStringCover(g, LT("Ｇ"), slotX + 144, slotY + 27, Graphics.GetColorOfRGB(0, 0, 0), 11);
							AppData.DrawTextLayout(g, LT("生产"), slotX + 2, slotY + 26, 30, 9, Graphics.GetColorOfRGB(128, 128, 128), 9, 32);
							// commodity[1] == 1 draws a green ON; any other value draws a red OFF.
							if (commodity[1] == 1) {
								AppData.DrawTextLayout(g, LT("ON"), slotX + 25, slotY + 26, 16, 10, Graphics.GetColorOfRGB(0, 128, 0), 8, 34);
							} else {
								AppData.DrawTextLayout(g, LT("OFF"), slotX + 25, slotY + 26, 16, 10, Graphics.GetColorOfRGB(255, 0, 0), 8, 34);
							}
							if (menuInSelect_ == slot && menuIn_) {
								g.SetColor(Graphics.GetColorOfRGB(166, 216, 252));
								g.FillRect(slotX + 29, slotY + 10, 88, 14);
							}
							// Demand arrays are indexed by demand id, not item id, so the item id
							// has to go through ConvItemIdToDemandId before planPlantNowDemand_ is
							// read.
							int demandId = apdat_.ConvItemIdToDemandId(itemId);
							AppData.DrawTextLayout(g, apdat_.items_[itemId].name_, slotX + 27, slotY + 11, 95, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
							// Demand of 100% or more is drawn blue and below that red, e.g. 100 is
							// blue and 99 is red.
							if (planPlantNowDemand_[demandId] >= 100) {
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
							} else {
								g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
							}
							// DrawStringR right-aligns the text so its end sits at the given x.
							DrawStringR(g, planPlantNowDemand_[demandId] + "%", slotX + 153, slotY + 12);
							int bonusPrice = apdat_.GetItemBonusPrice(itemId);
							g.SetColor(Graphics.GetColorOfRGB(64, 0, 64));
							DrawStringR(g, JString.ValueOf(bonusPrice), slotX + 141, slotY + 25);
							g.SetColor(Graphics.GetColorOfRGB(0, 15, 142));
							DrawStringR(g, JString.ValueOf(apdat_.GetStock(itemId)), slotX + 86, slotY + 25);
						}
						// The cursor sprite marks the selected slot only while menuIn_ is true,
						// matching the highlight rule above.
						if (menuInSelect_ == slot && menuIn_) {
							apdat_.resCom_.seb[0].Draw(g, slotX + 120, slotY + 18, apdat_.resCom_.img, -1);
						}
						// Each slot gets two touch areas, a 144-px strip from slotX + 50 tagged
						// 0x0C0000 | slot and a 30-px area over the icon tagged 0x0D0000 | slot.
						// Both are top (35) px high while rows step 40, leaving 5-px gaps; slot 1
						// covers y 75 to 110.
						surface.GameView.AddTouch(g, 3, slotX + 50, slotY, 144, top, 0x0C0000 | slot);
						surface.GameView.AddTouch(g, 4, slotX, slotY, 30, top, 0x0D0000 | slot);
						slotY += 40;
					}
					AppData.ERR_FORM_LINE = 8;
					// The graph background is always drawn; the curve needs a filled slot, and
					// menuInSelect_ is used as a slot index even when menuIn_ is false, so it has
					// to stay in range.
					DrawGraphBack(g, graphX, top + 140 - 18, graphW, graphH, false);
					if (apdat_.commoditySlot_[menuInSelect_][0] != -1) {
						int[] selected = apdat_.commoditySlot_[menuInSelect_];
						int selectedDemand = apdat_.ConvItemIdToDemandId(selected[0]);
						// The curve takes the average-demand series, the selected demand id and
						// its current demand; the constant 200 and the two colors are passed to
						// DrawGraph unchanged.
						DrawGraph(g, graphX, top + 140 - 18, graphW, graphH, planPlantAvgDemand_, selectedDemand, planPlantNowDemand_[selectedDemand], 200, Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 0, 0), true);
						// The caption is drawn only with fewer than three slots, because a third
						// row spans y 115 to 150 and the caption starts at y 145.
						if (apdat_.save_.ints[13] < 3) {
							AppData.DrawTextLayout(g, LT("<0>的人气曲线", apdat_.items_[selected[0]].name_), graphX, top + 140 - 18 - 12, 150, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
						}
					}
					AppData.ERR_FORM_LINE = 9;
				} else if (menus_[select_][0] == MENU_MATERIAL) {
					// 材料リスト
					int top = 35;
					// Rows begin 15 px below top, leaving room for the header labels and the
					// two-line rule drawn at top + 10 and top + 11.
					int rowY = top + 15;
					apdat_.DrawBox(g, 70, top - 5, 232, 185 + top - 45);
					AppData.ERR_FORM_LINE = 10;
					// Four frames of seb 21 are laid behind the four column headings that follow.
					apdat_.resCom_.seb[21].DrawFrame(g, 95, top + 2, apdat_.resCom_.img, 7, -1);
					apdat_.resCom_.seb[21].DrawFrame(g, 144, top + 2, apdat_.resCom_.img, 8, -1);
					apdat_.resCom_.seb[21].DrawFrame(g, 175, top + 2, apdat_.resCom_.img, 3, -1);
					apdat_.resCom_.seb[21].DrawFrame(g, 207, top + 2, apdat_.resCom_.img, 9, -1);
					AppData.DrawTextLayout(g, LT("材料"), 95, top + 2, 30, 8, Graphics.GetColorOfRGB(128, 128, 128), 9, 32);
					AppData.DrawTextLayout(g, LT("所持"), 140, top + 2, 25, 8, Graphics.GetColorOfRGB(128, 128, 128), 9, 32);
					AppData.DrawTextLayout(g, LT("价格"), 173, top + 2, 25, 8, Graphics.GetColorOfRGB(128, 128, 128), 9, 32);
					AppData.DrawTextLayout(g, LT("行市"), 200, top + 2, 30, 8, Graphics.GetColorOfRGB(128, 128, 128), 9, 32);
					g.SetColor(Graphics.GetColorOfRGB(207, 207, 232));
					// Two one-pixel lines in different shades form the header rule.
					g.DrawLine(72, top + 10, 229, top + 10, 1);
					g.SetColor(Graphics.GetColorOfRGB(165, 165, 198));
					g.DrawLine(72, top + 11, 229, top + 11, 1);
					AppData.ERR_FORM_LINE = 11;
					// Each material row is 20 px tall, and the country row data comes from is
					// looked up per material through materialCountry_.
					for (int i = 0; i < materialList_.Length; i++) {
						int materialId = materialList_[i];
						Country country = apdat_.countries_[apdat_.materialCountry_[materialId]];
						apdat_.DrawIcon(g, 80, rowY, materialId);
						if (menuInSelect_ == i && menuIn_) {
							g.SetColor(Graphics.GetColorOfRGB(166, 216, 237));
							g.FillRect(102, rowY + 1, 125, 14);
						}
						AppData.DrawTextLayout(g, apdat_.items_[materialId].name_, 105, rowY + 2, 40, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
						string text = LT("<0>个", apdat_.GetStock(materialId));
						// Stock text is right-aligned at x = 166 by subtracting its measured
						// width.
						g.DrawString(text, 166 - font.StringWidth(text), rowY + 2);
						g.SetColor(Graphics.GetColorOfRGB(64, 64, 255));
						// Dashes stand in for price and ratio until the supplying country's route
						// is open.
						text = "-----";
						if (country.isOpenedRoute_) {
							text = LT("<0>Ｇ", country.GetBuyPrice(materialId));
						}
						g.DrawString(text, 198 - font.StringWidth(text), rowY + 2);
						text = "----";
						int ratioColor = Graphics.GetColorOfRGB(64, 64, 255);
						if (country.isOpenedRoute_) {
							int ratio = country.GetItemProductPriceRatio(materialId);
							text = ratio + "%";
							// A ratio under 100 is drawn blue and 100 or more red; the
							// material-info screen further down uses <= 100 for the same choice.
							if (ratio < 100) {
								ratioColor = Graphics.GetColorOfRGB(0, 0, 255);
							} else {
								ratioColor = Graphics.GetColorOfRGB(255, 0, 0);
							}
						}
						AppData.DrawTextLayout(g, text, 200, rowY + 2, 27, 12, ratioColor, 12, 36);
						if (menuInSelect_ == i && menuIn_) {
							apdat_.resCom_.seb[1].Draw(g, 96, rowY + 10, apdat_.resCom_.img, -1);
						}
						// The whole 229-px row is one touch area tagged with the row index.
						surface.GameView.AddTouch(g, 3, 70, rowY, 229, 20, 0x0C0000 | i);
						rowY += 20;
					}
					AppData.ERR_FORM_LINE = 12;
					// menuInSelect_ indexes materialList_ here whether or not menuIn_ is set, so
					// it must stay inside the list.
					int selectedMaterial = materialList_[menuInSelect_];
					Country selectedCountry = apdat_.countries_[apdat_.materialCountry_[selectedMaterial]];
					// 配送待ちの数
					int waiting = selectedCountry.purchaseNums_[selectedMaterial];
					for (int s = 0; s < apdat_.ships_.Size(); s++) {
						Ship ship = (Ship)apdat_.ships_.ElementAt(s);
						if (ship.homeCountry_ == selectedCountry.id_) {
							waiting += ship.stocks_[selectedMaterial];
						}
					}
					if (waiting > 0) {
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						// The spaces in the label leave room for the count, which is drawn
						// separately right-aligned at x = 166 in green.
						g.DrawString(LT("来自<0>    个 等待配送", selectedCountry.name_), 70, top + 128);
						g.SetColor(Graphics.GetColorOfRGB(128, 255, 128));
						DrawStringR(g, JString.ValueOf(waiting), 166, top + 128);
					}
					// As in the plant menu, the graph frame is always drawn and the curve only
					// when the route is open.
					DrawGraphBack(g, graphX, top + 130 - 18, graphW, graphH, false);
					if (selectedCountry.isOpenedRoute_) {
						DrawGraph(g, graphX, top + 130 - 18, graphW, graphH, selectedCountry.productGraph_, selectedMaterial, selectedCountry.GetItemProductPriceRatio(selectedMaterial), 200, Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 0, 0), true);
					}
					// The caption appears only with four or fewer materials, since a fifth row
					// would span y 130 to 150 and overlap the caption at y 135.
					if (materialList_.Length <= 4) {
						AppData.DrawTextLayout(g, LT("<0>的价格曲线", apdat_.items_[selectedMaterial].name_), graphX, top + 130 - 18 - 12, 150, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					}
					AppData.ERR_FORM_LINE = 13;
				} else {
					// Other main-menu entries draw no content of their own here; only the shared
					// menu and status panel below follow.
					AppData.ERR_FORM_LINE = 14;
					AppData.ERR_FORM_LINE = 15;
				}

				AppData.ERR_FORM_LINE = 16;
				// The menu list is drawn after the window content so it lies on top of it.
				DrawMenu(g, 0);
				AppData.ERR_FORM_LINE = 17;

				// The stock status panel is shown unless the game form is in map state with a map
				// object selected.
				if (apdat_.frmGame_.state_ != GameForm.STATE_MAP || apdat_.GetSelectMapObject() == null) {
					// The panel is anchored to the bottom of the game area: height 240 gives
					// offsetY 0, height 280 gives 40.
					int offsetY = view_.GetGameHeight() - 240;

					// The panel is also hidden while the top form is a build-selection SubForm;
					// the cast runs only after the is-check succeeds.
					if (!(formMan_.GetTopForm() is SubForm) || ((SubForm)formMan_.GetTopForm()).type_ != TYPE_BUILD_SELECT) {
						int o = 0;

						// Outside Japanese mode everything shifts 20 px right and an extra seb 52
						// background is drawn at x = 0.
						if (!MyFormBase.Jp()) {
							o = 20;
							apdat_.resCom_.seb[52].Draw(g, 0, 164 + offsetY, apdat_.resCom_.img, -1);
						}

						apdat_.resCom_.seb[38].Draw(g, o, 164 + offsetY, apdat_.resCom_.img, -1);

						AppData.DrawStringCover(g, LT("商品"), 0, 164 + offsetY + 3, Graphics.GetColorOfRGB(0, 0, 0), 8);
						AppData.DrawStringCover(g, LT("材料"), 0, 164 + offsetY + 22, Graphics.GetColorOfRGB(0, 0, 0), 8);

						int commodityStockMax = apdat_.GetCommodityStockMax();
						// Commodity totals cover item ids 5 up to the last item and material
						// totals ids 0 to 4, so the first five items are the materials.
						int commodityTotal = apdat_.GetStockTotal(5, apdat_.items_.Length - 1);
						int materialStockMax = apdat_.GetMaterialStockMax();
						int materialTotal = apdat_.GetStockTotal(0, 4);

						apdat_.DrawNumImage(g, 19, commodityTotal, 18 + o, 167 + offsetY, 4);
						apdat_.DrawNumImage(g, 19, commodityStockMax, 42 + o, 167 + offsetY, 4);

						// The fill gauge is skipped when the maximum is 0, which also avoids
						// dividing by zero; the ratio is in thousandths, e.g. 30 of 120 gives 250
						// of 1000.
						if (commodityStockMax > 0) {
							// お店
							apdat_.DrawSeb(g, 1 + o, 178 + offsetY, apdat_.resCom_.seb[39], apdat_.resCom_.img, 0, commodityTotal * 1000 / commodityStockMax, 1000);
							// 満杯の記号
							if (commodityStockMax <= commodityTotal) {
								// The full marker appears once the total reaches or passes the
								// maximum.
								apdat_.resCom_.seb[40].Draw(g, 17 + o, 175 + offsetY, apdat_.resCom_.img, -1);
							}
						}

						apdat_.DrawNumImage(g, 19, materialTotal, 18 + o, 185 + offsetY, 4);
						apdat_.DrawNumImage(g, 19, materialStockMax, 42 + o, 185 + offsetY, 4);

						// The material gauge follows the same zero-maximum guard and thousandths
						// scale as the commodity gauge above.
						if (materialStockMax > 0) {
							// 材料倉庫
							apdat_.DrawSeb(g, 1 + o, 196 + offsetY, apdat_.resCom_.seb[39], apdat_.resCom_.img, 0, materialTotal * 1000 / materialStockMax, 1000);
							// 満杯の記号
							if (materialStockMax <= materialTotal) {
								apdat_.resCom_.seb[40].Draw(g, 17 + o, 193 + offsetY, apdat_.resCom_.img, -1);
							}
						}

						apdat_.resCom_.seb[46].Draw(g, 85, 192 + offsetY, apdat_.resCom_.img, -1);

						AppData.DrawTextLayout(g, LT("等待到港"), 87, 192 + offsetY + 1, 40, 9, Graphics.GetColorOfRGB(0, 0, 0), 9, 34);

						// Waiting stock is counted for each of the five materials, showing a badge
						// only for those with more than zero.
						for (int ma = 0; ma < 5; ma++) {
							int materialNum = 0;

							Country matCountry = apdat_.countries_[apdat_.materialCountry_[ma]];

							materialNum += matCountry.purchaseNums_[ma];

							// Unlike the material list, this count walks the supplying country's
							// shipSlot_ array and skips empty slots instead of filtering the
							// global ship list by home country.
							for (int s = 0; s < matCountry.shipSlot_.Length; s++) {
								if (matCountry.shipSlot_[s] != null) {
									materialNum += matCountry.shipSlot_[s].stocks_[ma];
								}
							}

							if (materialNum > 0) {
								// Badges are 22 px apart starting at x = 130, so material 0 sits
								// at 130 and material 4 at 218.
								apdat_.resCom_.seb[47].Draw(g, 130 + 22 * ma, 192 + offsetY, apdat_.resCom_.img, -1);
								apdat_.DrawNumImage(g, 19, materialNum, 131 + 22 * ma, 194 + offsetY, 4);
							}
						}
					}
				}
				// The main menu registers this rectangle-less touch whether or not the status
				// panel was drawn.
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
				AppData.ERR_FORM_LINE = 18;
			} else if (type_ == TYPE_SYSTEM_MENU) {
				// The system, map, ship and save menus share one layout: DrawMenu with 1 and the
				// same touch registration.
				DrawMenu(g, 1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
			} else if (type_ == TYPE_MAP_MENU) {
				DrawMenu(g, 1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
			} else if (type_ == TYPE_SHIP_MENU) {
				DrawMenu(g, 1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
			} else if (type_ == TYPE_SAVE_MENU) {
				DrawMenu(g, 1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
			} else if (type_ == TYPE_BUILD_SELECT) {
				// 建設メニュー
				AppData.ERR_FORM_LINE = 19;
				int maxFrame = 3;
				// frame_ == 0 marks the first draw after the window opens; only then is
				// offscreenCamX_ reset to 0, otherwise the int.MaxValue set at the top stays.
				if (frame_ == 0) {
					apdat_.offscreenCamX_ = 0;
				}
				int winW = 173;
				int winH = 190;
				// The number of visible grid rows follows the game height: (240 - 75) / 55 = 3 and
				// (300 - 75) / 55 = 4, and every row beyond three adds 55 px to the window.
				showNum_ = (view_.GetGameHeight() - 75) / 55;
				winH += (showNum_ - 3) * 55;
				// frame_ is increased before drawing and capped at 3, so the outline and cells
				// appear at 1/3, 2/3 and then full size over the first three draws.
				frame_++;
				if (frame_ > maxFrame) frame_ = maxFrame;

				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawRect(64, 24, winW * frame_ / maxFrame, winH * frame_ / maxFrame);
				g.SetColor(Graphics.GetColorOfRGB(52, 38, 53));
				g.DrawRect(64, 24, (winW - 1) * frame_ / maxFrame, (winH - 1) * frame_ / maxFrame);
				g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
				g.DrawRect(65, 25, (winW - 2) * frame_ / maxFrame, (winH - 2) * frame_ / maxFrame);
				g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
				g.DrawRect(65, 25, (winW - 3) * frame_ / maxFrame, (winH - 3) * frame_ / maxFrame);

				// タブ
				for (int tab = 0; tab < 2; tab++) {
					// Tab scale is in thousandths of full size, giving 333, 666 and 1000 as frame_
					// grows.
					int scale = 1000 * frame_ / maxFrame;
					apdat_.DrawSeb(g, 66 + 84 * tab, 26, apdat_.resCom_.seb[4], apdat_.resCom_.img, 2, scale, scale);
					if (tab == buildCategory_) {
						apdat_.DrawSeb(g, 66 + 84 * tab + 2, 28, apdat_.resCom_.seb[2], apdat_.resCom_.img, 0, scale, scale, 81, -1);
					}
					// A tab shows the new badge when any non-null chip model (tab 0) or terminal
					// (tab 1) has new_ set; the loop keeps scanning after a hit, which leaves the
					// result the same.
					bool hasNew = false;
					if (tab == 0) {
						for (int i = 0; i < apdat_.chipModels_.Length; i++) {
							if (apdat_.chipModels_[i] != null && apdat_.chipModels_[i].new_) {
								hasNew = true;
							}
						}
					} else if (tab == 1) {
						for (int i = 0; i < apdat_.terminals_.Length; i++) {
							if (apdat_.terminals_[i] != null && apdat_.terminals_[i].new_) {
								hasNew = true;
							}
						}
					}
					if (hasNew) {
						apdat_.resCom_.DrawSeb(g, 66 + 84 * tab + 3, 26, 50);
					}
				}
				AppData.ERR_FORM_LINE = 20;
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				AppData.DrawTextLayout(g, LT("陆地设施"), 73, 30, 66, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				AppData.DrawTextLayout(g, LT("码头"), 157, 30, 66, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);

				int cellW = 82;
				int cellH = 55;
				// The grid has two columns and showNum_ rows; cell n sits at column n % 2, row n /
				// 2.
				for (int cell = 0; cell < showNum_ * 2; cell++) {
					int col = cell % 2;
					int row = cell / 2;
					g.SetColor(Graphics.GetColorOfRGB(54, 40, 55));
					g.FillRect(66 + 82 * col, 46 + 55 * row, 83 * frame_ / 3, 57 * frame_ / 3);
					g.SetColor(Graphics.GetColorOfRGB(46, 34, 47));
					g.DrawRect(67 + 82 * col, 47 + 55 * row, 80 * frame_ / maxFrame, 54 * frame_ / maxFrame);
					g.SetColor(Graphics.GetColorOfRGB(22, 16, 22));
					g.DrawRect(68 + 82 * col, 48 + 55 * row, 78 * frame_ / maxFrame, 52 * frame_ / maxFrame);
					// Each cell's touch id carries the absolute list index scrollValue_ * 2 +
					// cell, e.g. scroll 1 and cell 3 give index 5; only the left column gets a
					// 10-px margin.
					surface.GameView.AddTouch(g, 11, 66 + cellW * col, 46 + cellH * row, (cellW + 1) * frame_ / 3, (cellH + 2) * frame_ / maxFrame, 0x020000 | (scrollValue_ * 2 + cell), TouchOption.Create(16).Margin(col == 0 ? 10 : 0, 0, 0, 0));
					g.SetColor(Graphics.GetColorOfRGB(78, 102, 148));
					// The cell background turns orange when select_ equals the cell's absolute
					// index.
					if (select_ == scrollValue_ * 2 + cell) {
						g.SetColor(Graphics.GetColorOfRGB(212, 158, 103));
					}
					g.FillRect(69 + 82 * col, 49 + 55 * row, 77 * frame_ / maxFrame, 51 * frame_ / maxFrame);
					AppData.ERR_FORM_LINE = 21;
					int index = scrollValue_ * 2 + cell;
					// Cells past the end of the list are drawn empty but keep their touch area.
					if (index < buildList_[buildCategory_].Length) {
						// Clipping to the cell interior keeps large sprites inside the cell; the
						// clip is cleared once the entry is drawn.
						g.SetClip(69 + 82 * col, 49 + 55 * (cell / 2), 77 * frame_ / maxFrame, 51 * frame_ / maxFrame);
						int[] build = buildList_[buildCategory_][index];
						// build[0] selects the entry kind: -1 is the removal tool, 0 a chip model
						// indexed by build[1], and any other value a terminal indexed by build[1].
						if (build[0] == -1) {
							// 撤去
							apdat_.frmGame_.resPort_.seb[1].Draw(g, 80 + 82 * col, 49 + 55 * row + 44 - 2 - 22, apdat_.frmGame_.resPort_.img, -1);
						} else if (build[0] == 0) {
							ChipModel model = apdat_.chipModels_[build[1]];
							apdat_.frmGame_.resChip_.seb[model.sebId_].DrawFrame(g, 80 + 82 * col, 49 + 55 * row + 44 - 2 - 22, apdat_.frmGame_.resChip_.img, model.frame_, model.backLayer_);
							if (apdat_.chipModels_[model.id_].new_) {
								apdat_.resCom_.DrawSeb(g, 80 + 82 * col - 10, 49 + 55 * row + 3, 50);
							}
						} else {
							DrawTerminal(g, apdat_.terminals_[build[1]], 80 + 82 * col - 18, 49 + 55 * row + 44 - 2 - 20 - 32);
							if (apdat_.terminals_[build[1]].new_) {
								apdat_.resCom_.DrawSeb(g, 80 + 82 * col - 10, 49 + 55 * row + 3, 50);
							}
						}
						g.ClearClip();
					}
				}
				// スクロールバー
				surface.GameView.AddTouch(g, 14, 64 + winW - 6, 47, 3, 164 + (showNum_ - 3) * 55, 0x040000, TouchOption.Create(new int[] { (buildList_[buildCategory_].Length + 1) / 2, showNum_, 0x020000 }));
				for (int tab = 0; tab < 2; tab++) {
					int tabX = 66 + 84 * tab + 5;
					// Each tab gets a touch area tagged 0x050000 | tab with extra margin around
					// it.
					surface.GameView.AddTouch(g, 3, tabX, 26, 85, 20, 0x050000 | tab, TouchOption.Create().Margin(5, 0, 20, 0));
				}

				// 下部の説明欄
				int gameHeight = view_.GetGameHeight();
				// The description strip is anchored 22 px above the bottom of the live game
				// height.
				apdat_.resCom_.seb[5].Draw(g, 0, gameHeight - 22, apdat_.resCom_.img, -1);
				// The strip's text is drawn only when select_ points inside the current category's
				// list.
				if (select_ < buildList_[buildCategory_].Length) {
					int[] build = buildList_[buildCategory_][select_];
					string name;
					// A price of -1 marks the removal entry, so the upkeep and cost part is
					// skipped for it.
					int price = -1;
					int upkeep = -1;
					if (build[0] == -1) {
						name = LT("撤除");
					} else if (build[0] == 0) {
						name = apdat_.chipModels_[build[1]].name_;
						price = apdat_.chipModels_[build[1]].price_;
						upkeep = apdat_.chipModels_[build[1]].upkeep_;
					} else {
						name = apdat_.terminals_[build[1]].name_;
						price = apdat_.terminals_[build[1]].price_;
						upkeep = apdat_.terminals_[build[1]].upkeep_;
					}
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					AppData.DrawTextLayout(g, name, 4, gameHeight - 17 + 1, 82, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 32);
					if (price != -1) {
						int textY = gameHeight - 17 + 1;
						AppData.DrawTextLayout(g, LT("维持"), 92, textY, 36, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 32);
						DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(upkeep)), 148, textY);
						AppData.DrawTextLayout(g, LT("建设"), 160, textY, 36, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 32);
						// The cost turns red when it exceeds save_.lngs[0]; otherwise it keeps the
						// white set before the name.
						if (price > apdat_.save_.lngs[0]) {
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						}
						DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(price)), 232, textY);
					}
				}
				AppData.ERR_FORM_LINE = 24;
				// カーソル
				int cursorCol = (select_ - scrollValue_ * 2) % 2;
				int cursorRow = (select_ - scrollValue_ * 2) / 2;
				apdat_.resCom_.seb[0].Draw(g, 135 + 82 * cursorCol, 80 + 55 * cursorRow, apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
				// The MainMenuRect touch area is registered between PushOrigin and PopOrigin, so
				// its coordinates are taken against the pushed origin and the previous origin
				// comes back afterwards.
				g.PushOrigin(0, 0, false);
				surface.GameView.AddTouch(g, 6, MainMenuRect.X, MainMenuRect.Y, MainMenuRect.Width, MainMenuRect.Height, 0, TouchOption.Create(2).Keys(0x2000000));
				g.PopOrigin();
				AppData.ERR_FORM_LINE = 24;
			} else if (type_ == TYPE_TALK) {
				// 会話
				AppData.ERR_FORM_LINE = 25;
				// The conversation window centers on VIEW_H and draws the text layout inside a
				// fixed box.
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 209, 132, offsetY, LT("对话窗口"));
				apdat_.DrawBox(g, 21, 81 + offsetY, 218, 158 + offsetY);
				apdat_.resCom_.seb[7].Draw(g, 170, 155 + offsetY, apdat_.resCom_.img, -1);
				textLay_.Draw(g, text_x_ - 2, text_y_ + offsetY);
				// The end marker appears only once the text layout reports it has finished.
				if (textLay_.IsEnd()) {
					apdat_.resCom_.seb[8].Draw(g, 201, 151 + offsetY, apdat_.resCom_.img, -1);
				}
				g.SetColor(Graphics.GetColorOfRGB(225, 230, 235));
				// The speaker name is centered on x = 104; the -12 and +12 cancel out.
				g.DrawString(name_, 104 - font.StringWidth(name_) / 2 - 12 + 12, 166 + offsetY);
				// A humanResId_ of -1 means no character portrait, so a fixed seb 6 sprite is
				// drawn instead.
				if (humanResId_ == -1) {
					apdat_.resCom_.seb[6].Draw(g, 186, 171 + offsetY, apdat_.resCom_.img, -1);
				} else {
					apdat_.DrawHuman(g, 186, 179 + offsetY, humanResId_, 2, 0);
				}
				surface.GameView.AddTouch(2);
				AppData.ERR_FORM_LINE = 26;
			} else if (type_ == TYPE_BUY_MATERIAL) {
				// 輸入
				AppData.ERR_FORM_LINE = 27;
				// y_ shifts the whole import window, its box and every row below it.
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				int selectNum = 0;
				int selectImport = 1;
				apdat_.DrawWindow(g, 160, 107, y_ + offsetY, LT("<0>的进口", item_.name_));
				apdat_.DrawBox(g, 50, y_ + 90 + offsetY, 190, y_ + 148 + offsetY);
				int rowY = y_ + 97 + offsetY;
				AppData.DrawTextLayout(g, LT("进口数"), 55, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// The maximum comes from importMaterialMax_ for this item, and the input digits
				// are placed left of that text by its measured width.
				string maxText = LT("/<0>", importMaterialMax_[item_.id_]);
				AppData.DrawTextLayout(g, maxText, 136, rowY, 36, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("个"), 173, rowY, 12, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
				surface.GameView.AddTouch(g, 4, 50, rowY - 5, 160, 25, 0x020000 | selectNum);
				DrawInputValue(g, 160 - font.StringWidth(maxText), rowY, value1_, true, select_ == 0, Graphics.GetColorOfRGB(0, 0, 0), 4);
				rowY += 16;
				AppData.DrawTextLayout(g, LT("价格"), 55, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// The total cost is the country's unit buy price times the entered amount, e.g. 30
				// × 12 = 360; it turns red when it exceeds save_.lngs[0].
				int cost = country_.GetBuyPrice(item_.id_) * value1_;
				int costColor = Graphics.GetColorOfRGB(0, 0, 0);
				if (cost > apdat_.save_.lngs[0]) {
					costColor = Graphics.GetColorOfRGB(255, 0, 0);
				}
				AppData.DrawTextLayout(g, LT("<0>", AppData.CommaSeparate(cost)), 40, rowY, 132, 12, costColor, 12, 36);
				AppData.DrawTextLayout(g, LT("Ｇ"), 173, rowY, 12, 12, costColor, 12, 32);
				rowY += 16;
				AppData.DrawTextLayout(g, LT("材料仓库"), 55, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int stockMax = apdat_.GetMaterialStockMax();
				int stockTotal = apdat_.GetStockTotal(0, 4);
				// The warehouse row previews stock after the import; the int sum is evaluated
				// before the string join, e.g. 40 + 10 becomes "50", then tab and max, the
				// tab-joined form every two-value LT call here uses.
				AppData.DrawTextLayout(g, LT("<0>/<1>", stockTotal + value1_ + "\t" + stockMax), 92, rowY, 80, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("个"), 173, rowY, 12, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
				rowY += 26;
				g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				if (select_ == 1) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				}
				// The import button is drawn lighter when select_ is 1.
				g.FillRect(90, rowY - 1, 60, 14);
				AppData.DrawTextLayout(g, LT("进口"), 90, rowY - 1, 60, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				// The button's touch area is a 40 × 5 strip inside the drawn button, tagged with
				// selectImport.
				surface.GameView.AddTouch(g, 3, 100, rowY + 3, 40, 5, 0x020000 | selectImport);
				AppData.ERR_FORM_LINE = 28;
			} else if (type_ == TYPE_SALE_MATERIAL) {
				// 売却
				AppData.ERR_FORM_LINE = 29;
				// The sale window mirrors the import layout, with the upper limit taken from
				// current stock instead of an import maximum.
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				int selectNum = 0;
				int selectSell = 1;
				apdat_.DrawWindow(g, 160, 107, y_ + offsetY, LT("<0>的出售", item_.name_));
				apdat_.DrawBox(g, 50, y_ + 90 + offsetY, 190, y_ + 148 + offsetY);
				int rowY = y_ + 97 + offsetY;
				AppData.DrawTextLayout(g, LT("出售数"), 55, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				string maxText = LT("/<0>", apdat_.GetStock(item_.id_));
				AppData.DrawTextLayout(g, maxText, 142, rowY, 30, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("个"), 173, rowY, 12, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
				surface.GameView.AddTouch(g, 4, 50, rowY - 5, 160, 25, 0x020000 | selectNum);
				DrawInputValue(g, 160 - font.StringWidth(maxText), rowY, value1_, true, select_ == 0, Graphics.GetColorOfRGB(0, 0, 0), 4);
				rowY += 16;
				AppData.DrawTextLayout(g, LT("营业额"), 55, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// Turnover is the item's sale price times the entered amount, e.g. 20 × 5 = 100.
				int sales = item_.GetSalePrice() * value1_;
				AppData.DrawTextLayout(g, LT("<0>", AppData.CommaSeparate(sales)), 40, rowY, 132, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("Ｇ"), 173, rowY, 12, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
				rowY += 16;
				AppData.DrawTextLayout(g, LT("材料仓库"), 55, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int stockMax = apdat_.GetMaterialStockMax();
				int stockTotal = apdat_.GetStockTotal(0, 4);
				// The preview subtracts the amount first, e.g. 40 - 10 gives "30", then joins the
				// maximum with a tab.
				AppData.DrawTextLayout(g, LT("<0>/<1>", stockTotal - value1_ + "\t" + stockMax), 92, rowY, 80, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("个"), 173, rowY, 12, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
				rowY += 26;
				g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				if (select_ == 1) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				}
				g.FillRect(90, rowY - 1, 60, 14);
				AppData.DrawTextLayout(g, LT("出售"), 90, rowY - 1, 60, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				surface.GameView.AddTouch(g, 3, 100, rowY + 3, 40, 5, 0x020000 | selectSell);
				AppData.ERR_FORM_LINE = 30;
			} else if (type_ == TYPE_BUY_SHIP) {
				// 船の購入
				AppData.ERR_FORM_LINE = 31;
				// The page indicator shows page_ + 1 of pagesNum_, and the two arrows drift by
				// frame_ / 5.
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 200, 150, y_ + offsetY, LT("船的购买 <0>/<1>", (page_ + 1) + "\t" + pagesNum_));
				surface.GameView.AddTouch(g, 18, 44 - frame_ / 5, y_ + 47 + 4 + offsetY, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(-5, 0, 0, 0));
				surface.GameView.AddTouch(g, 18, 193 + frame_ / 5, y_ + 47 + 4 + offsetY, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(0, -5, 0, 0));
				int boxX = 30;
				int boxW = 179;
				int rowY = y_ + 85 + offsetY;
				apdat_.DrawBox(g, boxX, rowY, boxX + boxW, y_ + 80 + 90 + offsetY);
				// sellShips_ maps the current page to a model index in shipModels_.
				Ship ship = apdat_.shipModels_[sellShips_[page_]];
				// The ship's category icon is drawn at both ends of the title.
				apdat_.resCom_.seb[43].DrawFrame(g, 30, rowY - 16, apdat_.resCom_.img, ship.GetCategory(), -1);
				apdat_.resCom_.seb[43].DrawFrame(g, 190, rowY - 16, apdat_.resCom_.img, ship.GetCategory(), -1);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				DrawStringC(g, ship.name_, 120, rowY - 15);
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
				AppData.ERR_FORM_LINE = 32;
				rowY += 52;
				// Only war ships show HP and a row of strength icons, 14 px apart.
				if (ship.IsWarShip()) {
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("ＨＰ"), boxX + 5, rowY);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(JString.ValueOf(ship.hpMax_), boxX + 5 + 28, rowY);
					AppData.DrawTextLayout(g, LT("强度"), boxX + 5, rowY + 16, 24, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					for (int i = 0; i < ship.strength_; i++) {
						apdat_.resCom_.seb[41].Draw(g, boxX + 5 + 28 + i * 14, rowY + 16 - 2, apdat_.resCom_.img, -1);
					}
				}
				AppData.DrawTextLayout(g, LT("维持费"), 120, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(ship.upkeep_)), boxX + boxW - 5, rowY);
				AppData.DrawTextLayout(g, LT("购买费"), 120, rowY + 16, 42, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// The purchase price is drawn red when it exceeds save_.lngs[0] and black
				// otherwise.
				if (ship.price_ > apdat_.save_.lngs[0]) {
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				} else {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				}
				DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(ship.price_)), boxX + boxW - 5, rowY + 16);
				g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				g.FillRect(80, y_ + 177 - 1 + offsetY, 80, 14);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				AppData.DrawTextLayout(g, LT("购入"), 80, y_ + 177 - 1 + offsetY, 80, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				surface.GameView.AddTouch(g, 4, 70, y_ + 177 - 10 + offsetY, 100, 34, 20, TouchOption.Create(32));
				AppData.ERR_FORM_LINE = 33;
			} else if (type_ == TYPE_EVENT) {
				// イベント
				if (!apdat_.IsTopForm(this)) {
					// When this event form is not the top form the method returns here, so the
					// origin reset and touch clearing at the end do not run either.
					return;
				}
				AppData.ERR_FORM_LINE = 34;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 200, 182, offsetY, LT("事件"));
				apdat_.DrawBox(g, 26, 48 + offsetY, 212, 205 + offsetY);
				// eventIds_ maps the page to an event id, which picks the resource set in
				// resEvents_.
				int eventId = eventIds_[page_];
				resEvents_[eventId].seb[0].Draw(g, 29, 52 + offsetY, resEvents_[eventId].img, -1);
				if (eventId == 0) {
					resEvents_[eventId].seb[2].Draw(g, 74, 114 + offsetY, resEvents_[eventId].img, -1);
					// Animated parts loop with frame_ modulo the sprite's frame count.
					resEvents_[eventId].seb[3].DrawFrame(g, 125, 89 + offsetY, resEvents_[eventId].img, frame_ % resEvents_[eventId].seb[3].GetMaxFrame(), -1);
				} else if (eventId == 1) {
					resEvents_[eventId].seb[2].DrawFrame(g, 74, 115 + offsetY, resEvents_[eventId].img, frame_ % resEvents_[eventId].seb[3].GetMaxFrame(), -1);
					resEvents_[eventId].seb[3].DrawFrame(g, 125, 103 + offsetY, resEvents_[eventId].img, frame_ % resEvents_[eventId].seb[3].GetMaxFrame(), -1);
				}
				frame_++;
				// テキストは少しずつ表示
				int textH = frame_ * 3;
				// Text is revealed downward 3 px per draw and capped at 49, so it is fully shown
				// once frame_ reaches 17 (17 × 3 = 51).
				if (textH >= 49) textH = 49;
				g.SetClip(28, 144 + offsetY, 182, textH);
				g.SetColor(Graphics.GetColorOfRGB(30, 70, 170));
				for (int line = 0; line < eventTexts_[page_].Length; line++) {
					// Lines are 16 px apart and each is centered on x = 120.
					g.DrawString(eventTexts_[page_][line], 120 - font.StringWidth(eventTexts_[page_][line]) / 2, 157 + 16 * line - 12 + offsetY);
				}
				// The clip switches to the picture area so the bouncing sprites stay inside it.
				g.SetClip(30, 53 + offsetY, 178, 79);
				int span = 43;
				if (eventId == 0 || eventId == 1) {
					int[] jump;
					if (eventId == 0) {
						jump = new int[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 4, 3, 2, 1, 0 };
					} else {
						jump = new int[] { 0, 0, 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6, 7, 7, 6, 5, 4, 3, 2, 1, 1, 1, 2, 3 };
					}
					// Each sprite's vertical offset comes from its own counter: entry
					// eventAnim_[i] / 2, so each entry holds for two draws, clamped to the last
					// entry; negative counters use the first entry. Sprites are 43 px apart around
					// x = 120.
					for (int i = 0; i < eventAnim_.Length; i++) {
						int dy = jump[0];
						if (eventAnim_[i] >= 0) {
							if (jump.Length > eventAnim_[i] / 2) {
								dy = jump[eventAnim_[i] / 2];
							} else {
								dy = jump[jump.Length - 1];
							}
						}
						resEvents_[eventId].seb[1].DrawFrame(g, 120 - (eventAnim_.Length - 1) * span / 2 + i * span, 132 + dy + offsetY, resEvents_[eventId].img, i, -1);
						eventAnim_[i]++;
					}
				}
				g.ClearClip();
				// The next marker appears together with the fully revealed text, from frame_ 17
				// on.
				if (frame_ >= 17) {
					apdat_.resCom_.seb[8].Draw(g, 203, 198 + offsetY, apdat_.resCom_.img, -1);
				}
				// 会話と同じく画面のタッチで次へ
				surface.GameView.AddTouch(2);
				AppData.ERR_FORM_LINE = 35;
			} else if (type_ == TYPE_SHIP_SELECT) {
				// 船の選択
				SHOW_SHIP_H = (view_.GetGameHeight() - 120) / 65;
				// SHOW_SHIP_H is recomputed from the game height, e.g. (250 - 120) / 65 = 2, and
				// the window and list grow 65 px per extra row while the list moves up by half of
				// that.
				AppData.ERR_FORM_LINE = 36;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 200, 170 + (SHOW_SHIP_H - 2) * 65, y_ + offsetY, LT("船的选择"));
				int listY = y_ + 68 + 6 - 16 + offsetY - (SHOW_SHIP_H - 2) * 65 / 2;
				int listX = 31;
				int listW = 240 - listX * 2 + 1;
				int listH = 140 + (SHOW_SHIP_H - 2) * 65;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				// The scroll bar option array gives the list length, the visible row count and
				// 0x020000.
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listY + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { shipList_.Length, SHOW_SHIP_H, 0x020000 }));
				listY += 4;
				// The cursor is drawn before the range check, and rows past the end do not advance
				// listY; real rows advance by the height DrawShipInfo returns plus 2.
				for (int i = scrollValue_; i < scrollValue_ + SHOW_SHIP_H; i++) {
					if (select_ == i && apdat_.IsTopForm(this)) {
						apdat_.resCom_.seb[1].Draw(g, listX - 6, listY + 6, apdat_.resCom_.img, -1);
					}
					if (i >= shipList_.Length) {
						continue;
					}
					surface.GameView.AddTouch(g, 3, listX + 12, listY, listW - listX, listH / 2 - 12, 0x020000 | i);
					// shipList_ maps list positions to slots in the player country's shipSlot_
					// array.
					Ship ship = apdat_.countries_[0].shipSlot_[shipList_[i]];
					listY = DrawShipInfo(g, listX, listY, listW, ship, i + 1) + 2;
				}
				AppData.ERR_FORM_LINE = 37;
			} else if (type_ == TYPE_STOCK_LIST) {
				// 倉庫
				AppData.ERR_FORM_LINE = 38;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 200, 100, y_ + offsetY, LT("仓库"));
				// stockList_ and stockNum_ are parallel arrays: item ids and their counts.
				int[] items = stockList_;
				int[] nums = stockNum_;
				int listX = 31;
				int listY = 92 + offsetY;
				int listW = 240 - listX * 2 + 1;
				int listH = 70;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listY + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { items.Length, SHOW_STOCK_H, 0x020000 }));
				listY += 8;
				// The visible window shows SHOW_STOCK_H rows from scrollValue_, each 20 px tall.
				for (int i = scrollValue_; i < scrollValue_ + SHOW_STOCK_H; i++) {
					if (i < items.Length) {
						int itemId = items[i];
						Item item = apdat_.items_[itemId];
						apdat_.DrawIcon(g, listX + 10, listY, item.icon_);
						AppData.DrawTextLayout(g, apdat_.items_[itemId].name_, listX + 35, listY + 3, 96, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
						DrawStringR(g, LT("<0>个", nums[i]), listX + listW - 10, listY + 3);
					}
					// The cursor is drawn only for rows that hold an item.
					if (select_ == i && i < items.Length) {
						apdat_.resCom_.seb[1].Draw(g, listX + 3, listY + 9, apdat_.resCom_.img, -1);
					}
					listY += 20;
				}
				AppData.ERR_FORM_LINE = 39;
			} else if (type_ == TYPE_UPKEEP_LIST) {
				// 維持費の詳細
				AppData.ERR_FORM_LINE = 40;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 210, 150, offsetY, LT("维持费的详情"));
				// upkeepCategory_ picks both the id list and the total in upkeepCost_; listW is
				// 179, so each of the two tabs is 89 px wide.
				int[] list = upkeepList_[upkeepCategory_];
				string[] tabs = new string[] { LT("设备"), LT("船舶") };
				int listX = 31;
				int listY = 72 + offsetY;
				int listW = 240 - listX * 2 + 1;
				int listH = 100;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listY + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { list.Length, SHOW_UPKEEP_H }));
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(LT("合计"), listX + 10, listY + listH + 5);
				DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(upkeepCost_[upkeepCategory_])), listX + listW - 10, listY + listH + 5);
				int tabW = listW / tabs.Length;
				for (int tab = 0; tab < tabs.Length; tab++) {
					if (upkeepCategory_ == tab) {
						g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
						g.FillRect(listX + tab * tabW + 2, listY + 3 - 1, tabW - 4, 14);
					}
					AppData.DrawTextLayout(g, tabs[tab], listX + tab * tabW + 2, listY + 3 - 1, tabW - 4, 14, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
					// Dividers are drawn between tabs, never after the last one.
					if (tab != tabs.Length - 1) {
						g.DrawLine(listX + tab * tabW + tabW, listY + 3, listX + tab * tabW + tabW, listY + 16, 1);
					}
					surface.GameView.AddTouch(g, 3, listX + tab * tabW + 10, listY, tabW - 25, 16, 0x020000 | tab);
				}
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawLine(listX + 5, listY + 16, listX + listW - 10, listY + 16, 1);
				AppData.ERR_FORM_LINE = 41;
				// Rows start 19 px below the box top, under the tab row and its rule.
				listY += 15;
				listY += 4;
				for (int i = scrollValue_; i < scrollValue_ + SHOW_UPKEEP_H; i++) {
					if (i >= list.Length) {
						continue;
					}
					string name;
					int upkeep;
					int id = list[i];
					if (upkeepCategory_ == UPKEEP_FACILITY) {
						// Facility ids below 1000 index chipModels_, and 1000 and above index
						// terminals_ after subtracting 1000, e.g. 1003 is terminals_[3].
						if (id < 1000) {
							name = apdat_.chipModels_[id].name_;
							upkeep = apdat_.chipModels_[id].upkeep_;
						} else {
							name = apdat_.terminals_[id - 1000].name_;
							upkeep = apdat_.terminals_[id - 1000].upkeep_;
						}
					} else {
						// In the ship category the ids are positions in the ships_ list.
						Ship ship = (Ship)apdat_.ships_.ElementAt(id);
						name = ship.name_;
						upkeep = ship.upkeep_;
					}
					AppData.DrawTextLayout(g, name, listX + 10, listY, 108, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
					DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(upkeep)), listX + listW - 10, listY);
					listY += 13;
				}
				AppData.ERR_FORM_LINE = 42;
			} else if (type_ == TYPE_CONFIG) {
				// 設定
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				// The settings window has two option rows and two volume rows, with arrows and
				// help text following select_.
				apdat_.DrawWindow(g, 194, 150, offsetY, LT("设定"));
				apdat_.DrawBox(g, 30, 70 + offsetY, 210, 156 + offsetY);
				string[][] options = new string[][] {
					new string[] { LT("速度优先"), LT("画质优先") },
					new string[] { LT("普通"), LT("高速") }
				};
				string[] volumes = new string[] { LT("无"), "1", "2", "3", "4", "5" };
				for (int row = 0; row < 2; row++) {
					for (int i = 0; i < options[row].Length; i++) {
						// The first option of each pair goes on the right: i = 0 gives x = 147 and
						// i = 1 gives x = 93.
						int x = 93 + (i + 1) % 2 * 54;
						int y = 79 + 18 * row + offsetY;
						int w = 50;
						int h = 14;
						// Option row 0 reads its current choice from sysSave_.ints[15], row 1 from
						// sysSave_.ints[3].
						if (row == 0 && i == apdat_.sysSave_.ints[15]) {
							g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
							g.FillRect(x, y, w, h);
						} else if (row == 1 && i == apdat_.sysSave_.ints[3]) {
							g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
							g.FillRect(x, y, w, h);
						}
						AppData.DrawTextLayout(g, options[row][i], x, y, w, h, Graphics.GetColorOfRGB(30, 30, 30), 12, 34);
					}
					// Volume rows are drawn inside the same row loop, at row + 2: row 0 draws the
					// BGM level from ints[4], row 1 the sound-effect level from ints[5].
					for (int i = 0; i < volumes.Length; i++) {
						int volume = apdat_.sysSave_.ints[4];
						if (row == 1) {
							volume = apdat_.sysSave_.ints[5];
						}
						int ox;
						int width;
						// Entry 0 is 24 px wide at x = 111; digits start 30 px further and step 12
						// px, e.g. digit 3 sits at 111 + 30 + 24 = 165.
						if (i == 0) {
							ox = 0;
							width = 24;
						} else {
							ox = 30 + (i - 1) * 12;
							width = 6;
						}
						int x = 111 + ox;
						int y = 79 + 18 * (row + 2) + offsetY;
						int w = width + 2;
						int h = 14;
						if (i == volume) {
							g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
							g.FillRect(x, y, w, h);
						}
						AppData.DrawTextLayout(g, volumes[i], x, y, w, h, Graphics.GetColorOfRGB(30, 30, 30), 12, 34);
					}
				}
				AppData.DrawTextLayout(g, LT("画面"), 40, 80 + offsetY, 36, 12, Graphics.GetColorOfRGB(30, 30, 30), 12, 32);
				// The four settings rows get touch ids 0x020000 to 0x020003, 18 px apart.
				surface.GameView.AddTouch(g, 4, 40, 80 + offsetY, 180, 14, 0x020000);
				AppData.DrawTextLayout(g, LT("速度"), 40, 98 + offsetY, 42, 12, Graphics.GetColorOfRGB(30, 30, 30), 12, 32);
				surface.GameView.AddTouch(g, 4, 40, 98 + offsetY, 180, 14, 0x020001);
				AppData.DrawTextLayout(g, LT("BGM"), 40, 116 + offsetY, 36, 12, Graphics.GetColorOfRGB(30, 30, 30), 12, 32);
				surface.GameView.AddTouch(g, 4, 40, 116 + offsetY, 180, 14, 0x020002);
				AppData.DrawTextLayout(g, LT("音效"), 40, 134 + offsetY, 36, 12, Graphics.GetColorOfRGB(30, 30, 30), 12, 32);
				surface.GameView.AddTouch(g, 4, 40, 134 + offsetY, 180, 14, 0x020003);
				// 左右の矢印
				int leftX = 86;
				// Both arrows follow the selected row (y = 84 + 18 × select_ + offsetY) and drift
				// outward by frame_ / 5.
				int rightX = 197;
				surface.GameView.AddTouch(g, 18, leftX - frame_ / 5 - 3, 80 + 18 * select_ + 4 + offsetY, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(5, 35, -5, -5));
				surface.GameView.AddTouch(g, 18, rightX + frame_ / 5 + 3, 80 + 18 * select_ + 4 + offsetY, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(35, -5, -5, -5));
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// Selections 2 and 3, the two volume rows, share the same help text.
				if (select_ == 0) {
					g.DrawString(LT("以速度为优先的话，部分效果"), 36, 160 + offsetY);
					g.DrawString(LT("显示将被删除。"), 36, 175 + offsetY);
				} else if (select_ == 1) {
					g.DrawString(LT("变更游戏的动作速度。"), 36, 160 + offsetY);
				} else {
					g.DrawString(LT("游戏中的音量"), 36, 160 + offsetY);
					g.DrawString(LT("设置"), 36, 175 + offsetY);
				}
				AppData.ERR_FORM_LINE = 43;
			} else if (type_ == TYPE_MANUAL) {
				// 遊び方
				int wide = 0;
				// Outside Japanese mode the window, arrows and text box widen by 20 px, 10 on each
				// side.
				if (!MyFormBase.Jp()) {
					wide = 20;
				}
				AppData.ERR_FORM_LINE = 44;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 180 + wide, 180, offsetY, LT("游戏玩法 <0>/<1>", (page_ + 1) + "\t" + apdat_.manualTexts_.Length));
				surface.GameView.AddTouch(g, 18, 64 - frame_ / 5 - wide / 2, y_ + 32 + 4 + offsetY, apdat_.resCom_.seb[9], 3, 16);
				surface.GameView.AddTouch(g, 18, 173 + frame_ / 5 + wide / 2, y_ + 32 + 4 + offsetY, apdat_.resCom_.seb[9], 1, 18);
				apdat_.DrawBox(g, 37 - wide / 2, 55 + offsetY, 203 + wide / 2, 202 + offsetY);
				if (page_ == apdat_.manualTexts_.Length - 1) {
					// 最終ページはクレジット
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// The final manual page replaces the text layout with fixed centered strings
					// and animated sprites.
					string text = LT("关于本游戏");
					g.DrawString(text, 120 - font.StringWidth(text) / 2, 70 + offsetY);
					ResourceManager worker = apdat_.frmGame_.resWorker_;
					// Five worker sprites stand 20 px apart around x = 120, from 80 to 160, all
					// animated from frame2_.
					for (int i = 0; i < 5; i++) {
						int x = 120 + (i - 2) * 20;
						int y = 140 + offsetY;
						int frame = frame2_ % worker.seb[7].GetMaxFrame();
						worker.seb[7].DrawFrame(g, x, y, worker.img, frame, -1);
						int bounce = 0;
						// Frames 3 to 5 and 9 to 11 push the sprite drawn over each worker down
						// one pixel.
						if (3 <= frame && frame <= 5 || 9 <= frame && frame <= 11) {
							bounce = 1;
						}
						apdat_.frmGame_.resPort_.seb[15].DrawFrame(g, x, y + bounce, apdat_.frmGame_.resPort_.img, 2, -1);
					}
					// The seb 11 sprite is always drawn on its last frame.
					apdat_.frmGame_.resKairokun_.seb[11].DrawFrame(g, 125, 143 + offsetY, apdat_.frmGame_.resKairokun_.img, apdat_.frmGame_.resKairokun_.seb[11].GetMaxFrame() - 1, -1);
					text = LT("出港！集装箱号");
					g.DrawString(text, 120 - font.StringWidth(text) / 2, 160 + offsetY);
					text = LT("(C)开罗游戏");
					g.DrawString(text, 120 - font.StringWidth(text) / 2, 178 + offsetY);
				} else {
					// The text layout moves left by half the extra width so it stays centered in
					// the wider box.
					textLay_.Draw(g, text_x_ - wide / 2, text_y_ + offsetY);
				}
				AppData.ERR_FORM_LINE = 45;
			} else if (type_ == TYPE_BUILD_INFO) {
				// 建物情報
				AppData.ERR_FORM_LINE = 46;
				// Upkeep comes from the map chip unless the chip belongs to a terminal, in which
				// case the terminal table's upkeep replaces it.
				ChipModel model = build_.GetModel();
				Terminal terminal = apdat_.port_.GetTerminalFromMapChip(build_);
				int upkeep = build_.GetUpkeep();
				if (terminal != null) {
					upkeep = apdat_.terminals_[terminal.id_].upkeep_;
				}
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 212, 160, offsetY, LT("建筑情报"));
				apdat_.DrawBox(g, 21, 75 + offsetY, 219, 180 + offsetY);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				DrawStringC(g, build_.GetModel().name_, 120, 60 + offsetY);
				string button = null;
				// Only stores and garbage boxes get a details button, though the touch area below
				// is registered for every building.
				if (model.IsStore() || model.IsGarbageBox()) {
					button = LT("详情");
				}
				if (button != null) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					g.FillRect(95, 183 + offsetY, 50, 14);
					AppData.DrawTextLayout(g, button, 95, 183 + offsetY, 50, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				}
				surface.GameView.AddTouch(g, 4, 75, 173 + offsetY, 90, 34, 20, TouchOption.Create(32));
				// The preview is clipped to a 72 × 65 area so building and worker sprites stay
				// inside the info box.
				g.SetClip(26, 80 + offsetY, 72, 65);
				AppData.ERR_FORM_LINE = 47;
				if (terminal == null) {
					ResourceManager res = apdat_.frmGame_.resChip_;
					// Sprite ids of 100 and above come from the seasonal resource, and the index
					// is taken modulo 100, so id 104 draws resChipSeason_.seb[4].
					if (model.sebId_ >= 100) {
						res = apdat_.frmGame_.resChipSeason_;
					}
					// buildFrame_ stores the animation frame times 100; plants and laboratories
					// never show frame 0.
					int frame = buildFrame_ / 100;
					if (model.IsPlant() || model.IsLaboratory()) {
						frame = AppData.ClampMin(frame, 1);
					}
					res.seb[model.sebId_ % 100].DrawFrame(g, 29, 115 + offsetY, res.img, frame, model.backLayer_);
					if (model.IsStore() || model.IsGarbageBox()) {
						apdat_.frmGame_.DrawStockPanel(g, 29, 115 + offsetY, build_);
					}
					ResourceManager workerRes = apdat_.frmGame_.resWorker_;
					Seb workerSeb = null;
					if (model.IsProductiveArea()) {
						workerSeb = workerRes.seb[Worker.GetProductSeb(model.id_)];
						// Productive areas advance by 5, a new frame every 20 draws; plants and
						// laboratories advance by 100, a new frame every draw. Both wrap at the
						// sprite's frame count times 100.
						buildFrame_ = (buildFrame_ + 5) % (res.seb[model.sebId_ % 100].GetMaxFrame() * 100);
					}
					if (model.IsShop()) {
						workerSeb = workerRes.seb[11];
					}
					if (model.IsPlant() || model.IsLaboratory()) {
						buildFrame_ = (buildFrame_ + 100) % (res.seb[model.sebId_ % 100].GetMaxFrame() * 100);
					}
					if (workerSeb != null) {
						// The worker animation steps one frame per draw and wraps at its frame
						// count.
						workerSeb.DrawFrame(g, 59, 129 + offsetY, workerRes.img, workerFrame_, -1);
						workerFrame_ = (workerFrame_ + 1) % workerSeb.GetMaxFrame();
					}
				} else {
					DrawTerminal(g, apdat_.terminals_[terminal.id_], 11, 83 + offsetY);
				}
				AppData.ERR_FORM_LINE = 48;
				g.ClearClip();
				int rowY = 84 + offsetY;
				// The upkeep row appears for a positive upkeep or a free-upkeep building, and
				// every row drawn pushes rowY down 16 px.
				if (upkeep > 0 || build_.freeUpkeep_) {
					AppData.DrawTextLayout(g, LT("维持费"), 102, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					if (build_.freeUpkeep_) {
						g.SetColor(60, 100, 200);
						DrawStringR(g, "免费", 211, rowY);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(upkeep)), 211, rowY);
					}
					rowY += 16;
				}
				if (model.IsCommodityStore() || model.IsGarbageBox()) {
					AppData.DrawTextLayout(g, LT("格納"), 102, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// Stores show "stored/max"; garbage boxes show only the stored count.
					string stock = JString.ValueOf(build_.GetStockTotalNum());
					if (model.IsStore()) {
						stock = stock + "/" + model.GetStockMax();
					}
					DrawStringR(g, LT("<0>", stock), 211, rowY);
					rowY += 16;
				}
				if (model.IsMaterialStore()) {
					AppData.DrawTextLayout(g, LT("总数"), 102, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// Material stores show the global material total over ids 0 to 4, with the
					// maximum added for stores.
					string stock = JString.ValueOf(apdat_.GetStockTotal(0, 4));
					if (model.IsStore()) {
						stock = stock + "/" + apdat_.GetMaterialStockMax();
					}
					DrawStringR(g, LT("<0>", stock), 211, rowY);
					rowY += 16;
				}
				if (model.IsPlant()) {
					AppData.DrawTextLayout(g, LT("生产"), 102, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					string product = "--------";
					// A plantItem_ of -1 means nothing is being produced, so dashes are shown.
					if (build_.plantItem_ != -1) {
						product = apdat_.items_[build_.plantItem_].name_;
					}
					AppData.DrawTextLayout(g, LT(product), 91, rowY, 120, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
					rowY += 16;
				}
				if (model.IsLaboratory()) {
					AppData.DrawTextLayout(g, LT("研究"), 102, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// The item under research is read from save_.ints[5]; -1 means none, and only
					// then is the percentage line skipped, though the row still advances 32 px.
					int researchItem = apdat_.save_.ints[5];
					string research = "--------";
					if (researchItem != -1) {
						research = apdat_.items_[researchItem].name_;
					}
					AppData.DrawTextLayout(g, LT(research), 91, rowY, 120, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
					if (researchItem != -1) {
						DrawStringR(g, apdat_.GetResearchRatio() + "%", 211, rowY + 16);
					}
					rowY += 32;
				}
				// Each unlinked-store message gets its own red line below the other rows.
				for (int i = 0; i < nolinkedStore_.Length; i++) {
					AppData.DrawTextLayout(g, nolinkedStore_[i], 102, rowY, 116, 12, Graphics.GetColorOfRGB(255, 0, 0), 12, 32);
					rowY += 16;
				}
				AppData.ERR_FORM_LINE = 49;
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
			} else if (type_ == TYPE_NEWS) {
				// 年表
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				// Page arrows are registered only when there is more than one page.
				apdat_.DrawWindow(g, 180, 180, offsetY, LT("集装箱时代 <0>/<1>", (page_ + 1) + "\t" + pagesNum_));
				if (pagesNum_ > 1) {
					surface.GameView.AddTouch(g, 1, 64 - frame_ / 5, y_ + 32 + 4 + offsetY, apdat_.resCom_.seb[9], 3, 16);
					surface.GameView.AddTouch(g, 1, 173 + frame_ / 5, y_ + 32 + 4 + offsetY, apdat_.resCom_.seb[9], 1, 18);
				}
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// The date values are stored from zero and shown from one.
				string date = LT("<0>年 <1>月 <2>周", (apdat_.save_.ints[1] + 1) + "\t" + (apdat_.save_.ints[2] + 1) + "\t" + (apdat_.save_.ints[3] + 1));
				g.DrawString(date, 170 - font.StringWidth(date), 57 + offsetY);
				apdat_.DrawBox(g, 37, 73 + offsetY, 203, 202 + offsetY);
				apdat_.resCom_.seb[22].DrawFrame(g, 40, 70 + offsetY, apdat_.resCom_.img, 0, -1);
				apdat_.resCom_.seb[22].DrawFrame(g, 175, 72 + offsetY, apdat_.resCom_.img, 1, -1);
				// Thai uses 7 lines per page instead of NEWS_LINES.
				int linesPerPage = NEWS_LINES;
				if (Language.GetLanguageCode() == "th") {
					linesPerPage = 7;
				}
				int lineStep = textLay_.GetLineStep();
				// The text layout is scrolled by whole pages, e.g. page 2 with a 14-px line step
				// and 8 lines gives an offset of 224 px.
				textLay_.Draw(g, text_x_, text_y_ + offsetY, page_ * lineStep * linesPerPage);
				surface.GameView.AddTouch(2, TouchOption.Create(2));
			} else if (type_ == TYPE_MATERIAL) {
				// 材料情報
				AppData.ERR_FORM_LINE = 50;
				// selectMaterial_ indexes materialList_, and materialConfig_ keeps three values
				// per material starting at id × 3 (auto flag, threshold, amount); id 2 uses
				// entries 6, 7 and 8.
				Item material = apdat_.items_[materialList_[selectMaterial_]];
				Country country = apdat_.countries_[apdat_.materialCountry_[material.id_]];
				int configIndex = material.id_ * 3;
				int selectAuto = 0;
				int selectImport = 1;
				int selectSell = 2;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				string text = LT("材料情报 <0>/<1>", (selectMaterial_ + 1) + "\t" + materialList_.Length);
				apdat_.DrawWindow(g, 180, 190, y_ + offsetY, text);
				int top = y_ - 10 + offsetY;
				apdat_.DrawBox(g, 37, 55 + top, 203, 218 + top);
				AppData.DrawTextLayout(g, LT("材料"), 45, 59 + top, 42, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// Arrows appear only when there is more than one material and the top form has
				// this form's type.
				if (materialList_.Length > 1 && type_ == ((SubForm)formMan_.GetTopForm()).type_) {
					surface.GameView.AddTouch(g, 18, 70 - frame_ / 5, y_ + 32 + offsetY, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(-5, 0, 0, 0));
					surface.GameView.AddTouch(g, 18, 167 + frame_ / 5, y_ + 32 + offsetY, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(0, -5, 0, 0));
				}
				AppData.DrawTextLayout(g, material.name_, 80, 59 + top, 120, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 73 + top, 200, 73 + top, 1);
				AppData.DrawTextLayout(g, LT("价格"), 45, 78 + top, 32, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int price = country.GetBuyPrice(material.id_);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				text = LT("<0>", price);
				g.DrawString(text, 108 - font.StringWidth(text), 78 + top);
				AppData.DrawTextLayout(g, LT("库存"), 45, 95 + top, 32, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				text = LT("<0>个", apdat_.GetStock(material.id_));
				g.DrawString(text, 108 - font.StringWidth(text), 95 + top);
				if (select_ == selectImport) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					g.FillRect(60, 192 + top - 1, 50, 14);
				}
				int importColor = Graphics.GetColorOfRGB(0, 0, 0);
				// Import is greyed when the route is closed, or when neither chip 6 nor chip 12
				// exists on the port (&& binds before ||).
				if (!country.isOpenedRoute_ || !apdat_.port_.IsExistChip(6) && !apdat_.port_.IsExistChip(12)) {
					importColor = Graphics.GetColorOfRGB(128, 128, 128);
				}
				AppData.DrawTextLayout(g, LT("进口"), 60, 192 + top, 50, 12, importColor, 12, 34);
				AppData.DrawTextLayout(g, LT("搬运"), 45, 112 + top, 32, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				text = LT("<0>个", GetTransportMaterialNum(material.id_));
				g.DrawString(text, 108 - font.StringWidth(text), 112 + top);
				if (select_ == selectSell) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					g.FillRect(130, 192 + top - 1, 50, 14);
				}
				AppData.DrawTextLayout(g, LT("出售"), 130, 192 + top, 50, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 130 + top, 200, 130 + top, 1);
				AppData.DrawTextLayout(g, LT("自动进口"), 120, 78 + top, 52, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// Import, sell and the auto block each get a touch area tagged with their
				// selection id.
				surface.GameView.AddTouch(g, 3, 60, 187 + top, 50, 20, 0x020000 | selectImport);
				surface.GameView.AddTouch(g, 3, 130, 187 + top, 50, 20, 0x020000 | selectSell);
				surface.GameView.AddTouch(g, 3, 135, 78 + top, 50, 45, 0x020000 | selectAuto);
				string[] onOff = new string[] { "OFF", "ON" };
				if (select_ == selectAuto) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					g.FillRect(170, 78 + top - 1, 26, 14);
				}
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				if (!country.isOpenedRoute_) {
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				// The auto flag (0 or 1) indexes the OFF/ON pair directly.
				DrawStringC(g, onOff[apdat_.materialConfig_[configIndex]], 183, 78 + top);
				int configColor = Graphics.GetColorOfRGB(0, 0, 0);
				if (apdat_.materialConfig_[configIndex] == 0) {
					configColor = Graphics.GetColorOfRGB(128, 128, 128);
				}
				AppData.DrawTextLayout(g, LT("个未满"), 146, 95 + top, 52, 12, configColor, 12, 32);
				AppData.DrawTextLayout(g, LT("个进口"), 146, 112 + top, 52, 12, configColor, 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 163 + top, 200, 163 + top, 1);
				DrawInputValue(g, 142, 95 + top, apdat_.materialConfig_[configIndex + 1], inputMode_, false, configColor);
				DrawInputValue(g, 142, 112 + top, apdat_.materialConfig_[configIndex + 2], inputMode_, false, configColor);
				AppData.DrawTextLayout(g, LT("<0>的价格曲线", material.name_), 48, 138 + top, 118, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int ratio = 0;
				if (country.isOpenedRoute_) {
					ratio = country.GetItemProductPriceRatio(material.id_);
					text = ratio + "%";
					// In this screen a ratio of exactly 100 still counts as blue; only above 100
					// is red.
					if (ratio <= 100) {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					}
				} else {
					text = "----";
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				g.DrawString(text, 190 - font.StringWidth(text), 138 + top);
				AppData.ERR_FORM_LINE = 51;
				DrawGraphBack(g, 48, 150 + top, 144, 20, false);
				if (country.isOpenedRoute_) {
					DrawGraph(g, 48, 150 + top, 144, 20, country.productGraph_, material.id_, ratio, 200, Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 0, 0), true);
				}
			} else if (type_ == TYPE_WAIT) {
				// 描画なし
			} else if (type_ == TYPE_CLEARPOINT) {
				// クリア得点
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 228, 166, 11 + offsetY, LT("通关分数"));
				AppData.ERR_FORM_LINE = 52;
				int top = 12 + offsetY;
				apdat_.DrawBox(g, 13, top + 73, 223, top + 183);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// The rank letter counts up from 'A' with the page, so page 2 is 'C'.
				char rank = (char)('A' + page_);
				DrawStringC(g, LT("通关分数计算 <0>", rank.ToString()), 120, top + 58);
				int line = 0;
				int i = 0;
				// Items of a page run from the previous page's POINT_PAGE bound to its own bound
				// minus one, and only those up to select_ are shown, so lines appear one by one as
				// select_ grows.
				if (page_ > 0) {
					i = POINT_PAGE[page_ - 1];
				}
				for (; i <= select_ && i < POINT_PAGE[page_]; i++) {
					// The last item of a page is a centered footer line and ends the loop.
					if (i == POINT_PAGE[page_] - 1) {
						AppData.DrawTextLayout(g, edItems_[i], 10, top + 186, 210, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
						break;
					}
					int width = 114;
					if (i == POINT_MONEY || i == POINT_CUSTOMERS) {
						width = 180;
					}
					AppData.DrawTextLayout(g, edItems_[i], 26, top + 76 + 6 + 16 * line, width, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					// Items with POINT_LINES of 2 put their points on the following line.
					if (POINT_LINES[i] == 2) {
						line++;
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					DrawStringR(g, "= + " + AppData.CommaSeparate(edEffectPoints_[i]) + "P", 214, top + 76 + 6 + 16 * line);
					line++;
				}
				// Once select_ passes the page's last item a continue button is shown; until then
				// the whole box is one touch area.
				if (select_ == POINT_PAGE[page_]) {
					g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
					g.FillRect(197, top + 198 - 12 - 1, 26, 14);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 60));
					g.DrawString(LT("继续"), 198, top + 186);
					surface.GameView.AddTouch(g, 4, 187, top + 198 - 22 - 1, 46, 34, 20, TouchOption.Create(32));
				} else {
					surface.GameView.AddTouch(g, 4, 8, top + 73, 223, 120, 20, TouchOption.Create(32));
				}
				AppData.ERR_FORM_LINE = 53;
			} else if (type_ == TYPE_ENDING) {
				// 描画なし
			} else if (type_ == TYPE_COMMODITY_SELECT) {
				// 商品の選択
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 220, 174, y_ + offsetY, LT("商品的选择"));
				AppData.ERR_FORM_LINE = 54;
				int listX = 17;
				int listY = 55 + y_ - 10 + 22 + offsetY;
				int listW = 204;
				int listH = 136;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listY + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { commodityList_.Length, SHOW_COMMODITY_H, 0x020000 }));
				int bottom = listY + listH;
				AppData.DrawTextLayout(g, LT("价格"), 110, listY - 14, 30, 12, Graphics.GetColorOfRGB(200, 220, 255), 12, 32);
				AppData.DrawTextLayout(g, LT("人气"), 145, listY - 14, 30, 12, Graphics.GetColorOfRGB(200, 220, 255), 12, 32);
				AppData.DrawTextLayout(g, LT("材料"), 183, listY - 14, 30, 12, Graphics.GetColorOfRGB(200, 220, 255), 12, 32);
				listY += 7;
				// The cursor is drawn before the range check; rows are 20 px tall and
				// SHOW_COMMODITY_H are visible.
				for (int i = scrollValue_; i < scrollValue_ + SHOW_COMMODITY_H; i++) {
					if (select_ == i) {
						apdat_.resCom_.seb[1].Draw(g, listX, listY + 6, apdat_.resCom_.img, -1);
					}
					if (i >= commodityList_.Length) {
						continue;
					}
					int itemId = commodityList_[i];
					// The current slot's item is marked; the -1 entry gets a full-width mark and
					// items a shorter one, leaving room for material icons.
					if (itemId == apdat_.commoditySlot_[commoditySlot_][0]) {
						// 現在の商品
						g.SetColor(Graphics.GetColorOfRGB(255, 200, 200));
						if (itemId == -1) {
							g.FillRect(listX + 5, listY - 1, listW - 10, 14);
						} else {
							g.FillRect(listX + 5, listY - 1, listW - 55, 14);
						}
					}
					if (itemId == -1) {
						AppData.DrawTextLayout(g, LT("[解除商品的交易]"), 27, listY, 180, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
					} else {
						Item item = apdat_.items_[itemId];
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						AppData.DrawTextLayout(g, item.name_, 27, listY, 86, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						DrawStringR(g, LT("<0>Ｇ", item.price_), 140, listY);
						int demand = planPlantNowDemand_[apdat_.ConvItemIdToDemandId(item.id_)];
						int demandColor = Graphics.GetColorOfRGB(0, 0, 255);
						if (demand < 100) {
							demandColor = Graphics.GetColorOfRGB(255, 0, 0);
						}
						AppData.DrawTextLayout(g, demand + "%", 143, listY, 27, 12, demandColor, 12, 36);
						int iconCount = 0;
						// Only materials with a nonzero amount get an icon, 23 px apart from x =
						// 174.
						for (int m = 0; m < item.plantMaterials_.Length; m++) {
							if (item.plantMaterials_[m] == 0) {
								continue;
							}
							int iconX = 174 + 23 * iconCount;
							apdat_.DrawIcon(g, iconX, listY - 3, m);
							apdat_.DrawNumImage(g, 16, item.plantMaterials_[m], iconX + 8, listY + 6, 2);
							iconCount++;
						}
					}
					surface.GameView.AddTouch(g, 3, listX + 20, listY, listW - 50, 14, 0x020000 | i);
					listY += 20;
				}
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawLine(listX + 2, bottom - 32, listX + listW - 4, bottom - 32, 1);
				int graphW = 192;
				int graphX = listX + listW / 2 - graphW / 2;
				int graphH = 15;
				DrawGraphBack(g, graphX, bottom - 28, graphW, graphH, false);
				// The -1 release entry has no demand curve.
				if (commodityList_[select_] != -1) {
					int itemId = commodityList_[select_];
					int demandId = apdat_.ConvItemIdToDemandId(itemId);
					DrawGraph(g, graphX, bottom - 28, graphW, graphH, planPlantAvgDemand_, demandId, planPlantNowDemand_[demandId], 200, Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 0, 0), true);
				}
				AppData.ERR_FORM_LINE = 55;
			} else if (type_ == TYPE_TOUR_SELECT) {
				// 観光地の選択
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 140, 140, y_ + offsetY, LT("选择观光地"));
				int listX = 60;
				int listY = 70 + y_ - 10 + 24 + offsetY;
				int listW = 240 - listX * 2;
				int listH = 95;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				AppData.DrawTextLayout(g, LT("友好点数"), listX + listW - 72, listY - 14, 72, 12, Graphics.GetColorOfRGB(200, 220, 255), 12, 36);
				listY += 7;
				// The tour list is not scrolled; every entry is drawn 17 px apart, and names are
				// shown only for country ids 1 to 5.
				for (int i = 0; i < tourList_.Length; i++) {
					Country country = apdat_.countries_[tourList_[i]];
					apdat_.resCom_.seb[20].DrawFrame(g, listX + 10, listY, apdat_.resCom_.img, country.id_, -1);
					if (country.id_ >= 1 && country.id_ <= 5) {
						AppData.DrawTextLayout(g, LT(apdat_.countries_[country.id_].name_), listX + 24, listY + 1, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					DrawStringR(g, country.friendship_ + "P", listX + listW - 10, listY);
					if (select_ == i) {
						apdat_.resCom_.seb[1].Draw(g, listX, listY + 6, apdat_.resCom_.img, -1);
					}
					surface.GameView.AddTouch(g, 3, listX + 10, listY + 3, listW - 20, 5, 0x020000 | i);
					listY += 17;
				}
			} else if (type_ == TYPE_RESEARCH_SELECT) {
				// 研究の選択
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 190, 174, y_ + offsetY, LT("选择研究的道具"));
				int listX = 32;
				int listY = 55 + y_ - 10 + 25 + offsetY;
				int listW = 174;
				int listH = 131;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listY + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { researchList_.Length, SHOW_RESEARCH_H, 0x020000 }));
				int bottom = listY + listH;
				g.SetColor(Graphics.GetColorOfRGB(200, 220, 255));
				DrawStringR(g, LT("研究费"), 195, listY - 14);
				listY += 7;
				for (int i = scrollValue_; i < scrollValue_ + SHOW_RESEARCH_H; i++) {
					if (i >= researchList_.Length) {
						continue;
					}
					int itemId = researchList_[i];
					Item item = apdat_.items_[itemId];
					apdat_.DrawIcon(g, 40, listY - 3, item.icon_);
					AppData.DrawTextLayout(g, item.name_, 65, listY, 88, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 32);
					// Research funds are red when positive and above save_.lngs[0].
					if (item.researchFunds_ > 0 && apdat_.save_.lngs[0] < item.researchFunds_) {
						g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
					}
					DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(item.researchFunds_)), 195, listY);
					if (select_ == i) {
						apdat_.resCom_.seb[1].Draw(g, listX, listY + 6, apdat_.resCom_.img, -1);
					}
					bool isNew = false;
					if (item != null) {
						isNew = item.new_;
					}
					if (isNew) {
						apdat_.resCom_.DrawSeb(g, 40, listY - 5, 50);
					}
					surface.GameView.AddTouch(g, 3, listX + 12, listY, listW - listX - 12, 14, 0x020000 | i);
					listY += 20;
				}
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawLine(listX + 3, bottom - 48, listX + listW - 3, bottom - 48, 1);
				Item selected = apdat_.items_[researchList_[select_]];
				if (selected.type_ == 2) {
					AppData.DrawTextLayout(g, LT("商品价格"), listX + 10, bottom - 15, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					DrawStringR(g, LT("<0>Ｇ", AppData.CommaSeparate(selected.price_)), listX + 100, bottom - 15);
					AppData.DrawTextLayout(g, LT("材料"), listX + listW - 48, bottom - 36, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 36);
					int iconCount = 0;
					// Materials are walked from last to first and iconCount goes down, so each
					// icon lands 24 px left of the previous one: 172, then 148.
					for (int m = selected.plantMaterials_.Length - 1; m >= 0; m--) {
						if (selected.plantMaterials_[m] <= 0) {
							continue;
						}
						int iconX = listX + 140 + iconCount * 24;
						apdat_.DrawIcon(g, iconX, bottom - 15 - 6, m);
						apdat_.DrawNumImage(g, 16, selected.plantMaterials_[m], iconX + 8, bottom - 15 - 6 + 9, 2);
						iconCount--;
					}
				}
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
			} else if (type_ == TYPE_SHIP_SLOT) {
				// 所有船舶
				SHOW_SHIP_H = (view_.GetGameHeight() - 120) / 65;
				Ship[] ships = apdat_.countries_[0].shipSlot_;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 200, 170 + (SHOW_SHIP_H - 2) * 65, y_ + offsetY, LT("持有船舶"));
				int listY = y_ + 68 + 6 - 16 + offsetY - (SHOW_SHIP_H - 2) * 65 / 2;
				int listX = 31;
				int listW = 240 - listX * 2 + 1;
				int listH = 140 + (SHOW_SHIP_H - 2) * 65;
				apdat_.DrawBox(g, listX, listY, listX + listW, listY + listH);
				int listTop = listY;
				listY += 4;
				// Unlike the ship-selection list, touch areas here are registered even for rows
				// past the end, and the scroll bar is added after the loop from listTop.
				for (int i = scrollValue_; i < scrollValue_ + SHOW_SHIP_H; i++) {
					if (select_ == i && apdat_.IsTopForm(this)) {
						apdat_.resCom_.seb[1].Draw(g, listX - 6, listY + 6, apdat_.resCom_.img, -1);
					}
					surface.GameView.AddTouch(g, 3, listX + 12, listY, listW - listX, listH / 2 - 12, 0x020000 | i);
					if (i >= ships.Length) {
						continue;
					}
					listY = DrawShipInfo(g, listX, listY, listW, ships[i], i + 1) + 2;
				}
				surface.GameView.AddTouch(g, 12, listX + listW + 2, listTop + 1, 3, listH - 2, 0x040000, TouchOption.Create(new int[] { ships.Length, SHOW_SHIP_H, 0x020000 }));
			} else if (type_ == TYPE_PORT_INFO) {
				// 港湾情報
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 220, 110, y_ + offsetY, LT("港湾情报"));
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				DrawStringC(g, apdat_.save_.strs[0], 120, y_ + 86 + offsetY);
				int boxX = 20;
				int rowY = y_ + 100 + offsetY;
				int boxW = 240 - boxX * 2;
				int boxH = 65;
				apdat_.DrawBox(g, boxX, rowY, boxX + boxW, rowY + boxH);
				// Values are centered on the point two thirds across: with boxW 200, valueX = 153.
				int valueX = boxX + boxW - boxW / 3;
				rowY += 10;
				AppData.DrawTextLayout(g, LT("维持费"), boxX + 5, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				surface.GameView.AddTouch(g, 2, valueX - 100, rowY + 5, 140, 5, 0x020000);
				if (select_ == 0) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					g.FillRect(valueX - 50, rowY - 1, 100, 14);
				}
				AppData.DrawTextLayout(g, LT("<0>Ｇ/月", AppData.CommaSeparate(planTotalUpkeep_)), valueX - 50, rowY - 1, 100, 14, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
				rowY += 18;
				AppData.DrawTextLayout(g, LT("商品"), boxX + 5, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int commodityStockMax = apdat_.GetCommodityStockMax();
				int commodityTotal = apdat_.GetStockTotal(5, apdat_.items_.Length - 1);
				AppData.DrawTextLayout(g, LT("<0>/<1>个", commodityTotal + "\t" + commodityStockMax), boxX + boxW - boxW / 2 - 5 - 60, rowY, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("材料"), boxX + boxW - boxW / 2 + 3, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int materialStockMax = apdat_.GetMaterialStockMax();
				int materialTotal = apdat_.GetStockTotal(0, 4);
				AppData.DrawTextLayout(g, LT("<0>/<1>个", materialTotal + "\t" + materialStockMax), boxX + boxW - 5 - 60, rowY, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				rowY += 18;
				AppData.DrawTextLayout(g, LT("来客"), boxX + 5, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				AppData.DrawTextLayout(g, LT("<0>人", apdat_.save_.ints[11]), boxX + boxW - boxW / 2 - 5 - 60, rowY, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				AppData.DrawTextLayout(g, LT("生产"), boxX + boxW - boxW / 2 + 3, rowY, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int productCount = 0;
				// The product count is the number of items of type 2 with findItems_ set.
				for (int i = 0; i < apdat_.items_.Length; i++) {
					if (apdat_.items_[i].type_ == 2 && apdat_.findItems_[i]) {
						productCount++;
					}
				}
				AppData.DrawTextLayout(g, LT("<0>", productCount), boxX + boxW - 5 - 60, rowY, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
			} else if (type_ == TYPE_TRADE) {
				// 交易情報
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 190, 190, y_ + offsetY, LT("<0>的交易情报", country_.name_));
				int boxX = 32;
				int rowY = 35 + y_ - 10 + 25 + offsetY;
				int boxW = 174;
				int boxH = 143;
				apdat_.DrawBox(g, boxX, rowY, boxX + boxW, rowY + boxH);
				int materialId = -1;
				// The exported material is the first material whose supplying country is this
				// country.
				for (int i = 0; i < apdat_.materialCountry_.Length; i++) {
					if (apdat_.materialCountry_[i] == country_.id_) {
						materialId = i;
						break;
					}
				}
				rowY += 14;
				AppData.DrawTextLayout(g, LT("输出材料"), boxX + 10, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				AppData.DrawTextLayout(g, apdat_.items_[materialId].name_, boxX + boxW - 40 - 60, rowY, 60, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 36);
				apdat_.DrawIcon(g, boxX + boxW - 30, rowY - 6, materialId);
				rowY += 18;
				AppData.DrawTextLayout(g, LT("友好点数"), boxX + 10, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				DrawStringR(g, country_.friendship_ + "P", boxX + boxW - 40, rowY);
				rowY += 18;
				rowY += 8;
				AppData.DrawTextLayout(g, LT("合作事业"), boxX + 10, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int slotCount = 0;
				// Slots are walked from last to first and placed right to left, so slot 0 ends up
				// leftmost; with three slots, x = 176, 146, 116.
				for (int slot = country_.shipSlot_.Length - 1; slot >= 0; slot--) {
					int icon = 6;
					if (country_.shipSlot_[slot] != null) {
						if (country_.shipSlot_[slot].IsCargoShip()) {
							// Empty slots use icon 6; cargo ships use 13 + level and other ships
							// 10 + level, and the number drawn is level + 1.
							icon = 13 + country_.enterpriseLevel_[slot];
						} else {
							icon = 10 + country_.enterpriseLevel_[slot];
						}
					}
					int iconX = boxX + boxW - 30 - slotCount * 30;
					apdat_.DrawIcon(g, iconX, rowY - 6, icon);
					if (icon != 6) {
						apdat_.DrawNumImage(g, 29, country_.enterpriseLevel_[slot] + 1, iconX + 13, rowY + 1, 1);
					}
					surface.GameView.AddTouch(g, 3, iconX + 6, rowY - 6, 7, 16, 0x020000 | slot);
					slotCount++;
				}
				// The cursor x mirrors the slot placement above: (Length - 1 - select_) × 30 from
				// the right.
				apdat_.resCom_.seb[1].Draw(g, boxX + boxW - 30 - (country_.shipSlot_.Length - 1 - select_) * 30 - 5, rowY + 3, apdat_.resCom_.img, -1);
				rowY += 18;
				int enterprise = GetEnterprise(select_);
				AppData.DrawTextLayout(g, LT("事业内容"), boxX + 10, rowY, 60, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				AppData.DrawTextLayout(g, LT(apdat_.enterprise_[enterprise].name_), boxX + 75, rowY, boxW - boxX - 50, 12, Graphics.GetColorOfRGB(255, 128, 0), 12, 34);
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
				Ship ship = country_.shipSlot_[select_];
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				// An empty slot shows the friendship needed for enterprise 1, level 2 or more has
				// no next step, and otherwise the next enterprise's requirement is shown.
				if (ship == null) {
					AppData.DrawTextLayout(g, LT("<0>P可以开展合作事业", apdat_.enterprise_[1].friendship_), boxX, rowY + 72, boxW, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				} else if (country_.enterpriseLevel_[select_] >= 2) {
					AppData.DrawTextLayout(g, LT("不能再升级了"), boxX, rowY + 72, boxW, 11, Graphics.GetColorOfRGB(255, 255, 255), 11, 34);
				} else {
					int nextFriendship = apdat_.enterprise_[enterprise + 1].friendship_;
					AppData.DrawTextLayout(g, LT("<0>", nextFriendship), boxX, rowY + 72, boxW, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				}
			} else if (type_ == TYPE_ENTERPRISE) {
				// 新事業
				string title = LT("新事业 <0>/<1>", (select_ + 1) + "\t" + enterpriseList_.Length);
				// A one-entry list is an upgrade, so both the title and the button switch to the
				// upgrade wording.
				if (enterpriseList_.Length == 1) {
					title = LT("事业升级");
				}
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 190, 130, y_ + offsetY, title);
				if (enterpriseList_.Length > 1) {
					surface.GameView.AddTouch(g, 18, 54 - frame_ / 5, y_ + 57 + 4 + offsetY, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(-5, 0, 0, 0));
					surface.GameView.AddTouch(g, 18, 183 + frame_ / 5, y_ + 57 + 4 + offsetY, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(0, -5, 0, 0));
				}
				int boxX = 32;
				int boxY = 84 + y_ - 10 + 20 + offsetY;
				int boxW = 174;
				int boxH = 64;
				int enterprise = enterpriseList_[select_];
				AppData.DrawTextLayout(g, apdat_.enterprise_[enterprise].name_, boxX + 5, y_ + 79 + offsetY, boxW - 10, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				apdat_.DrawBox(g, boxX, boxY, boxX + boxW, boxY + boxH);
				textLay_.Draw(g, text_x_, text_y_ + offsetY);
				AppData.DrawTextLayout(g, LT("友好点数"), boxX + 10, boxY + boxH - 14, 120, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				// Blue when the country's friendship meets the requirement, red otherwise.
				if (apdat_.enterprise_[enterprise].friendship_ <= country_.friendship_) {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
				} else {
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				}
				DrawStringR(g, apdat_.enterprise_[enterprise].friendship_ + "P", boxX + boxW - 10, boxY + boxH - 14);
				string button = LT("事业合作");
				if (enterpriseList_.Length == 1) {
					button = LT("升级");
				}
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.FillRect(70, boxY + boxH + 7 - 1, 100, 14);
				surface.GameView.AddTouch(g, 4, 58, boxY + boxH + 7 - 1 - 12, 124, 38, 20, TouchOption.Create(32));
				AppData.DrawTextLayout(g, button, boxX + 5, boxY + boxH + 7, boxW - 10, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
			} else if (type_ == TYPE_SHIP) {
				// 船舶情報
				int selectAuto = 0;
				// Selection ids are auto 0, tour or attack 1, discard 2; whichever of tour and
				// attack does not apply becomes -1 so select_ never matches it.
				int selectTour = 1;
				int selectAttack = 1;
				int selectDiscard = 2;
				Ship ship = apdat_.countries_[0].shipSlot_[shipList_[page_]];
				if (ship.IsPassengerShip()) {
					selectAttack = -1;
				} else {
					selectTour = -1;
				}
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				string text = LT("船舶情报 <0>/<1>", (page_ + 1) + "\t" + shipList_.Length);
				apdat_.DrawWindow(g, 195, 160, y_ + offsetY + 6, text);
				int top = y_ - 10 + 28 + offsetY;
				apdat_.DrawBox(g, 32, 48 + top, 208, 155 + top);
				AppData.DrawTextLayout(g, LT("船舶"), 45, 55 + top, 36, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				if (shipList_.Length > 1 && type_ == ((SubForm)formMan_.GetTopForm()).type_) {
					surface.GameView.AddTouch(g, 18, 71 - frame_ / 5, 34 + top, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(-5, 0, 0, 0));
					surface.GameView.AddTouch(g, 18, 166 + frame_ / 5, 34 + top, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(0, -5, 0, 0));
				}
				AppData.DrawTextLayout(g, ship.name_, 81, 55 + top, 108, 12, Graphics.GetColorOfRGB(0, 0, 0), 12, 34);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 69 + top, 200, 69 + top, 1);
				AppData.DrawTextLayout(g, LT("维持费"), 45, 72 + top, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int upkeep = ship.upkeep_;
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				text = LT("<0>", upkeep);
				g.DrawString(text, 120 - font.StringWidth(text), 72 + top);
				apdat_.resCom_.seb[43].DrawFrame(g, 139, 72 + top - 1, apdat_.resCom_.img, ship.GetCategory(), -1);
				AppData.DrawTextLayout(g, ship.GetCategoryName(), 157, 72 + top, 41, 12, Graphics.GetColorOfRGB(255, 128, 0), 12, 32);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 85 + top, 200, 85 + top, 1);
				if (ship.IsPassengerShip()) {
					g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
					if (select_ == selectTour) {
						g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					}
					g.FillRect(56, 165 + top - 1, 50, 14);
					int tourColor = Graphics.GetColorOfRGB(255, 255, 255);
					// Tour is greyed when the ship is busy or chip 26 is missing, but its touch
					// area is still registered.
					if (!ship.IsIdle() || !apdat_.port_.IsExistChip(26)) {
						tourColor = Graphics.GetColorOfRGB(128, 128, 128);
					}
					surface.GameView.AddTouch(g, 3, 59, 165 + top + 4, 50, 4, 0x020000 | selectTour);
					AppData.DrawTextLayout(g, LT("观光"), 56, 165 + top - 1, 50, 14, tourColor, 12, 34);
				} else {
					AppData.DrawTextLayout(g, LT("强度"), 45, 90 + top, 24, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
					for (int i = 0; i < ship.strength_; i++) {
						apdat_.resCom_.seb[41].Draw(g, 70 + i * 12, 90 + top - 1, apdat_.resCom_.img, -1);
					}
					g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
					if (select_ == selectAttack) {
						g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
					}
					g.FillRect(56, 165 + top - 1, 50, 14);
					int attackColor = Graphics.GetColorOfRGB(255, 255, 255);
					// Attack is greyed under the same kind of check with chip 14, and its touch
					// area is registered only when it is available.
					if (!ship.IsIdle() || !apdat_.port_.IsExistChip(14)) {
						attackColor = Graphics.GetColorOfRGB(128, 128, 128);
					} else {
						surface.GameView.AddTouch(g, 3, 59, 165 + top + 4, 50, 4, 0x020000 | selectAttack);
					}
					AppData.DrawTextLayout(g, LT("消灭"), 56, 165 + top - 1, 50, 14, attackColor, 12, 34);
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("ＨＰ"), 130, 90 + top);
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					text = ship.hp_ + "/" + ship.hpMax_;
					g.DrawString(text, 157, 90 + top);
				}
				g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				if (select_ == selectDiscard) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				}
				g.FillRect(140, 165 + top - 1, 50, 14);
				AppData.DrawTextLayout(g, LT("放弃"), 140, 165 + top - 1, 50, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				surface.GameView.AddTouch(g, 3, 143, 165 + top + 4, 50, 4, 0x020000 | selectDiscard);
				g.SetColor(Graphics.GetColorOfRGB(175, 175, 255));
				g.DrawLine(40, 118 + top, 200, 118 + top, 1);
				string autoLabel = LT("定期观光");
				if (!ship.IsPassengerShip()) {
					autoLabel = LT("自动消灭");
				}
				AppData.DrawTextLayout(g, autoLabel, 45, 122 + top, 72, 14, Graphics.GetColorOfRGB(60, 100, 200), 12, 36);
				string[] yesNo = new string[] { LT("否"), LT("是") };
				surface.GameView.AddTouch(g, 3, 132, 122 + top - 1, 46, 17, 0x020000 | selectAuto);
				g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				if (select_ == selectAuto) {
					g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				}
				g.FillRect(127, 122 + top - 1, 49, 14);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				// auto_ picks the no/yes label; the description below is greyed when auto_ is
				// false.
				DrawStringC(g, yesNo[ship.auto_ ? 1 : 0], 150, 122 + top);
				int autoColor = Graphics.GetColorOfRGB(0, 0, 0);
				if (!ship.auto_) {
					autoColor = Graphics.GetColorOfRGB(128, 128, 128);
				}
				g.SetColor(autoColor);
				if (ship.IsPassengerShip()) {
					AppData.DrawTextLayout(g, LT("自动去 <0> 观光", apdat_.countries_[ship.autoCountry_].name_), 45, 137 + top, 156, 12, autoColor, 12, 32);
				} else {
					AppData.DrawTextLayout(g, LT("消灭比自己弱的敌人"), 45, 137 + top, 156, 12, autoColor, 12, 32);
				}
				AppData.DrawTextLayout(g, GetShipState(ship), 33, 105 + top, 160, 12, Graphics.GetColorOfRGB(0, 0, 255), 12, 36);
			} else if (type_ == TYPE_ENEMY_SELECT) {
				// 敵の選択（マップ）
				if (view_.CheckFirstTouch(17)) {
					// Until the first touch on area 17, a 2000 × 2000 drag area centered on the
					// origin is used; after that the drag area shrinks to the view rectangle.
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				} else {
					surface.GameView.AddTouch(g, 17, GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, 0, TouchOption.Drag(1, 1));
				}
				g.SetColor(30, 30, 30);
				// The backdrop covers the view except the bottom 38 px.
				g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H - 38);
				apdat_.DrawMapMode(g);
			} else if (type_ == TYPE_PORT_MENU) {
				DrawMenu(g, 1);
				surface.GameView.AddTouch(4, 22, TouchOption.Create(2));
				// 研究中の項目を表示
				int researchMenu = -1;
				// The loop does not stop at the first match, so the last menu entry with
				// MENU_RESEARCH is the one used.
				for (int i = 0; i < menus_.Length; i++) {
					if (menus_[i][0] == MENU_RESEARCH) {
						researchMenu = i;
					}
				}
				if (researchMenu != -1 && apdat_.save_.ints[5] != -1) {
					int researchItem = apdat_.save_.ints[5];
					// The research label sits on that menu row, 29 px per row counted from row 1,
					// e.g. researchMenu 3 gives y_ + 63.
					int menuY = y_ + 5 + 29 * (researchMenu - 1);
					int labelSize = 10;
					int labelOffsetY = 9;
					// Outside Japanese mode the label text is smaller and lower.
					if (!MyFormBase.Jp()) {
						labelSize = 6;
						labelOffsetY = 12;
					}
					apdat_.resCom_.seb[30].Draw(g, 70, menuY + 1, apdat_.resCom_.img, -1);
					AppData.DrawStringCover(g, LT("研究"), 78, menuY + labelOffsetY, Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(167, 248, 255), labelSize);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					AppData.DrawTextLayout(g, LT("<0>的研究 <1>%", apdat_.items_[researchItem].name_ + "\t" + apdat_.GetResearchRatio()), 97, menuY + 5, 140, 12, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				}
			} else if (type_ == TYPE_AUTO_IMPORT) {
				// 自動輸入の設定
				AppData.ERR_FORM_LINE = 29;
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				int selectAuto = 0;
				int selectMin = 1;
				int selectNum = 2;
				int selectOk = 3;
				apdat_.DrawWindow(g, 160, 112, y_ + offsetY, LT("自动进口的设定"));
				apdat_.DrawBox(g, 46, y_ + 85 + offsetY, 194, y_ + 152 + offsetY);
				int rowY = y_ + 92 + offsetY;
				AppData.DrawTextLayout(g, LT("自动设定"), 60, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int switchX = 122;
				// The ON/OFF highlight sits at x 122 when on and 150 when off.
				if (autoImport_ == 0) {
					switchX = 150;
				}
				g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
				g.FillRect(switchX, rowY - 1, 25, 14);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString("ON   OFF", 127, rowY);
				surface.GameView.AddTouch(g, 4, 50, rowY, 160, 14, 0x020000 | selectAuto);
				int leftX = 117;
				int rightX = 177;
				// The arrows appear only while the auto row is selected.
				if (select_ == selectAuto) {
					surface.GameView.AddTouch(g, 18, leftX - frame_ / 5 - 3, rowY + 5, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(5, 35, -5, -5));
					surface.GameView.AddTouch(g, 18, rightX + frame_ / 5 + 3, rowY + 5, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(35, -5, -5, -5));
				}
				rowY += 20;
				int valueColor = Graphics.GetColorOfRGB(0, 0, 0);
				if (autoImport_ == 0) {
					valueColor = Graphics.GetColorOfRGB(128, 128, 128);
				}
				g.SetColor(valueColor);
				AppData.DrawTextLayout(g, LT("库存"), 49, rowY, 53, 12, valueColor, 12, 36);
				AppData.DrawTextLayout(g, LT("不到的"), 132, rowY, 48, 12, valueColor, 12, 32);
				AppData.DrawTextLayout(g, LT("时候进口"), 49, rowY + 20, 53, 12, valueColor, 12, 36);
				AppData.DrawTextLayout(g, LT("个"), 132, rowY + 20, 60, 12, valueColor, 12, 32);
				// Threshold and amount rows accept touches only while auto import is on; their
				// values are drawn either way, greyed when off.
				if (autoImport_ != 0) {
					surface.GameView.AddTouch(g, 3, 50, rowY + 3, 160, 5, 0x020000 | selectMin);
					surface.GameView.AddTouch(g, 3, 50, rowY + 3 + 20, 160, 5, 0x020000 | selectNum);
				}
				DrawInputValue(g, 127, rowY, autoImportMin_, inputMode_, select_ == selectMin, valueColor);
				DrawInputValue(g, 127, rowY + 20, autoImportNum_, inputMode_, select_ == selectNum, valueColor);
				rowY += 45;
				g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				if (select_ == selectOk) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				}
				g.FillRect(90, rowY - 1, 60, 14);
				AppData.DrawTextLayout(g, LT("设定"), 90, rowY - 1, 60, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				surface.GameView.AddTouch(g, 3, 100, rowY + 3, 40, 5, 0x020000 | selectOk);
				AppData.ERR_FORM_LINE = 30;
			} else if (type_ == TYPE_AUTO_TOUR) {
				// 自動観光の設定
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				int selectAuto = 0;
				int selectCountry = 1;
				int selectOk = 2;
				// With auto tour off the country row drops out, and OK moves to selection id 1.
				if (!autoTour_) {
					selectCountry = -1;
					selectOk = 1;
				}
				apdat_.DrawWindow(g, 160, 112, y_ + offsetY, LT("自动观光的设定"));
				apdat_.DrawBox(g, 46, y_ + 85 + offsetY, 194, y_ + 152 + offsetY);
				int rowY = y_ + 97 + offsetY;
				AppData.DrawTextLayout(g, LT("自动设定"), 55, rowY, 54, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int switchX = 122;
				if (!autoTour_) {
					switchX = 152;
				}
				g.SetColor(Graphics.GetColorOfRGB(159, 189, 255));
				g.FillRect(switchX, rowY - 1, 25, 14);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString("ON   OFF", 127, rowY);
				surface.GameView.AddTouch(g, 4, 50, rowY, 160, 17, 0x020000 | selectAuto);
				int leftX = 120;
				int rightX = 177;
				if (select_ == selectAuto) {
					surface.GameView.AddTouch(g, 18, leftX - frame_ / 5 - 3, rowY + 5, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(5, 35, -5, -5));
					surface.GameView.AddTouch(g, 18, rightX + frame_ / 5 + 3, rowY + 5, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(35, -5, -5, -5));
				}
				rowY += 25;
				AppData.DrawTextLayout(g, LT("观光地"), 55, rowY, 48, 12, Graphics.GetColorOfRGB(60, 100, 200), 12, 32);
				int nameColor = Graphics.GetColorOfRGB(0, 0, 0);
				g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				if (autoTour_) {
					if (select_ == selectCountry) {
						g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
					}
					g.FillRect(127, rowY - 1, 60, 14);
				} else {
					nameColor = Graphics.GetColorOfRGB(128, 128, 128);
				}
				Country country = apdat_.countries_[autoCountry_];
				if (!autoTour_) {
					// When off, the flag sprite is drawn in a faded render mode; the push has to
					// be matched by the pop below so later drawing is not affected.
					g.PushRenderMode(1, 128, 128);
				}
				apdat_.resCom_.seb[20].DrawFrame(g, 108, rowY, apdat_.resCom_.img, country.id_, -1);
				if (!autoTour_) {
					g.PopRenderMode();
				}
				if (country.id_ >= 1 && country.id_ <= 5) {
					AppData.DrawTextLayout(g, LT(apdat_.countries_[country.id_].name_), 127, rowY - 1, 60, 14, nameColor, 12, 34);
				}
				// The country row is touchable only while auto tour is on.
				if (autoTour_) {
					surface.GameView.AddTouch(g, 3, 107, rowY + 3, 60, 5, 0x020000 | selectCountry);
				}
				rowY += 35;
				g.SetColor(Graphics.GetColorOfRGB(150, 150, 255));
				if (select_ == selectOk) {
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
				}
				g.FillRect(90, rowY - 1, 60, 14);
				AppData.DrawTextLayout(g, LT("设定"), 90, rowY - 1, 60, 14, Graphics.GetColorOfRGB(255, 255, 255), 12, 34);
				surface.GameView.AddTouch(g, 3, 100, rowY + 3, 40, 5, 0x020000 | selectOk);
			} else {
				// その他はメッセージ窓
				int offsetY = (GameForm.VIEW_H - 240) / 2;
				apdat_.DrawWindow(g, 192, 132, offsetY, LT("消息"));
				apdat_.DrawBox(g, 32, 81 + offsetY, 207, 158 + offsetY);
				// Only this fallback checks textLay_ for null before drawing it.
				if (textLay_ != null) {
					textLay_.Draw(g, text_x_, text_y_ + offsetY);
				}
			}

			// The origin is reset after every branch that falls through; the early returns above
			// skip this.
			g.SetOrigin(0, 0);
			// タッチ無効時間中はタッチ情報を破棄
			if (touchInvalidTime_ != 0L && JSystem.CurrentTimeMillis() - touchInvalidTime_ < 500L) {
				// Within 500 ms of touchInvalidTime_, every touch area registered this frame is
				// thrown away; 0 turns this off. Set at t, a draw at t + 300 clears touches, a
				// draw at t + 500 keeps them.
				surface.GameView.GetInstance().ClearTouchComponent();
			}
		}
	}
}
