/*
 * Provides a debug screen of selectable rows that edit save data (money, material stocks, found
 * flags) and preview tutorials, talk forms, news, popup messages and speech bubbles. Init moves
 * the live tutorial state aside and clears it, Update applies the key input for the selected row,
 * Draw renders the visible rows with their touch areas, and Finish puts the saved tutorial state
 * back, so Init and Finish must bracket the form's life. A second state, entered through
 * ChangeState, shows three bubble-preview rows with their own selection. Touch input reads and
 * writes the selection and scroll fields through GetTouchValue and SetTouchValue.
 */
namespace form
{
	using main;
	using surface;
	using kairo.unity.ui;
	using kairo.unity.util;
	using java.util;
	using TouchOption = kairo.unity.surface.TouchOption;

	public class DebugForm : MyFormBase
	{
		private AppData apdat_;
		private Canvas canvas_;

		private FormManager formMan_;

		private const int STATE_MAIN     = 0;
		private const int STATE_FUKIDASHI = 1;
		/// <summary>
		/// Either STATE_MAIN or STATE_FUKIDASHI; Update and Draw each branch on it.
		/// </summary>
		private int state_;

		// ステータス☆
		private const int DEBUG_MONEY    =  0;
		private const int DEBUG_BUILD    =  1;
		private const int DEBUG_COMMODITY=  2;
		private const int DEBUG_SHIP     =  3;
		private const int DEBUG_MATERIAL_FOOD =  4;
		private const int DEBUG_MATERIAL_FUR  =  5;
		private const int DEBUG_MATERIAL_WOOD =  6;
		private const int DEBUG_MATERIAL_ORE  =  7;
		private const int DEBUG_MATERIAL_FUEL =  8;
		private const int DEBUG_LABORATORY_OK =  9;
		private const int DEBUG_MAKED_SEACHART = 10;
		private const int DEBUG_ED_START       = 11;
		private const int DEBUG_TUTORIAL       = 12;
		private const int DEBUG_FUKIDASHI      = 13;
		private const int DEBUG_TALK           = 14;
		private const int DEBUG_NEWS           = 15;
		private const int DEBUG_POPUP          = 16;
		/// <summary>
		/// The DEBUG_ values above are row indices into the array GetText returns, and DEBUG_END
		/// equals its length of 17.
		/// </summary>
		private const int DEBUG_END            = 17;

		/// <summary>
		/// Row indices of the bubble-preview state, compared against select2_.
		/// </summary>
		private const int DEBUG_FUKIDASHI_NORMAL  = 0;
		private const int DEBUG_FUKIDASHI_COUNTRY = 1;
		private const int DEBUG_FUKIDASHI_BACK    = 2;

		/// <summary>
		/// Row selected in the main list, kept in 0 to 16 by the wrapping in Update; touch handling
		/// reads and writes it under type 131072.
		/// </summary>
		private int select_;
		/// <summary>
		/// Row selected in the bubble state, kept in 0 to 2.
		/// </summary>
		private int select2_;
		private int fukiIndex_ = 0;
		/// <summary>
		/// Starts at 1 because the country cycling in Update keeps this value between 1 and
		/// FUKIDASHICOUNTRYTEXT.Length - 1.
		/// </summary>
		private int fukiCountryIndex_ = 1;
		private bool fukiCountryStrFlg_ = false;

		/// <summary>
		/// Created and loaded by ChangeState on first entry into the bubble state and disposed in
		/// Finish; Draw in that state reads its image, so it must be loaded first.
		/// </summary>
		private ResourceManager resDebugBattleImg_;

		// チュートリアル⇒ダイアログ☆
		private int tutoNum_;
		/// <summary>
		/// Wrapped modulo tutoNum_, which Init sets to the number of tutorials with a non-empty
		/// explain_.
		/// </summary>
		private int tutoIndex_;

		// チュートリアル⇒ポップアップ☆
		private Vector backupTutorials_ = new Vector();

		/// <summary>
		/// Each tutorial's end flag as it was before Init cleared it, written back in Finish.
		/// </summary>
		private bool[] backupEndTutorials_;

		private int popupIndex_;

		// 喋る人☆
		private int talkIndex_;

		// ニュース☆
		private int newsIndex_;

		/// <summary>
		/// Index of the first row shown in the main list.
		/// </summary>
		private int scrollValue_;

