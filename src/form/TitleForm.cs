/*
 * Runs a title screen. Init loads the title sprite set, applies sound volumes from system save
 * values, picks up to six flagged workers and enters the menu state; after that, Update handles
 * input and Draw both advances and renders a layered sprite animation with either the menu or the
 * save-slot list on top. state_ switches between a two-entry menu and a two-slot save picker, and
 * ChangeState keeps the soft labels in step with it. Pushed dialogs are held in dialog_, and the
 * first Update after one closes reads its result_ and clears it. Starting or continuing a game
 * replaces this form with the game form, and Finish releases the title resources.
 */
using System;
using java.lang;
using java.util;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common.cfg;
using kfw.panel;
using main;
using surface;
using kairo.unity.surface;
using system.form;
namespace form {
	public class TitleForm : MyFormBase {
		private AppData apdat_;
		private Canvas canvas_;
		private FormManager formMan_;
		/// <summary>
		/// Indices into resTitle_.seb; Draw uses them to pick each sprite layer.
		/// </summary>
		private static readonly int RESTITLE_SEB_BG = 0;
		private static readonly int RESTITLE_SEB_CHIMPAN = 1;
		private static readonly int RESTITLE_SEB_CLOUD1 = 2;
		private static readonly int RESTITLE_SEB_CLOUD2 = 3;
		private static readonly int RESTITLE_SEB_CONTAINER = 4;
		private static readonly int RESTITLE_SEB_ISLAND = 5;
		private static readonly int RESTITLE_SEB_MENU = 6;
		private static readonly int RESTITLE_SEB_QUAY = 7;
		private static readonly int RESTITLE_SEB_SEA = 8;
		private static readonly int RESTITLE_SEB_SHIP = 9;
		private static readonly int RESTITLE_SEB_TITLE = 10;
		private static readonly int RESTITLE_SEB_WORKER = 11;
		private static readonly int RESTITLE_SEB_YACHT = 12;
		private static readonly int RESTITLE_SEB_MENU2 = 13;
		private ResourceManager resTitle_;
		/// <summary>
		/// Worker ids drawn by the six DrawHuman calls in Draw; any entry not filled in Init stays
		/// 0.
		/// </summary>
		private int[] humanAry_ = new int[6];
		private static readonly int STATE_MENU = 0;
		private static readonly int STATE_SAVESLOT = 1;
		private int state_;
		/// <summary>
		/// Indexed by state_. Each pair gives two indices into AppData.softLabels_. The menu state
		/// gets 19 and 2, which are the labels Update polls there, and the save-slot state gets 0
		/// and 3, with 3 polled to go back.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]{new int[]{19, 2}, new int[]{0, 3}};
		private static readonly int MENU_GAMESTART = 0;
		private static readonly int MENU_RANKING = 1;
		private static readonly int MENU_END = 2;
		private int selMenu_;
		/// <summary>
		/// The dialog this form last pushed. In the menu, value1_ tags which prompt it was; in the
		/// save-slot state it holds the slot index.
		/// </summary>
		private SubForm dialog_;
		private int selectSave_;
		/// <summary>
		/// cameraX_, shipX_, yachtX_ and chimpanX_ are offsets that Draw eases toward 0 once per
		/// frame. Draw subtracts cameraX_ from most layers so the scene scrolls.
		/// </summary>
		private int cameraX_;
		private int shipX_;
		private int envFrame_;
		private int titleY_;
		private int yachtX_;
		private int chimpanX_;
		private int chimpanWave_;
		private bool playLoopBgm_;
		private int poundPressCnt_;
		/// <summary>
		/// Set by a long key hold in Update. It enables the send and re-download keys and the star
		/// marker in Draw.
		/// </summary>
		private bool sendOk_;
		public TitleForm():base(1) {
			// do nothing
		}
		public override string ToString() {
			return "TitleForm:" + state_;
		}
		public override bool Init() {
			base.Init();
			this.apdat_ = AppData.GetInstance();
			this.canvas_ = Canvas.GetInstance();
			this.formMan_ = FormManager.GetInstance();
			this.resTitle_ = new ResourceManager(default(string), default(string), default(string), default(string), default(string), default(string), default(string));
			// The title sprites and images must be loaded here before Draw indexes resTitle_.seb
			// and resTitle_.img.
			this.resTitle_.Load(RecordStore.ReadRecord(1, 1), 3);
			this.ChangeState(TitleForm.STATE_MENU);
			this.envFrame_ = 0;
			// Works out to game height + 20, so the title starts below the screen and slides up to
			// 70 in Draw. With a height of 240 it starts at 260.
			this.titleY_ = 260 + this.view_.GetGameHeight() - 240;
			this.shipX_ = 120;
			this.cameraX_ = this.shipX_ + 20;
			this.yachtX_ = -40;
			this.chimpanX_ = 40;
			this.selMenu_ = 0;
			SoundPlayer player = SoundPlayer.GetInstance();
			// Each stored level is scaled by 51, so a level of 5 gives 255. A level of 0 also
			// mutes that channel.
			player.SetVolume(0, this.apdat_.sysSave_.ints[4] * 51);
			player.SetMute(0, this.apdat_.sysSave_.ints[4] == 0);
			player.SetVolume(1, this.apdat_.sysSave_.ints[5] * 51);
			player.SetMute(1, this.apdat_.sysSave_.ints[5] == 0);
			this.playLoopBgm_ = false;
			this.apdat_.PlayBgm(0);
			// The map cursor's start position is taken from entries 6 and 7 of this sprite's
			// metadata.
			int[] meta = this.apdat_.resCom_.seb[13].GetSprite(0, 1);
			this.apdat_.mapModeCursorX_ = meta[6];
			this.apdat_.mapModeCursorY_ = meta[7];
			this.apdat_.SelectMapObject(default(MapObject));
			Vector workers = new Vector();
			// Collects every index whose flag value is exactly 1 as a candidate for humanAry_.
			for (int i = 0; i < this.apdat_.sysSave_.pros[1].ints.Length; i++) {
				if (this.apdat_.sysSave_.pros[1].ints[i] == 1) {
					workers.AddElement(new JInteger(i));
				}
			}
			if (!workers.IsEmpty()) {
				for (int j = 0; j < this.humanAry_.Length && !workers.IsEmpty(); j++) {
					// Picks up to six distinct workers by drawing a random index and removing it,
					// so no worker repeats. If fewer than six are flagged, the rest of the array
					// keeps its zeros.
					int index = AppData.Random(workers.Size());
					this.humanAry_[j] = ((JInteger)workers.ElementAt(index)).IntValue();
					workers.RemoveElementAt(index);
				}
			}
			this.poundPressCnt_ = 0;
			this.sendOk_ = false;
			Graphics.SetOutlineQuality(1);
			return true;
		}
		public override bool Update() {
			base.Update();
			// The looping track starts only after sound 0 reports state 3. playLoopBgm_ makes the
			// switch happen once.
			if (!this.playLoopBgm_ && this.apdat_.resSound_.sound[0].GetState() == 3) {
				SoundPlayer player = SoundPlayer.GetInstance();
				this.apdat_.PlayBgm(1);
				this.playLoopBgm_ = true;
			}
			if (this.canvas_.CheckKeyState(2048)) {
				this.poundPressCnt_++;
				// Holding key 2048 for more than 40 consecutive updates arms sendOk_; releasing it
				// resets the count, but sendOk_ stays set for the life of this form.
				if (this.poundPressCnt_ > 40) {
					this.sendOk_ = true;
				}
			}
			else {
				this.poundPressCnt_ = 0;
			}
			if (this.state_ == TitleForm.STATE_MENU) {
				// In developer builds this key clears bit 1 of ints[1], zeroes ints[2], wipes
				// record store 1, saves system data and restarts at the boot form. Errors are only
				// logged.
				if (Config.DEBUG_CMD_DEV && this.canvas_.CheckKeyPulse(2048)) {
					this.apdat_.sysSave_.ints[1] = BitUtil.Off(this.apdat_.sysSave_.ints[1], 1);
					this.apdat_.sysSave_.ints[2] = 0;
					RecordStore rs = default(RecordStore);
					try {
						rs = RecordStore.OpenRecordStore(1);
						rs.RemoveAllRecord();
						this.apdat_.SaveSystem();
					}
					catch (Exception e) {
						Log.Info(e);
					}
					finally {
						// The store is closed in finally so an exception between open and save
						// does not leave it open. Close errors are swallowed.
						if (rs != null)
							try {
									rs.CloseRecordStore();
							} catch (Exception ) {}
						rs = null;
					}
					return this.formMan_.ChangeCurrentForm(this.apdat_.frmBoot_, false);
				}
				this.apdat_.resCom_.seb[0].Frame();
				if (this.canvas_.CheckKeyRepeat(131072)) {
					// Adding the count before the modulo keeps the result non-negative, so 0 - 1
					// wraps to 1. Only two entries are reachable by keys.
					this.selMenu_ = (this.selMenu_ - 1 + 2) % 2;
				}
				if (this.canvas_.CheckKeyRepeat(524288)) {
					this.selMenu_ = (this.selMenu_ + 1 + 2) % 2;
				}
				if (this.dialog_ != null) {
					// result_ 0 on the exit prompt (value1_ 0) removes every form and returns that
					// call's result. Any other outcome just drops the dialog.
					if (this.dialog_.value1_ == 0 && this.dialog_.result_ == 0) {
						this.dialog_ = null;
						return this.formMan_.RemoveAllForms();
					}
					else if (this.dialog_.value1_ == 1 && this.dialog_.result_ == 0) {
						this.dialog_ = null;
						Canvas.OpenBrowser(Config.URL_SITE);
					}
					this.dialog_ = null;
				}
				if (this.apdat_.IsPushSoftLabel(2)) {
					this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("结束游戏"), MyFormBase.LT("是\t否"));
					this.dialog_.value1_ = 0;
					// Returns right away; the answer is handled in a later Update once the dialog
					// closes.
					return this.formMan_.Push(this.dialog_);
				}
				if (this.apdat_.IsPushSoftLabel(19)) {
					Canvas.OpenBrowser(Config.URL_SITE);
				}
				if (this.canvas_.CheckKeyPulse(1048576)) {
					// Game start only switches to the save-slot state, which is drawn next frame.
					// Ranking pushes a separate form over this one.
					if (this.selMenu_ == TitleForm.MENU_GAMESTART) {
						this.ChangeState(TitleForm.STATE_SAVESLOT);
					}
					else if (this.selMenu_ == TitleForm.MENU_RANKING) {
						return this.formMan_.Push(new RankForm());
					}
				}
				// Developer-only: downloads a save file over HTTP and writes it as record 1 +
				// currentSaveSlot_ in store 0, then reports success or failure in a dialog.
				if (Config.DEBUG_CMD_DEV && this.canvas_.CheckKeyPulse(1024)) {
					RecordStore rsSave = default(RecordStore);
					try {
						byte[] saveData = Http.Connect(AppData.URL + "save.bin", default(byte[]), false);
						rsSave = RecordStore.OpenRecordStore(0);
						rsSave.WriteRecord(1 + AppData.currentSaveSlot_, saveData);
						Dialog dlg = new Dialog(0, MyFormBase.LT("完毕"));
						dlg.SetText(MyFormBase.LT("存档覆盖完成"));
						dlg.Show();
					}
					catch (Exception e) {
						Dialog dlg = new Dialog(0, MyFormBase.LT("错误"));
						dlg.SetText(MyFormBase.LT("通信失败"));
						dlg.Show();
					}
					finally {
						if (rsSave != null)
							try {
									rsSave.CloseRecordStore();
							} catch (Exception ) {}
						rsSave = null;
					}
				}
			}
			else if (this.state_ == TitleForm.STATE_SAVESLOT) {
				this.apdat_.resCom_.seb[0].Frame();
				int cntSaveSlot = 2;
				if (this.canvas_.CheckKeyRepeat(131072)) {
					// Same wrap-around as the menu over cntSaveSlot entries; selecting up from
					// slot 0 lands on slot 1.
					this.selectSave_ = (this.selectSave_ - 1 + cntSaveSlot) % cntSaveSlot;
				}
				if (this.canvas_.CheckKeyRepeat(524288)) {
					this.selectSave_ = (this.selectSave_ + 1 + cntSaveSlot) % cntSaveSlot;
				}
				if (this.dialog_ != null) {
					// Results of the per-slot dialog: 0 continues the slot, 1 starts a new game in
					// it, and 2 clears it. A failed system save after clearing is ignored, so the
					// slot shows empty only until restart.
					if (this.dialog_.result_ == 0) {
						this.ContinueGame();
					}
					else if (this.dialog_.result_ == 1) {
						this.NewGame();
					}
					else if (this.dialog_.result_ == 2) {
						// A save date of -1 marks an empty slot.
						this.apdat_.sysSave_.ints[AppData.SYS_SLOT_DATE + this.selectSave_] = -1;
						try {
							this.apdat_.SaveSystem();
						}
						catch (Exception ) {}
					}
					this.dialog_ = null;
					return false;
				}
				if (this.canvas_.CheckKeyPulse(1048576)) {
					if (this.apdat_.sysSave_.ints[AppData.SYS_SLOT_DATE + this.selectSave_] != -1) {
						int addHeight = this.view_.GetGameHeight() - 240;
						// The dialog is placed beside the chosen slot. Slots are 40 pixels apart
						// in Draw; for slot 1 at height 240 the y is 140 + 40 + 0 = 180.
						this.dialog_ = new SubForm(33, 136, 140 + (this.selectSave_ * 40) + (addHeight / 4));
						this.dialog_.value1_ = this.selectSave_;
						return this.formMan_.Push(this.dialog_);
					}
					else {
						// An empty slot skips the dialog and goes straight to naming a new game.
						this.NewGame();
					}
					return false;
				}
				if (this.apdat_.IsPushSoftLabel(3)) {
					this.ChangeState(TitleForm.STATE_MENU);
				}
				else if (this.sendOk_) {
					// Only while sendOk_ is set does this key send the selected slot's data, after
					// making it the current slot.
					if (this.canvas_.CheckKeyPulse(1)) {
						AppData.currentSaveSlot_ = this.selectSave_;
						this.apdat_.SendSaveData(MyFormBase.LT("发送给玩家"));
					}
				}
			}
			// Checked in both states. Only when the confirm dialog's Show returns 4 does this run
			// the same reset as the developer key, and here a storage failure propagates out of
			// Update.
			if (this.sendOk_ && this.canvas_.CheckKeyPulse(1024)) {
				Dialog dlg = new Dialog(3, MyFormBase.LT("数据重新下载"));
				dlg.SetText(MyFormBase.LT("要重新下载数据吗？\n※存档不会消失"));
				if ((dlg.Show() == 4)) {
					this.apdat_.sysSave_.ints[1] = BitUtil.Off(this.apdat_.sysSave_.ints[1], 1);
					this.apdat_.sysSave_.ints[2] = 0;
					RecordStore rs = default(RecordStore);
					try {
						rs = RecordStore.OpenRecordStore(1);
						rs.RemoveAllRecord();
						this.apdat_.SaveSystem();
					}
					finally {
						if (rs != null)
							try {
									rs.CloseRecordStore();
							} catch (Exception ) {}
						rs = null;
					}
					return this.formMan_.ChangeCurrentForm(this.apdat_.frmBoot_, false);
				}
			}
			return true;
		}
		private void ContinueGame() {
			try {
				// Clears the soft labels before loading, so they do not linger over the game form.
				this.canvas_.SetSoftLabel(string.Empty, string.Empty, default(string), default(string));
				this.canvas_.UpdateSoftLabel();
				this.apdat_.LoadGame(this.selectSave_);
				// The country name is restored from the loaded save string 0, the same place
				// NewGame stores it.
				this.apdat_.countries_[0].name_ = this.apdat_.save_.strs[0];
				this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
			}
			catch (Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
				this.formMan_.Push(SubForm.MakeDialog(MyFormBase.LT("读取存档失败")));
				// On failure save_ is reset so no half-loaded save stays in AppData, and an error
				// dialog is shown over the title.
				this.apdat_.save_ = null;
			}
		}
		private void NewGame() {
			MainPanel main_panel = new MainPanel(MyFormBase.LT("国家名字"), MyFormBase.LT("微笑王国"));
			// The panel calls back with the entered name. A null name means the entry was
			// abandoned, and the title stays as it was.
			main_panel.Show(this.canvas_, delegate(string name) {
				if (name == null) {
					return;
				}
				try {
					this.apdat_.NewGame(this.selectSave_);
					this.apdat_.save_.strs[0] = name;
					this.apdat_.countries_[0].name_ = this.apdat_.save_.strs[0];
					this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, false);
				}
				catch (Exception e) {
					if (Config.PRINT) {
						Log.Info(e);
					}
					this.formMan_.Push(SubForm.MakeDialog(MyFormBase.LT("游戏开始失败")));
					this.apdat_.save_ = null;
				}
			});
		}
		public override void Draw(Graphics g) {
			base.Draw(g);
			// Draw advances the animation as well as rendering it, so the speed follows the draw
			// rate. The modulo keeps the counter from overflowing.
			this.envFrame_ = (this.envFrame_ + 1) % 2147483646;
			if (this.cameraX_ < 110) {
				// The title only starts to drop once the camera has scrolled below 110. Each step
				// is a fifth of the remaining distance to 70, capped to 1..10: from 260 it moves
				// 10, and near 72 it moves 1.
				this.titleY_ -= AppData.Clamp((this.titleY_ - 70) / 5, 1, 10);
			}
			if (this.titleY_ < 70) {
				this.titleY_ = 70;
			}
			// The ship eases in. From 120 it moves by 5 per frame; below 20, shipX_/10 falls under
			// 2, so it slows to 1 before stopping at 0.
			this.shipX_ -= AppData.Clamp(this.shipX_ / 10, 1, 5);
			if (this.shipX_ < 0) {
				this.shipX_ = 0;
			}
			// The camera speed follows the ship's remaining distance, so after the ship stops the
			// camera keeps creeping at 1 per frame until it reaches 0. It starts at 140 and passes
			// below 110 after seven frames.
			this.cameraX_ -= AppData.Clamp(this.shipX_ / 5, 1, 5);
			if (this.cameraX_ < 0) {
				this.cameraX_ = 0;
			}
			this.yachtX_ += 1;
			if (this.yachtX_ > 0) {
				this.yachtX_ = 0;
			}
			this.chimpanX_ -= 2;
			if (this.chimpanX_ < 0) {
				this.chimpanX_ = 0;
			}
			if (this.chimpanX_ == 0) {
				// Once the figure is in place it bobs, 10 degrees per frame.
				this.chimpanWave_ = (this.chimpanWave_ + 10) % 360;
			}
			// Extra screen height over 240. Most layers add it to their y, which keeps the scene
			// anchored to the bottom on taller screens.
			int addHeight = this.view_.GetGameHeight() - 240;
			int[] meta = this.resTitle_.seb[TitleForm.RESTITLE_SEB_BG].GetSprite(0, 0);
			// The background is stretched to full width and to the height minus 41 pixels.
			g.DrawScaledImage(this.resTitle_.img[meta[1]], 0f, 0f, this.view_.GetGameWidth(), this.view_.GetGameHeight() - 41, meta[2], meta[3], meta[4], meta[5]);
			// Each cloud layer is drawn twice, 240 apart, so the wrap at 240 tiles seamlessly.
			// This layer scrolls and follows the camera at half the rate of the other cloud layer.
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CLOUD2].Draw(g, this.envFrame_ / 2 % 240 - this.cameraX_ / 2, 199 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CLOUD2].Draw(g, this.envFrame_ / 2 % 240 - 240 - this.cameraX_ / 2, 199 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CLOUD1].Draw(g, this.envFrame_ % 240 - this.cameraX_, 132 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CLOUD1].Draw(g, this.envFrame_ % 240 - 240 - this.cameraX_, 132 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_TITLE].Draw(g, 120, this.titleY_, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_SEA].Draw(g, 0, addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_YACHT].Draw(g, 35 + this.yachtX_ - this.cameraX_, 206 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_ISLAND].Draw(g, 152 - this.cameraX_, 208 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_SHIP].Draw(g, 151 + this.shipX_ - this.cameraX_, 228 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_WORKER].Draw(g, 151 + this.shipX_ + 19 - this.cameraX_, 210 + addHeight, this.resTitle_.img, -1);
			// The wave angle in degrees is rescaled to a 4096-step circle, and the result is
			// scaled by 2/4097 for a small vertical bob.
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CHIMPAN].Draw(g, 212 + this.chimpanX_ - this.cameraX_, 239f + (float)(JMath.Sin(this.chimpanWave_ * 4096 / 360) * 2d / 4097d) + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_QUAY].Draw(g, - this.cameraX_, 240 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CONTAINER].Draw(g, 48 - this.cameraX_, 223 + addHeight, this.resTitle_.img, -1);
			this.resTitle_.seb[TitleForm.RESTITLE_SEB_CONTAINER].Draw(g, 48 - this.cameraX_, 232 + addHeight, this.resTitle_.img, -1);
			this.apdat_.DrawHuman(g, 4 - this.cameraX_, 211 + addHeight, this.humanAry_[0], 1, 0);
			this.apdat_.DrawHuman(g, 9 - this.cameraX_, 222 + addHeight, this.humanAry_[1], 1, 0);
			this.apdat_.DrawHuman(g, 16 - this.cameraX_, 230 + addHeight, this.humanAry_[2], 1, 0);
			this.apdat_.DrawHuman(g, 27 - this.cameraX_, 232 + addHeight, this.humanAry_[3], 1, 0);
			this.apdat_.DrawHuman(g, 40 - this.cameraX_, 232 + addHeight, this.humanAry_[4], 1, 0);
			this.apdat_.DrawHuman(g, 5 - this.cameraX_, 235 + addHeight, this.humanAry_[5], 1, 0);
			if (this.state_ == TitleForm.STATE_MENU) {
				Font backFont = g.GetFont(default(Font));
				string[] items = new string[]{MyFormBase.LT("开始"), MyFormBase.LT("最高分")};
				if (this.state_ == TitleForm.STATE_MENU) {
					// Menu buttons are 50 pixels apart, starting lower by a quarter of the extra
					// height.
					int top = 135 + addHeight / 4;
					int packet = 50;
					for (int i = 0; i < items.Length; i++) {
						if (i == this.selMenu_) {
							// Frame 0 for the selected button, frame 1 for the others.
							this.resTitle_.seb[TitleForm.RESTITLE_SEB_MENU2].DrawFrame(g, 40, top + packet * i, this.resTitle_.img, 0, -1);
						}
						else {
							this.resTitle_.seb[TitleForm.RESTITLE_SEB_MENU2].DrawFrame(g, 40, top + packet * i, this.resTitle_.img, 1, -1);
						}
						int color;
						if (i == this.selMenu_) {
							color = Graphics.GetColorOfRGB(255, 128, 128);
						}
						else {
							color = Graphics.GetColorOfRGB(128, 128, 255);
						}
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
						// The label is centered on x 120 using the current font's string width;
						// the selected entry is drawn in a different color.
						g.DrawStringBold(items[i], 120 - backFont.StringWidth(items[i]) / 2, top + packet * i + 18, color);
						if (this.state_ == TitleForm.STATE_MENU && i == this.selMenu_) {
							this.apdat_.resCom_.seb[0].Draw(g, 178, top + packet * i + 20, this.apdat_.resCom_.img, -1);
						}
						// Touch area values carry the menu tag 196608 with the item index, the layout
						// GetTouchValue takes apart, so a tap selects that menu entry.
						GameView.AddTouch(g, 0, 70, top + packet * i, 100, packet, 196608 | i);
					}
				}
				if (Config.DEBUG && !GamePad.GetInstance().hide_) {
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.DrawString(MyFormBase.LT("[#] 资源更新到最新！"), 2, this.view_.GetGameHeight() - 14);
				}
			}
			else if (this.state_ == TitleForm.STATE_SAVESLOT) {
				int addY = 40 + addHeight/ 4 ;
				Font backFont = g.GetFont(default(Font));
				this.apdat_.DrawWindow(g, 200, 124, addY, MyFormBase.LT("请选择存档"));
				// The slot box sits below the window header. Each slot then uses 20 + 16 + 4 = 40
				// pixels, which matches the dialog offsets in Update.
				int top = addY + 96 + 6 - 16;
				int left = 31;
				int width = 240 - left * 2 + 1;
				int height = 84;
				this.apdat_.DrawBox(g, left, top, left + width, top + height);
				top += 4;
				for (int i = 0; i < 2; i++) {
					// The cursor is hidden while another form, such as the slot dialog, is on top.
					if (this.selectSave_ == i && this.apdat_.IsTopForm(this)) {
						this.apdat_.resCom_.seb[1].Draw(g, left, top + 20, this.apdat_.resCom_.img, -1);
					}
					int date = this.apdat_.sysSave_.ints[AppData.SYS_SLOT_DATE + i];
					if (date == -1) {
						g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
						g.DrawString(MyFormBase.LT("没有存档"), left + 20, top + 12);
						// The same tag used in GetTouchValue (131072 with the slot index) lets a
						// tap select that slot.
						GameView.AddTouch(g, 3, left, top, width, 30, 131072 | i);
						top += 20;
					}
					else {
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(MyFormBase.LT("名字"), left + 10, top);
						string str = this.apdat_.sysSave_.strs[2 + i];
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(str, left + width - 10 - backFont.StringWidth(str), top);
						GameView.AddTouch(g, 3, left, top, width, 30, 131072 | i);
						top += 20;
						// The date packs zero-based year * 10000 + month * 100 + week, and each
						// part is shown plus one. For example, 20307 displays as year 3, month 4,
						// week 8.
						int year = date / 10000;
						int month = date % 10000 / 100;
						int week = date % 100;
						str = MyFormBase.LT("<0>年 <1>月 <2>周", StringUtil.FormatString(JString.ValueOf(year + 1), 2, ' ', false) + "\t" + StringUtil.FormatString(JString.ValueOf(month + 1), 2, ' ', false) + "\t" + StringUtil.FormatString(JString.ValueOf(week + 1), 2, ' ', false));
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(str, left + width - 10 - backFont.StringWidth(str), top);
						int ss = this.apdat_.GetSeason(month);
						// The season icon frame comes from the month through GetSeason.
						this.apdat_.resCom_.seb[15].DrawFrame(g, left + 10, top - 6, this.apdat_.resCom_.img, ss, -1);
					}
					top += 16;
					// A separator line is drawn only between the two slots.
					if (i == 0) {
						g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
						g.DrawLine(left + 3, top, left + width - 3, top, 1);
					}
					top += 4;
				}
			}
			if (this.sendOk_) {
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString(MyFormBase.LT("☆"), 2, 2);
			}
		}
		public override bool Resume() {
			base.Resume();
			return true;
		}
		public override bool Finish() {
			base.Finish();
			// Releases title resources when the form ends and nulls the field so they are not used
			// again.
			if (this.resTitle_ != null)
				this.resTitle_.Dispose();
			this.resTitle_ = default(ResourceManager);
			return true;
		}
		private void ChangeState(int state) {
			int[] soft = TitleForm.softLabels_[state];
			if (soft != null) {
				// The labels are set before state_ changes, so the soft labels already match the
				// new state.
				this.SetSoftLabel(AppData.softLabels_[soft[0]], AppData.softLabels_[soft[1]], default(string), default(string));
			}
			this.state_ = state;
		}
		public override int GetTouchValue(int type, int index) {
			// Keeps only the upper 16 bits, the tag part of the values passed to AddTouch, and
			// discards the item index in the low bits.
			type = (int) (type & 4294901760L);
			switch(type){
				case 196608:
					// Returns the current selection for the tagged list. Other tags are left to
					// the base form.
					return this.selMenu_;
				case 131072:
					return this.selectSave_;
				default:
					return base.GetTouchValue(type, index);
			}
		}
		public override void SetTouchValue(int type, int value) {
			type = (int) (type & 4294901760L);
			switch(type){
				case 196608:
					// Stores a selection for the menu or slot list; unknown tags go to the base
					// form.
					this.selMenu_ = value;
					break;
				case 131072:
					this.selectSave_ = value;
					break;
				default:
					base.SetTouchValue(type, value);
					break;
			}
		}
		public override bool OnTouchEvent(TouchEvent e) {
			// Touch events go first to LanguageForm and then to LoginForm. If either returns
			// false, this returns false without consulting the next.
			if (!LanguageForm.OnTouchEvent(e)) {
				return false;
			}
			if (!LoginForm.OnTouchEvent(e)) {
				return false;
			}
			return true;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