		/// <summary>
		/// Templates previewed through the popup row; the &lt;n&gt; markers and co tags are passed
		/// through Language.LT unchanged.
		/// </summary>
		private string[] POPUPMESSAGES = {
			"扣掉了维持费 <0>Ｇ",                  // 0
			"向<0>订了<1><2>个",                   // 1
			"可生产的商品增加了",                          // 2
			"『<0>』出现了",                        // 3
			"消灭了『<0>』",                        // 4
			"『<0>』沉没了",                             // 5
			"垃圾被回收了",                       // 6
			"<0>出发去<1>",                     // 7
			"<0>向着<1>出击",                   // 8
			"『<0>』回港了",                       // 9
			"<0>的<1>到达",                               // 10
			"『<0>』的研究完成了",                 // 11
			"『<co=000080><0></co>』可以研究了",   // 12
			"『<co=800000><0></co>』可以生产了",   // 13
			"『<co=008000><0></co>』可以建造了",   // 14
			"『<co=800080><0></co>』可以购买了",   // 15
			"得到了<0>Ｇ",                     // 16
		};

		/**
		 * コンストラクタ.
		 */
		internal DebugForm() : base(5)
		{
		}

		public override string ToString()
		{
			return "DebugForm";
		}

		/// <summary>
		/// Builds the label and value pairs for the 17 main rows in DEBUG_ order; Update uses the
		/// array length for wrapping and scrolling and Draw renders it, so the row order must stay
		/// in step with the DEBUG_ constants.
		/// </summary>
		internal string[][] GetText()
		{
			game.MapChip chip = apdat_.port_.GetChip(52);

			if (chip == null)
			{
				chip = apdat_.port_.GetChip(53);
			}

			if (chip == null)
			{
				chip = apdat_.port_.GetChip(54);
			}

			string[][] str = {
				new string[] {"资金", AppData.CommaSeparate(apdat_.save_.lngs[0]) + " Ｇ"},
				new string[] {"建築 AllOn", "执行"},
				new string[] {"商品 AllOn", "执行"},
				new string[] {"船舶 AllOn", "执行"},
				new string[] {"材料『食材』", "" + apdat_.GetStock(0)},
				new string[] {"材料『毛皮』", "" + apdat_.GetStock(1)},
				new string[] {"材料『木材』", "" + apdat_.GetStock(2)},
				new string[] {"材料『矿石』", "" + apdat_.GetStock(3)},
				new string[] {"材料『石油』", "" + apdat_.GetStock(4)},
				new string[] {"研究菜单", "执行"},
				new string[] {"开发『海图』", "执行"},
				new string[] {"游戏通关", "执行"},
				new string[] {"显示教程", "" + (tutoIndex_ + 1) + "/" + tutoNum_},
				new string[] {"LTﾁｪｯｸ ﾌｷﾀﾞｼ", "移动至确认页面"},
				new string[] {"LTﾁｪｯｸ 会話", "" + (talkIndex_ + 1) + "/" + AppData.TALK_MESSAGE.Length},
				new string[] {"LTﾁｪｯｸ ﾆｭｰｽ", "" + (newsIndex_ + 1) + "/" + apdat_.newsTitles_.Length},
				new string[] {"LTﾁｪｯｸ ﾎﾟｯﾌﾟｱｯﾌﾟ", "" + (popupIndex_ + 1) + "/" + POPUPMESSAGES.Length},
			};

			return str;
		}

		// ==========================================================================
		/**
		 * initialize this form.
		 * @param   none
		 * @return  if all success, return true. if otherwise, return false.
		 */
		public override bool Init()
		{
			base.Init();

			apdat_  = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);

			state_ = STATE_MAIN;
			resDebugBattleImg_ = null;

			// Counts only tutorials that have explanation text; this count bounds tutoIndex_ and
			// is shown as the total in the tutorial row.
			for (int i = 0; i < apdat_.tutorials_.Length; i++)
			{
				if (apdat_.tutorials_[i].explain_.Length > 0)
				{
					tutoNum_++;
				}
			}

			// Moves the live popup tutorial queue aside: each entry is copied with a new int array
			// of its first three values, then the live queue is cleared so previews start from an
			// empty queue; Finish rebuilds the queue from this copy.
			for (int i = 0; i < apdat_.popupTutorials_.Size(); i++)
			{
				object[] obj = (object[])apdat_.popupTutorials_.ElementAt(i);
				backupTutorials_.AddElement(new object[] {
					obj[0], new int[] {((int[])obj[1])[0], ((int[])obj[1])[1], ((int[])obj[1])[2]}, true
				});
			}
			apdat_.popupTutorials_.Clear();

			// Saves and clears every end flag so each tutorial can be shown again while this form
			// is open.
			backupEndTutorials_ = new bool[apdat_.tutorials_.Length];
			for (int i = 0; i < apdat_.tutorials_.Length; i++)
			{
				backupEndTutorials_[i] = apdat_.tutorials_[i].end;
				apdat_.tutorials_[i].end = false;
			}

			return true;
		}

		// ==========================================================================
		/**
		 * update this form.
		 * @param   none
		 * @return  if all success, return true. if otherwise, return false.
		 */
		public override bool Update()
		{
			base.Update();

			// Checked before any state handling, so the return soft label pops the form from
			// either state.
			if (apdat_.IsPushSoftLabel(3))
			{
				// リターン
				return formMan_.Pop();
			}

			if (state_ == STATE_MAIN)
			{
				apdat_.UpdatePopupMessage();

				string[][] str = GetText();
				// Keeps the selection inside the window: with max 10, selecting row 12 while
				// scrollValue_ is 0 sets scrollValue_ to 12 - 9 = 3, showing rows 3 to 12.
				int max = GetScrollShowMax();
				if (select_ >= scrollValue_ + max)
				{
					scrollValue_ = select_ - (max - 1);
				}
				if (select_ < scrollValue_)
				{
					scrollValue_ = select_;
				}
				// Pulls the window back so it never runs past the last row; with 17 rows and max
				// 10, scrollValue_ ends at most 7.
				while (scrollValue_ > 0 && str.Length < scrollValue_ + max)
				{
					scrollValue_--;
				}

				game.MapChip chip = apdat_.port_.GetChip(52);
				if (chip == null)
				{
					chip = apdat_.port_.GetChip(53);
				}
				if (chip == null)
				{
					chip = apdat_.port_.GetChip(54);
				}

				int rowCount = str.Length;

				if (canvas_.CheckKeyRepeat(131072))
				{
					// Adding rowCount before % keeps the result non-negative, so moving up from row 0
					// goes to the last row.
					select_ = (select_ - 1 + rowCount) % rowCount;
				}
				// Adding rowCount does not change this result; moving down from row 16 gives 17 %
				// 17 = 0, the first row.
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1 + rowCount) % rowCount;
				}
				if (select_ == DEBUG_MONEY)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						// Money moves in steps of 1000, and ClampMin stops it at 0 rather than
						// letting it go negative.
						apdat_.save_.lngs[0] = AppData.ClampMin(apdat_.save_.lngs[0] - 1000L, 0L);
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						apdat_.save_.lngs[0] += 1000;
					}
				}
				if (select_ == DEBUG_BUILD
					&& canvas_.CheckKeyRepeat(1048576))
				{
					// Every terminal is marked found, but a chip model only when bit 16384 is set
					// in its flag_.
					for (int i = 0; i < apdat_.findTerminals_.Length; i++)
					{
						apdat_.findTerminals_[i] = true;
					}
					for (int i = 0; i < apdat_.chipModels_.Length; i++)
					{
						if (BitUtil.Check(apdat_.chipModels_[i].flag_, 16384))
						{
							apdat_.findChipModels_[i] = true;
						}
					}
				}
				if (select_ == DEBUG_COMMODITY
					&& canvas_.CheckKeyRepeat(1048576))
				{
					// Starts at 5 because indices 0 to 4 of findItems_ are the material items the
					// material rows mark; of the rest, only items whose type_ is 2 are marked.
					for (int i = 5; i < apdat_.findItems_.Length; i++)
					{
						if (apdat_.items_[i].type_ == 2)
						{
							apdat_.findItems_[i] = true;
						}
					}
				}
				if (select_ == DEBUG_SHIP
					&& canvas_.CheckKeyRepeat(1048576))
				{
					// Only ship indices 6 to 9 are marked found; the others are left as they are.
					for (int i = 0; i < apdat_.findShips_.Length; i++)
					{
						if (i == 6
							|| i == 7
							|| i == 8
							|| i == 9)
						{
							apdat_.findShips_[i] = true;
						}
					}
				}
				if (DEBUG_MATERIAL_FOOD <= select_ && select_ <= DEBUG_MATERIAL_FUEL)
				{
					// Rows 4 to 8 map to stock slots 0 to 4; for example the ore row, 7, gives
					// slot 3.
					int index = select_ - DEBUG_MATERIAL_FOOD;
					int stok = apdat_.GetStock(index);
					if (canvas_.CheckKeyRepeat(65536))
					{
						stok = AppData.ClampMin(stok - 1, 0);
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						stok = stok + 1;
					}
					// Writes only when a key changed the value, and marks the matching material
					// item found the first time its stock is edited.
					if (stok != apdat_.GetStock(index))
					{
						apdat_.materialStocks_[index] = stok;
						if (!apdat_.findItems_[index])
						{
							apdat_.SetFindItem(index);
						}
					}
				}
				if (select_ == DEBUG_LABORATORY_OK 
					&& canvas_.CheckKeyRepeat(1048576))
				{
					apdat_.SetFindItem(apdat_.GetItemId(17));
					apdat_.ExecEvent(7, null);
				}
				if (select_ == DEBUG_MAKED_SEACHART
					&& canvas_.CheckKeyRepeat(1048576))
				{
					apdat_.SetFindItem(apdat_.GetItemId(18), true, true);
				}
				if (select_ == DEBUG_ED_START
					&& canvas_.CheckKeyRepeat(1048576))
				{
					// The form pops itself before firing event 0 with the saved string; Update
					// does not return here and carries on to the end of the frame.
					formMan_.Pop();
					apdat_.ExecEvent(0, apdat_.save_.strs[0]);
				}
				if (select_ == DEBUG_TUTORIAL)
				{
					apdat_.UpdateTutorial(true);
					if (canvas_.CheckKeyRepeat(65536))
					{
						tutoIndex_ = (tutoIndex_ - 1 + tutoNum_) % tutoNum_;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						tutoIndex_ = (tutoIndex_ + 1 + tutoNum_) % tutoNum_;
					}
					if (canvas_.CheckKeyRepeat(1048576))
					{
						// Toggles the preview: the loop runs from the end, so index ends at the
						// earliest queued entry whose second int equals tutoIndex_, and only that
						// entry is removed; with no match the tutorial is queued instead.
						bool exists = false;
						int index = 0;
						for (int i = apdat_.popupTutorials_.Size() - 1; i >= 0; i--)
						{
							object[] obj = (object[])apdat_.popupTutorials_.ElementAt(i);
							if (tutoIndex_ == ((int[])obj[1])[1])
							{
								index = i;
								exists = true;
							}
						}
						if (exists)
						{
							apdat_.popupTutorials_.RemoveElementAt(index);
						}else{
							apdat_.AddTutorial(tutoIndex_, apdat_.tutorials_[tutoIndex_].explain_);
						}
					}
				}
				if (select_ == DEBUG_FUKIDASHI
					&& canvas_.CheckKeyPulse(1048576))
				{
					// Going through ChangeState also loads the battle image that Draw needs in the
					// bubble state.
					ChangeState(STATE_FUKIDASHI);
				}
				if (select_ == DEBUG_TALK)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						talkIndex_ = (talkIndex_ - 1 + AppData.TALK_MESSAGE.Length) % AppData.TALK_MESSAGE.Length;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						talkIndex_ = (talkIndex_ + 1 + AppData.TALK_MESSAGE.Length) % AppData.TALK_MESSAGE.Length;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Returns at once with the result of pushing the talk form, so no later
						// rows are handled this frame.
						return Push(SubForm.MakeTalkForm(talkIndex_, string.Empty));
					}
				}
				if (select_ == DEBUG_NEWS)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						newsIndex_ = (newsIndex_ - 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						newsIndex_ = (newsIndex_ + 1 + apdat_.newsTitles_.Length) % apdat_.newsTitles_.Length;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						// The dialog is pushed after the news form.
						FormManager man = FormManager.GetInstance();
						man.Push(SubForm.MakeNews(newsIndex_, null));
						man.Push(SubForm.MakeDialog(Language.LT("集装箱时代的最新刊" + '\n' + "发售了")));
					}
				}
				if (select_ == DEBUG_POPUP)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						popupIndex_ = (popupIndex_ - 1 + POPUPMESSAGES.Length) % POPUPMESSAGES.Length;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						popupIndex_ = (popupIndex_ + 1 + POPUPMESSAGES.Length) % POPUPMESSAGES.Length;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						// Clears earlier messages so only the chosen template is shown.
						apdat_.ClearPopupMessages();
						apdat_.AddPopupMessage(2, Language.LT(POPUPMESSAGES[popupIndex_]));
					}
				}
			}
			else if (state_ == STATE_FUKIDASHI)
			{
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Three rows, normal, country and back, wrapping in both directions.
					select2_ = (select2_ - 1 + 3) % 3;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select2_ = (select2_ + 1) % 3;
				}
				if (select2_ == DEBUG_FUKIDASHI_NORMAL)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						fukiIndex_ = (fukiIndex_ - 1 + AppData.FUKIDASHITEXT.Length) % AppData.FUKIDASHITEXT.Length;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						fukiIndex_ = (fukiIndex_ + 1 + AppData.FUKIDASHITEXT.Length) % AppData.FUKIDASHITEXT.Length;
					}
				}
				if (select2_ == DEBUG_FUKIDASHI_COUNTRY)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						// Keeps the value in 1 to Length - 1 and never 0; with Length 5 it runs 1
						// to 4, going down from 1 gives 4 and going up from 4 gives 1.
						fukiCountryIndex_ = (fukiCountryIndex_ == 1) ? AppData.FUKIDASHICOUNTRYTEXT.Length - 1 : fukiCountryIndex_ - 1;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						fukiCountryIndex_ = (fukiCountryIndex_ >= AppData.FUKIDASHICOUNTRYTEXT.Length - 1) ? 1 : fukiCountryIndex_ + 1;
					}
					if (canvas_.CheckKeyRepeat(1048576))
					{
						// Switches which of two suffix strings Draw passes to the country bubble.
						fukiCountryStrFlg_ = !fukiCountryStrFlg_;
					}
				}
				if (select2_ == DEBUG_FUKIDASHI_BACK
					&& canvas_.CheckKeyRepeat(1048576))
				{
					ChangeState(STATE_MAIN);
				}
			}

			return true;
		}


		// ==========================================================================
		/**
		 * draw this form.
		 */
		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// 塗りつぶす☆
			g.SetColor(Graphics.GetColorOfRGB(0x00, 0x00, 0x00));
			// Fills a 240-pixel-wide area down to VIEW_Y + VIEW_H with black before drawing the
			// rows.
			g.FillRect(0, 0, 240, GameForm.VIEW_Y + GameForm.VIEW_H);
			
			string[][] str = GetText();

			if (state_ == STATE_MAIN)
			{
				int max = GetScrollShowMax();

				// Draws only the window starting at scrollValue_; rows are 14 pixels apart
				// starting at y 24, with the highlight one pixel higher.
				for (int i = 0; i < max; i++)
				{
					int idx = scrollValue_ + i;
					if (idx < str.Length)
					{
						int y = 24 + i * 14;
						// 選択カーソル
						if (idx == select_)
						{
							g.SetColor(Graphics.GetColorOfRGB(0x80, 0x80, 0xFF));
							g.FillRect(20, 24 + i * 14 - 1, 200, 14);
						}

						g.SetColor(0xFF, 0xFF, 0xFF);
						g.DrawString(str[idx][0], 20, y);
						g.DrawString(str[idx][1], 130, y);
						if (select_ == idx)
						{
							g.DrawString("○", 5, y);
						}

						if (select_ == DEBUG_TUTORIAL)
						{
							apdat_.DrawTutorial(g, GameForm.VIEW_Y - 20,
								GameForm.VIEW_X, GameForm.VIEW_Y,
								GameForm.VIEW_W, GameForm.VIEW_H);
						}
						if (select_ == DEBUG_POPUP)
						{
							apdat_.DrawPopupMessage(g, GameForm.VIEW_Y + GameForm.VIEW_H,
								GameForm.VIEW_X, GameForm.VIEW_Y,
								GameForm.VIEW_W, GameForm.VIEW_H);
						}
						if (idx == select_)
						{
							// Adjustable rows get a pair of touch arrows; the money and material
							// rows place them at x 120 and 210, the index rows at 120 and 165.
							if (select_ == DEBUG_MONEY || (DEBUG_MATERIAL_FOOD <= select_ && select_ <= DEBUG_MATERIAL_FUEL))
							{
								GameView.AddTouch(g, 18, 120, y + 5, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(5, 25, -5, -5));
								GameView.AddTouch(g, 18, 210, y + 5, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(25, -5, -5, -5));
							}
							else if (
								select_ == DEBUG_TUTORIAL || select_ == DEBUG_TALK || select_ == DEBUG_NEWS || select_ == DEBUG_POPUP)
							{
								GameView.AddTouch(g, 18, 120, y + 5, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(-5, -10 , -5, -5));
								GameView.AddTouch(g, 18, 165, y + 5, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(-10, -5 , -5, -5));
							}
						}

						// Each visible row registers a touch area whose value is 131072 combined
						// with the row index; GetTouchValue and SetTouchValue mask off the low 16
						// bits to reach select_.
						GameView.AddTouch(g, 11,
							0, y - 1, view_.GetGameWidth(), 14, 131072 | idx, TouchOption.Create(18));
					}
				}
				// スクロールバー
				GameView.AddTouch(g, 12,
					view_.GetGameWidth() - 8, 25, 3,
					view_.GetGameHeight() - 42, 262144, TouchOption.Create(new int[] { str.Length, max, 131072 }));
			}

			if (state_ == STATE_FUKIDASHI)
			{
				// Rows here are 25 pixels apart, and the country value is shown out of Length - 1
				// to match its range starting at 1.
				string[][] tst = new string[][] {
					new string[] {"普通" , "" + (fukiIndex_ + 1) + "/" + AppData.FUKIDASHITEXT.Length},
					new string[] {"国家" , "" + fukiCountryIndex_+ "/" + (AppData.FUKIDASHICOUNTRYTEXT.Length - 1)},
					new string[] {"返回" , ""},
				};
				for (int i = 0; i < tst.Length; i++)
				{
					int tate = 25;
					// 選択カーソル
					if (i == select2_)
					{
						g.SetColor(Graphics.GetColorOfRGB(0x80, 0x80, 0xFF));
						// The back row gets a highlight tate (25) pixels wide instead of 72.
						if (select2_ == DEBUG_FUKIDASHI_BACK)
						{
							g.FillRect(20, 24 + i * tate - 1, tate, 14);
						}else{
							g.FillRect(20, 24 + i * tate - 1, 72, 14);
						}
					}
					g.SetColor(Graphics.GetColorOfRGB(0xFF, 0xFF, 0xFF));
					g.DrawString(tst[i][0], 20, 24 + i * tate);
					g.DrawString(tst[i][1], 20 + 50, 24 + i * tate);
					if(select2_ == i)
					{
						g.DrawString("○", 5, 24 + i * tate);
					}
					if (i == DEBUG_FUKIDASHI_NORMAL)
					{
						apdat_.DrawFukidashi(g, 170, 16 + (i + 1) * tate, fukiIndex_);
					}
					else if (i == DEBUG_FUKIDASHI_COUNTRY)
					{
						apdat_.DrawFukidashiCountry(g, 170, 16 + (i + 1) * tate, fukiCountryIndex_, 0, (fukiCountryStrFlg_) ? LT("个") : LT("人"));
					}
					// Each bubble row's touch value is 917504 combined with its index, resolved to
					// select2_ in GetTouchValue and SetTouchValue.
					GameView.AddTouch(g, 0x03, 20, 25 + i * tate, 220, 16, 917504 | i);

					if(i == select2_)
					{
						if (select2_ == DEBUG_FUKIDASHI_NORMAL || select2_ == DEBUG_FUKIDASHI_COUNTRY)
						{
							GameView.AddTouch(g, 18, 60, 25 + i * tate + 5, apdat_.resCom_.seb[9], 3, 16, TouchOption.Create().Margin(5, 35, -5, -5));
							GameView.AddTouch(g, 18, 95, 25 + i * tate + 5, apdat_.resCom_.seb[9], 1, 18, TouchOption.Create().Margin(35, -5, -5, -5));
						}
					}

				}


				// Preview box 229 wide and 50 high, starting 185 below MAPVIEW_Y, anchored 6
				// pixels above its bottom edge; with x 5 the centre is 5 + 114 = 119.
				int x = 5;
				int y = apdat_.MAPVIEW_Y + 185;
				int w = 229;
				int h = 50;

				int centerX = x + w / 2;
				int centerY = y + h - 6;

				int[] ptn = null;
				// Frame data from sprite 23 supplies the offset in ptn[6] and ptn[7] used for both
				// the frame and its text; the image is resDebugBattleImg_, which ChangeState must
				// already have loaded.
				ptn = apdat_.resBattleSeb_.seb[23].GetSprite(0, 3);
				apdat_.resBattleSeb_.seb[14].DrawFrame(g, (float)(centerX + ptn[6]), (float)(centerY + ptn[7]), resDebugBattleImg_.img, 15, -1);
				AppData.DrawTextLayout(g, Language.LT("开炮！"), centerX + ptn[6] - 20 - 2,
				centerY + ptn[7] - 25, 24, 7, Graphics.GetColorOfRGB(0, 0, 0), 7, 34);

				apdat_.frmGame_.resPort_.seb[10].Draw(g, 170, 120, apdat_.frmGame_.resPort_.img, -1);

				AppData.DrawTextLayout(g, LT("预计拆毁地"), 150, 110, 60, 20,
				Graphics.GetColorOfRGB(0xFF, 0xFF, 200), 10, 32);
			}
		}

		// ==========================================================================
		/**
		 * This form is pushed.
		 * @param   none
		 * @return  if all success, return true. if otherwise, return false.
		 */
		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		// ==========================================================================
		/**
		 * This form is removed.
		 * @param   none
		 * @return  none
		 */
		public override bool Finish()
		{
			// Drops anything queued while debugging and rebuilds the queue from the copies saved
			// in Init, again copying each int array.
			apdat_.popupTutorials_.Clear();
			for (int i = 0; i < backupTutorials_.Size(); i++)
			{
				object[] obj = (object[])backupTutorials_.ElementAt(i);
				apdat_.popupTutorials_.AddElement(new object[] {
					obj[0], new int[] {((int[])obj[1])[0], ((int[])obj[1])[1], ((int[])obj[1])[2]}, true
				});
			}

			// Restores the end flags saved in Init, one per tutorial.
			for (int i = 0; i < apdat_.tutorials_.Length; i++)
			{
				apdat_.tutorials_[i].end = backupEndTutorials_[i];
			}

			if (resDebugBattleImg_ != null)
			{
				resDebugBattleImg_.Dispose();
			}
			resDebugBattleImg_ = null;

			base.Finish();
			return true;
		}

		// ==========================================================================
		/**
		 * get Hashcode.
		 * @param   none
		 * @return  hash code.
		 */
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		// ==========================================================================
		//■以下privateメソッド■//
		// ==========================================================================

		private int GetScrollShowMax()
		{
			// Number of 14-pixel rows that fit below the 24-pixel top offset, less 6 and plus 2; a
			// height of 320 gives (320 - 28) / 14 = 20.
			return (view_.GetGameHeight() - 24 - 6 + 2) / 14;
		}

		// ==========================================================================
		// 状態の変更
		// ==========================================================================
		private void ChangeState(int state)
		{
			state_ = state;
			// Every state change resets the bubble selection to the first row.
			select2_ = DEBUG_FUKIDASHI_NORMAL;

			if (state_ == STATE_FUKIDASHI)
			{
				// The resource is created and loaded only once and kept until Finish disposes it.
				if (resDebugBattleImg_ == null)
				{
					resDebugBattleImg_ = new ResourceManager("img.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					resDebugBattleImg_.Load(kairo.unity.io.RecordStore.ReadRecord(1, 12), 3);
				}
			}
		}

		// ==========================================================================
		// TouchView
		// ==========================================================================

		/**
		 * タッチで使用する値を取得したい時に呼ばれる関数.
		 * @param   輸送する値のアレなIｄ
		 * @param   オプションの数値
		 * @return  値
		 */
		public override int GetTouchValue(int type, int index)
		{
			// Keeps only the upper 16 bits, dropping the row index that Draw puts in the low bits;
			// 131072 | 5 becomes 131072.
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
				case 131072:
					return select_;

				case 917504:
					return select2_;

				case 262144:
					return scrollValue_;

				default:
					return base.GetTouchValue(type, index);
			}
		}

		/**
		 * タッチの値を復元するために呼ばれる.
		 * 指定されたＩｄの値を指定された値で復元してください。
		 * @param   輸送する値のアレなＩｄ
		 * @param   値
		 * @return  none
		 */
		public override void SetTouchValue(int type, int value)
		{
			// Uses the same masking as GetTouchValue, so each touch type writes back to the field
			// it was read from; other types go to the base form.
			type = (int)(type & 0xFFFF0000);
			switch (type)
			{
				case 131072:
					select_ = value;
					break;

				case 917504:
					select2_ = value;
					break;

				case 262144:
					scrollValue_ = value;
					break;

				default:
					base.SetTouchValue(type, value);
					break;
			}
		}
	}
}
