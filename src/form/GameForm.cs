/*
 * Runs the port screen: it owns the game clock and, while it is the top form, advances the whole
 * simulation and reads input in one of four states (port view, build placement, demolition, sea
 * chart). Update checks that the current save is the one it started with (otherwise StartGame
 * resets cursor, camera and state), runs one or two Ticks, does per-frame effects, then dispatches
 * input by state. Tick runs the clock, whose week and month rollovers trigger events, enemy
 * spawns, auto-imports, auto-departures and upkeep. Touch events only record drags and pending
 * taps, and the next Update acts on them. Camera, cursor and VIEW_* fields are shared with the
 * drawing code in GameForm.Draw.cs.
 */
using cfg;
using game;
using java.util;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using surface;

namespace form
{
	/// <summary>
	/// The port screen (form id 2). BootForm fills its resource packs while loading.
	/// It keeps the game's clock and drives the simulation while it is the top form (a menu or a
	/// talk on top pauses the game), and it takes the player's input in four states: the port view
	/// (STATE_PORT), build placement (STATE_BUILD, entered by BuildMode), demolition (STATE_DESTRUCT,
	/// entered by DestructMode) and the sea chart (STATE_MAP, 2).
	/// Here: the fields, the life cycle, the simulation and the input; GameForm.Draw.cs draws.
	/// </summary>
	public partial class GameForm : MyFormBase
	{
		/** 港の表示範囲 (ゲーム座標); 画面の大きさが変わると更新 */
		public static int VIEW_X = 0;
		/// <summary>
		/// The VIEW_* fields are static and rewritten by UpdateViewRect every Init, Resume, Update
		/// and Draw, so other code reads the current layout through them.
		/// </summary>
		public static int VIEW_Y = 20;
		public static int VIEW_W = 240;
		public static int VIEW_H = 240;

		/** 港 (記録1-2) */
		public ResourceManager resPort_;
		/** ワーカー (記録1-10) */
		public ResourceManager resWorker_;
		/** カイロ君 (記録1-27) */
		public ResourceManager resKairokun_;
		/** バス (記録1-11) */
		public ResourceManager resBus_;
		/** 電車 (記録1-26) */
		public ResourceManager resTrack_;
		/** チップ (記録1-3) */
		public ResourceManager resChip_;
		/** 季節のチップ (sebId_ 100 以上; 記録1-4..7 を季節ごとに読む) */
		public ResourceManager resChipSeason_;
		/** 追加チップ (記録1-28): 建設中のチップ, フレーム = MapChip.GetBuildFrame() */
		public ResourceManager resOptChip_;
		/** 船 (記録1-15..23) */
		public ResourceManager[] resShips_ = new ResourceManager[9];

		/** 状態: 港 */
		public const int STATE_PORT = 0;
		/** 状態: 建設 (BuildMode) */
		public const int STATE_BUILD = 1;
		/** 状態: 海図 */
		public const int STATE_MAP = 2;
		/** 状態: 撤去 (DestructMode) */
		public const int STATE_DESTRUCT = 3;

		/** 状態: 2 = 海図 */
		public int state_;
		/** 建設の後の待ち (フレーム); 0 で次の建設を受け付ける */
		public int buildEffectWait_;

		// ===============
		//   時間
		// ===============
		/** 1 フレームで進む時間 (ゲームのミリ秒) */
		private const int TIME_STEP = 240000;
		/** 1 週 (ゲームのミリ秒) */
		private const int WEEK_TIME = 86400000;
		/// <summary>
		/// With TIME_STEP = 240,000 and WEEK_TIME = 86,400,000, a week takes 360 ticks (180 frames
		/// at double speed) and a month 1,440 ticks.
		/// </summary>
		private const int WEEKS_OF_MONTH = 4;
		private const int MONTHS_OF_YEAR = 12;
		/** 経営の年数: この年数が過ぎた最初の月に通関 (イベント 0) */
		private const int CLEAR_YEARS = 20;
		/** 新年のイベント (1 月だけの窓 1..1 は窓のない 0..0 と同じに読まれるので番号で出す) */
		private const int EVENT_NEW_YEAR = 3;

		// ===============
		//   画面
		// ===============
		/** ヘッドアップ (日付と資金) の高さ */
		private const int HUD_H = 20;
		/** 海図の海の高さ (AppData の世界地図と同じ) */
		private const int MAP_VIEW_H = 185;
		/** 海図の戦闘の帯の高さ */
		private const int MAP_BATTLE_H = 50;
		/** メインメニューの位置 */
		private const int MENU_X = 4;
		/// <summary>
		/// Main menu offset from the top-left of the port view (y is added to VIEW_Y).
		/// </summary>
		private const int MENU_Y = 4;
		/** カーソルを画面の端からこれだけ内側に保つ */
		private const int CURSOR_MARGIN = 40;
		/** これだけ動いたらドラッグ */
		private const int DRAG_START = 6;
		/** 建設の後の待ち */
		private const int BUILD_EFFECT_WAIT = 6;
		/** 売れた商品のアイコンが跳ねるフレーム数 */
		private const int SALE_FLASH = 10;

		// ===============
		//   キー
		// ===============
		/** '0': 海図を開く / 閉じる */
		private const int KEY_MAP = 1;
		/** '#': デバッグ */
		private const int KEY_POUND = 2048;
		/// <summary>
		/// Key constants are single bits, checked one at a time through canvas_.
		/// </summary>
		private const int KEY_LEFT = 65536;
		private const int KEY_UP = 131072;
		private const int KEY_RIGHT = 262144;
		private const int KEY_DOWN = 524288;
		private const int KEY_SELECT = 1048576;
		private const int KEY_SOFT1 = 2097152;
		private const int KEY_SOFT2 = 4194304;

		/** AppData.softLabels_ の番号 */
		private const int SOFT_NONE = 0;
		/// <summary>
		/// Indexes into AppData.softLabels_, shared by SetModeSoftLabel, SoftLabelOf and
		/// IsPushSoftLabel.
		/// </summary>
		private const int SOFT_BACK = 3;
		private const int SOFT_MENU = 4;
		private const int SOFT_BUILD = 13;
		private const int SOFT_DESTRUCT = 14;
		private const int SOFT_SKIP = 17;

		/** タッチ: 港/海図のドラッグとタップ */
		private const int TOUCH_VIEW = 17;
		/** タッチ: キーを送るボタン */
		private const int TOUCH_BUTTON = 6;

		// ===============
		//   状態
		// ===============
		/** 今の遊んでいるゲーム (AppData.save_ が替われば新しいゲーム) */
		private SaveProperty gameSave_;
		/** カメラ (港の左上のピクセル) */
		private int camX_;
		/// <summary>
		/// Camera top-left in port pixels. ClampCamera keeps it inside the port's view area, or
		/// centres it when that area is smaller than the view.
		/// </summary>
		private int camY_;
		/** カーソルのマス */
		private int cursorXi_;
		/// <summary>
		/// Cursor cell, kept within the port grid by SetCursor and StartGame.
		/// </summary>
		private int cursorYi_;
		/** 建設するもの: chipModels_ または terminals_ の番号 */
		private int buildId_ = -1;
		/// <summary>
		/// buildId_ is -1 outside build mode; DrawCursor and DrawInfo rely on that before indexing
		/// chipModels_ or terminals_.
		/// </summary>
		private bool buildTerminal_;
		/** 敵ごとの出現までの週 (-1: 数えていない) */
		private int[] enemyWait_;
		/** 読んである季節のチップの季節 */
		private int season_ = -1;
		/** 画質優先 (sysSave_.ints[15] == 1): 海が動く */
		private bool quality_;
		/** 流している BGM */
		private int bgm_ = -1;
		/** アニメーション用 */
		private int frame_;

		// タッチ
		private bool touching_;
		/// <summary>
		/// Touch state: where the press began and the camera at that moment, so a drag moves the
		/// camera by the finger's total offset, plus the last unmoved release waiting for Update.
		/// </summary>
		private bool dragging_;
		private int touchX_;
		private int touchY_;
		private int touchCamX_;
		private int touchCamY_;
		private bool tapPending_;
		private int tapX_;
		private int tapY_;
		private TouchComponent tapCom_;

		/// <summary>
		/// Scratch output buffer shared by cell helpers in both files. A result written into it is
		/// valid only until the next call that uses tmp_.
		/// </summary>
		private readonly int[] tmp_ = new int[2];

		public GameForm() : base(2)
		{
		}

		// ==========================================================================
		// life cycle
		// ==========================================================================

		/**
		 * 港の画面になる. 新しいゲーム (AppData.save_ が替わった) なら港の入口から始める.
		 * 建設の選択から戻った時 (BuildMode / DestructMode の後) は状態をそのまま続ける.
		 */
		public override bool Init()
		{
			// Order matters: the view rect must be set before StartGame centres the camera, and
			// StartGame before the season and map packs are loaded, because StartGame frees map
			// resources when leaving the chart.
			base.Init();
			UpdateViewRect();
			if (apdat_.save_ != null)
			{
				if (apdat_.save_ != gameSave_)
				{
					StartGame();
				}
				LoadSeasonChips();
				// Returning to this form while still in the chart state reloads the chart packs if
				// they were freed meanwhile.
				if (state_ == STATE_MAP && apdat_.resMap_ == null)
				{
					LoadMapResources();
				}
				quality_ = apdat_.sysSave_.ints[15] == 1;
			}
			ResetTouch();
			SetModeSoftLabel();
			PlayGameBgm();
			return true;
		}

		/**
		 * 上のフォームが閉じた
		 */
		public override bool Resume()
		{
			base.Resume();
			UpdateViewRect();
			ResetTouch();
			SetModeSoftLabel();
			PlayGameBgm();
			return true;
		}

		/**
		 * ゲームを終える: 港の画面が持つリソースだけを捨てる (起動時に読んだものは残す)
		 */
		public override bool Finish()
		{
			// Only packs owned by this form are released; state, build choice, save link and BGM
			// are cleared so the next Init with a save runs StartGame again.
			if (state_ == STATE_MAP)
			{
				FreeMapResources();
			}
			state_ = STATE_PORT;
			buildId_ = -1;
			if (resChipSeason_ != null)
			{
				resChipSeason_.Dispose();
			}
			resChipSeason_ = null;
			season_ = -1;
			gameSave_ = null;
			bgm_ = -1;
			ResetTouch();
			return base.Finish();
		}

		/**
		 * 新しいゲーム (新規・続き): 港の入口にカーソルとカメラを置く
		 */
		private void StartGame()
		{
			// Recording the save here ends the re-entry checks in Update, Draw, BuildMode and
			// DestructMode until AppData.save_ is replaced.
			gameSave_ = apdat_.save_;
			if (state_ == STATE_MAP)
			{
				FreeMapResources();
			}
			state_ = STATE_PORT;
			buildId_ = -1;
			buildEffectWait_ = 0;
			enemyWait_ = null;
			bgm_ = -1;
			frame_ = 0;
			ResetTouch();
			apdat_.ClearEffectSurplus();
			for (int i = 0; i < apdat_.saleEffectFrame_.Length; i++)
			{
				// Setting every sale counter to SALE_FLASH hides all sale icons until a new sale
				// resets one.
				apdat_.saleEffectFrame_[i] = SALE_FLASH;
			}
			Port port = apdat_.port_;
			cursorXi_ = AppData.Clamp(port.entryPointX_, 0, port.GetWidthNum() - 1);
			cursorYi_ = AppData.Clamp(port.entryPointY_, 0, port.GetHeightNum() - 1);
			CenterCamera(cursorXi_, cursorYi_);
			// Forces DrawMap to recompute the visible diagonals for the new camera and port.
			apdat_.offscreenCamX_ = int.MaxValue;
			// 新しいゲームの始め: 港の開業 (イベント 5; 続きからのゲームでは済んでいる)
			if (!apdat_.CheckAlreadyEvent(5))
			{
				// The opening event runs only once per save, so loading a continued game does not
				// replay it.
				apdat_.ExecEvent(5, apdat_.save_.strs[0]);
			}
		}

		/**
		 * 設定変更の後: 画質と速度を読み直して港の絵を描き直す
		 */
		public void UpdateMapChipInfo()
		{
			// Also called when sysSave_ is null, in which case quality is off.
			quality_ = apdat_.sysSave_ != null && apdat_.sysSave_.ints[15] == 1;
			apdat_.offscreenCamX_ = int.MaxValue;
		}

		/**
		 * 港の表示範囲を画面に合わせる: 幅いっぱい, 上はヘッドアップの下から
		 */
		private void UpdateViewRect()
		{
			if (view_ == null)
			{
				return;
			}
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			// A zero width or a height not above the bar is ignored and the previous layout kept.
			// A 240 × 260 game area gives VIEW 0, 20, 240, 240.
			if (w <= 0 || h <= HUD_H)
			{
				return;
			}
			VIEW_X = 0;
			VIEW_Y = HUD_H;
			VIEW_W = w;
			VIEW_H = h - HUD_H;
		}

		private void SetModeSoftLabel()
		{
			int soft1 = SOFT_MENU;
			int soft2 = SOFT_NONE;
			if (state_ == STATE_PORT)
			{
				if (MyConfig.SKIP_ENABLE)
				{
					soft2 = SOFT_SKIP;
				}
			}
			else if (state_ == STATE_MAP)
			{
				soft2 = SOFT_BACK;
			}
			else if (state_ == STATE_BUILD)
			{
				soft1 = SOFT_BUILD;
				soft2 = SOFT_BACK;
			}
			else if (state_ == STATE_DESTRUCT)
			{
				soft1 = SOFT_DESTRUCT;
				soft2 = SOFT_BACK;
			}
			// Must agree with SoftLabelOf in GameForm.Draw.cs, which draws the same labels as
			// buttons.
			SetSoftLabel(AppData.softLabels_[soft1], AppData.softLabels_[soft2], null, null);
		}

		/** 港: 2 (普通) / 3 (高速), 海図: 4 */
		private void PlayGameBgm()
		{
			if (apdat_.save_ == null)
			{
				return;
			}
			int bgm = apdat_.GetGameBGM();
			// The track is restarted only when its number changes; setting bgm_ to -1 in StartGame
			// and Finish forces the next call to play.
			if (bgm != bgm_)
			{
				apdat_.PlayBgm(bgm);
				bgm_ = bgm;
			}
		}

		/**
		 * 今の月の季節のチップ (記録1-4..7) を読む. 季節が変わっていなければ何もしない.
		 */
		private void LoadSeasonChips()
		{
			// Season follows the month in ints[2]; the seasonal pack is record 4 + season of store
			// 1.
			int season = apdat_.GetSeason(apdat_.save_.ints[2]);
			if (resChipSeason_ != null && season_ == season)
			{
				return;
			}
			// The old pack is disposed before the new one is read. The camera cache is reset
			// afterwards so the chips are drawn again from the new pack.
			if (resChipSeason_ != null)
			{
				resChipSeason_.Dispose();
			}
			resChipSeason_ = null;
			ResourceManager res = new ResourceManager(null, null, null, null, null, null, null);
			res.Load(RecordStore.ReadRecord(1, 4 + season), 3);
			resChipSeason_ = res;
			season_ = season;
			apdat_.offscreenCamX_ = int.MaxValue;
		}

		/**
		 * 海図のリソース (SubForm の敵選択と同じもの). 海図の間は港の画面が持つ.
		 */
		private void LoadMapResources()
		{
			// Any existing chart packs are disposed first, so a repeated load replaces them.
			FreeMapResources();
			apdat_.resMap_ = new ResourceManager(null, null, null, null, null, null, null);
			apdat_.resMap_.Load(RecordStore.ReadRecord(1, 8), 3);
			// The battle-image pack is built with "img.inf" and empty strings, unlike the other
			// two packs.
			apdat_.resBattleImg_ = new ResourceManager("img.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			apdat_.resBattleImg_.Load(RecordStore.ReadRecord(1, 12), 3);
			apdat_.resCountry_ = new ResourceManager(null, null, null, null, null, null, null);
			apdat_.resCountry_.Load(RecordStore.ReadRecord(1, 13), 3);
		}

		/// <summary>
		/// Each pack is disposed only if present and then nulled, so calling this when nothing is
		/// loaded does nothing.
		/// </summary>
		private void FreeMapResources()
		{
			if (apdat_.resMap_ != null)
			{
				apdat_.resMap_.Dispose();
			}
			apdat_.resMap_ = null;
			if (apdat_.resBattleImg_ != null)
			{
				apdat_.resBattleImg_.Dispose();
			}
			apdat_.resBattleImg_ = null;
			if (apdat_.resCountry_ != null)
			{
				apdat_.resCountry_.Dispose();
			}
			apdat_.resCountry_ = null;
		}

		// ==========================================================================
		// modes the build menu enters
		// ==========================================================================

		/**
		 * 建設モードに入る. buildId は isTerminal なら terminals_, でなければ chipModels_ の番号.
		 * カーソルは今の位置から一番近い建てられるマスへ. お金が足りない, 建てる場所がない時は
		 * ダイアログを出して false.
		 */
		public bool BuildMode(int buildId, bool isTerminal)
		{
			if (apdat_.save_ == null)
			{
				return false;
			}
			// Entered from a menu, possibly before this form's first Update for a new save, so the
			// save is synced first.
			if (apdat_.save_ != gameSave_)
			{
				StartGame();
			}
			if (GetBuildPrice(buildId, isTerminal) > apdat_.save_.lngs[0])
			{
				Push(SubForm.MakeDialog(LT("资金不够")));
				return false;
			}
			// Funds are checked before placement, and nothing is changed until both checks pass,
			// so a refused call leaves the state as it was.
			int[] site = FindNearestCell(buildId, isTerminal, true);
			if (site == null)
			{
				Push(SubForm.MakeDialog(LT("没有可以建造的地方")));
				return false;
			}
			// Leaving the chart for build mode frees its packs, as CloseSeaChart would.
			if (state_ == STATE_MAP)
			{
				FreeMapResources();
			}
			buildId_ = buildId;
			buildTerminal_ = isTerminal;
			// 選んだので NEW の印を消す
			if (isTerminal)
			{
				apdat_.terminals_[buildId].new_ = false;
			}
			else
			{
				apdat_.chipModels_[buildId].new_ = false;
			}
			state_ = STATE_BUILD;
			SetCursor(site[0], site[1]);
			SetModeSoftLabel();
			return true;
		}

		/**
		 * 撤去モードに入る. カーソルは一番近い撤去できるものへ.
		 */
		public bool DestructMode()
		{
			if (apdat_.save_ == null)
			{
				return false;
			}
			if (apdat_.save_ != gameSave_)
			{
				StartGame();
			}
			// buildId and isTerminal are ignored when searching for demolition targets.
			int[] site = FindNearestCell(-1, false, false);
			if (site == null)
			{
				Push(SubForm.MakeDialog(LT("没有可以拆除的东西")));
				return false;
			}
			if (state_ == STATE_MAP)
			{
				FreeMapResources();
			}
			buildId_ = -1;
			state_ = STATE_DESTRUCT;
			SetCursor(site[0], site[1]);
			SetModeSoftLabel();
			return true;
		}

		private void EndMode()
		{
			state_ = STATE_PORT;
			buildId_ = -1;
			SetModeSoftLabel();
		}

		private int GetBuildPrice(int buildId, bool isTerminal)
		{
			if (isTerminal)
			{
				return apdat_.terminals_[buildId].price_;
			}
			return apdat_.chipModels_[buildId].price_;
		}

		private string GetBuildName(int buildId, bool isTerminal)
		{
			if (isTerminal)
			{
				return apdat_.terminals_[buildId].name_;
			}
			return apdat_.chipModels_[buildId].name_;
		}

		/**
		 * (xi, yi) に建てられるか.
		 * 施設: そのマスが IsBuildOnPossible かつ IsLowest (草地・空き地) で, ターミナルの中でない.
		 * ターミナル: 雛形を (xi, yi-1) から重ねて (Port.Build と同じ置き方), 海の部分は船が通れる
		 * 海 (IsDock の待泊区は不可), 岸壁は岸壁か海の上, それ以外は埠頭用地 (IsTerminalSpace) で
		 * 建設中でないこと. 雛形がはみ出せば不可.
		 */
		private bool CanBuild(int buildId, bool isTerminal, int xi, int yi)
		{
			if (!isTerminal)
			{
				// A cell outside the port yields null and is refused.
				MapChip chip = apdat_.GetOnCell(xi, yi);
				if (chip == null)
				{
					return false;
				}
				ChipModel model = chip.GetModel();
				if (!model.IsBuildOnPossible() || !model.IsLowest() || chip.buildWait_ > 0)
				{
					return false;
				}
				// A facility cell must be low, buildable, not under construction, and not inside
				// any terminal.
				return apdat_.port_.GetTerminalFromLocate(xi, yi) == null;
			}
			MapChip[][] template = apdat_.terminalChips_[buildId];
			for (int r = 0; r < template.Length; r++)
			{
				for (int c = 0; c < template[r].Length; c++)
				{
					ChipModel build = template[r][c].GetModel();
					if (build.id_ == 0)
					{
						continue;
					}
					// Template row r is laid on yi + r − 1, one row above the cursor, the same
					// offset DrawCursor uses for the ghost. Any non-empty template cell off the
					// map refuses the whole placement.
					MapChip current = apdat_.GetOnCell(xi + c, yi + r - 1);
					if (current == null)
					{
						return false;
					}
					ChipModel model = current.GetModel();
					if (build.IsSea())
					{
						// Sea parts need navigable open sea; dock water is refused.
						if (!model.IsSea() || !model.IsMoveShipPossible() || model.IsDock())
						{
							return false;
						}
					}
					else if (build.IsQuay())
					{
						// Quay parts may go on existing quay or on sea.
						if (!model.IsQuay() && !model.IsSea())
						{
							return false;
						}
					}
					else if (!model.IsTerminalSpace() || current.buildWait_ > 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		/**
		 * 撤去するもの: ターミナルの中ならそのターミナル, でなければ撤去できる (IsDestructPossible)
		 * チップ. 何もなければ null.
		 */
		private object GetDestructTarget(int xi, int yi)
		{
			// A terminal takes priority, so a cell inside one never targets the chip under it.
			Terminal terminal = apdat_.port_.GetTerminalFromLocate(xi, yi);
			if (terminal != null)
			{
				return terminal;
			}
			MapChip chip = apdat_.GetOnCell(xi, yi);
			if (chip != null && chip.GetModel().IsDestructPossible())
			{
				return chip;
			}
			return null;
		}

		/**
		 * カーソルから一番近い, 建てられる (build) / 撤去できる (!build) マス. なければ null.
		 */
		private int[] FindNearestCell(int buildId, bool isTerminal, bool build)
		{
			Port port = apdat_.port_;
			int[] best = null;
			int bestDist = int.MaxValue;
			for (int yi = 0; yi < port.GetHeightNum(); yi++)
			{
				for (int xi = 0; xi < port.GetWidthNum(); xi++)
				{
					// Manhattan distance from the current cursor. Cells no nearer than the best so
					// far are skipped before the costly test, and ties keep the first found in
					// row-major order: from (5,5), (5,4) wins over (4,5) because row 4 is scanned
					// first.
					int dist = System.Math.Abs(xi - cursorXi_) + System.Math.Abs(yi - cursorYi_);
					if (dist >= bestDist)
					{
						continue;
					}
					bool ok;
					if (build)
					{
						ok = CanBuild(buildId, isTerminal, xi, yi);
					}
					else
					{
						object target = GetDestructTarget(xi, yi);
						// Terminals already scheduled for demolition do not count as targets.
						ok = target != null && !(target is Terminal && ((Terminal)target).state_ == Terminal.STATE_DESTRUCTION);
					}
					if (ok)
					{
						best = new int[] { xi, yi };
						bestDist = dist;
					}
				}
			}
			return best;
		}

		// ==========================================================================
		// update
		// ==========================================================================

		public override bool Update()
		{
			base.Update();
			UpdateViewRect();
			if (apdat_.save_ == null)
			{
				return true;
			}
			if (apdat_.save_ != gameSave_)
			{
				StartGame();
			}
			// The frame counter wraps at 0x3FFFFFFF, so it never goes negative.
			frame_ = (frame_ + 1) % 0x3FFFFFFF;

			// 高速: 世界を 1 フレームに 2 回動かす
			int ticks = (apdat_.sysSave_.ints[3] == 1) ? 2 : 1;
			for (int i = 0; i < ticks && Active(); i++)
			{
				Tick();
			}

			// フレームごとのもの
			apdat_.UpdateTutorial(false);
			apdat_.UpdatePopupMessage();
			apdat_.UpdateEffectSurplus();
			UpdateSmokes();
			for (int i = 0; i < apdat_.saleEffectFrame_.Length; i++)
			{
				if (apdat_.saleEffectFrame_[i] < SALE_FLASH)
				{
					apdat_.saleEffectFrame_[i]++;
				}
			}
			system.friend.MyFriend.GetInstance().UpdatePlayTime();
			if (buildEffectWait_ > 0)
			{
				buildEffectWait_--;
			}

			// イベントなどでフォームが乗ったら入力は次に上になった時
			if (!Active())
			{
				ResetTouch();
				return true;
			}
			if (state_ == STATE_MAP)
			{
				UpdateMap();
			}
			else if (state_ == STATE_BUILD)
			{
				UpdatePlacement(true);
			}
			else if (state_ == STATE_DESTRUCT)
			{
				UpdatePlacement(false);
			}
			else
			{
				UpdatePort();
			}
			return true;
		}

		/**
		 * 世界を 1 フレーム分動かす: 時計 (週・月の処理), 国, 船 (後ろから: 自分で消える),
		 * 客 (後ろから), ワーカー, ターミナル, チップ, バス, 敵
		 */
		private void Tick()
		{
			// The clock runs first, so week and month handlers see the world before this tick's
			// updates.
			AdvanceClock();

			Country[] countries = apdat_.countries_;
			for (int i = 0; i < countries.Length; i++)
			{
				countries[i].Update();
			}

			Vector ships = apdat_.ships_;
			// Iterating backwards with a size check lets an Update remove its own ship, or more,
			// without skipping or overrunning entries.
			for (int i = ships.Size() - 1; i >= 0; i--)
			{
				if (i < ships.Size())
				{
					((Ship)ships.ElementAt(i)).Update();
				}
			}

			Vector humans = apdat_.humans_;
			for (int i = humans.Size() - 1; i >= 0; i--)
			{
				if (i < humans.Size())
				{
					((Human)humans.ElementAt(i)).Update();
				}
			}

			Port port = apdat_.port_;
			Vector workers = port.workers_;
			// Workers are walked forward, so their Update must not remove workers from this list.
			for (int i = 0; i < workers.Size(); i++)
			{
				((Worker)workers.ElementAt(i)).Update();
			}

			UpdateTerminals();

			MapChip[][] chips = port.chips_;
			for (int y = 0; y < chips.Length; y++)
			{
				for (int x = 0; x < chips[y].Length; x++)
				{
					chips[y][x].Update();
				}
			}

			if (apdat_.bus_ != null)
			{
				apdat_.bus_.Update();
			}

			Enemy[] enemies = apdat_.enemies_;
			for (int i = 0; i < enemies.Length; i++)
			{
				if (enemies[i].exist_)
				{
					enemies[i].Update();
				}
			}
		}

		/**
		 * save_.ints[1] 年, [2] 月 (0..11), [3] 週 (0..3), [4] 週の中の時間 (1 週 = 86,400,000)
		 */
		private void AdvanceClock()
		{
			int[] ints = apdat_.save_.ints;
			ints[4] += TIME_STEP;
			// Because TIME_STEP is far below WEEK_TIME, the loop passes at most one boundary per
			// tick. Example: 86,200,000 + 240,000 leaves 40,000 and advances the week; week 3
			// wraps to 0 and advances the month; month 11 wraps to 0 and advances the year.
			while (ints[4] >= WEEK_TIME)
			{
				ints[4] -= WEEK_TIME;
				bool newMonth = false;
				ints[3]++;
				if (ints[3] >= WEEKS_OF_MONTH)
				{
					ints[3] = 0;
					ints[2]++;
					newMonth = true;
					if (ints[2] >= MONTHS_OF_YEAR)
					{
						ints[2] = 0;
						ints[1]++;
					}
				}
				// The week handler runs before the month handler on a month change.
				NewWeek();
				if (newMonth)
				{
					NewMonth();
				}
			}
		}

		/**
		 * 週の始め: 国の週の処理, 発見できる品目, 敵の出現, 自動輸入, 船の自動出航
		 */
		private void NewWeek()
		{
			Country[] countries = apdat_.countries_;
			for (int i = 0; i < countries.Length; i++)
			{
				countries[i].FirstNewWeek();
			}
			// Passes true and 0xffffffff to AppData.UpdateFindItem each week.
			apdat_.UpdateFindItem(true, 0xffffffff);
			UpdateEnemyAppearance();
			AutoImport();
			AutoDeparture();
		}

		/**
		 * 月の始め: 維持費を払う, 季節が変われば季節のチップを読み直す, 窓 (EventData.month_) が
		 * この月から始まる国のないイベント (1 月は新年のイベント), 経営の年数が過ぎたら通関
		 */
		private void NewMonth()
		{
			// Upkeep is deducted even if it makes funds negative; the HUD then shows them in red.
			int upkeep = apdat_.GetTotalUpkeep();
			if (upkeep > 0)
			{
				apdat_.save_.lngs[0] -= upkeep;
				apdat_.AddPopupMessage(2, LT("扣掉了维持费 <0>Ｇ", AppData.CommaSeparate(upkeep)));
			}
			// Reloads seasonal chips only when the new month falls in another season.
			LoadSeasonChips();
			int month = apdat_.save_.ints[2];
			EventData[] events = apdat_.eventData_;
			for (int i = 0; i < events.Length; i++)
			{
				int[] window = events[i].month_;
				// Only events with no country (country_ -1) fire. A window fires in its starting
				// month unless it is 0..0; January also fires event EVENT_NEW_YEAR by index. A
				// window 3..5 fires in month index 3; a window 0..1 fires in January.
				if (events[i].country_ == -1 && ((window[0] == month && (window[0] | window[1]) != 0) || (month == 0 && i == EVENT_NEW_YEAR)))
				{
					apdat_.ExecEvent(i, apdat_.save_.strs[0]);
				}
			}
			// The clear event runs in the first January with the year counter at 20 or more, and
			// only once per save.
			if (month == 0 && apdat_.save_.ints[1] >= CLEAR_YEARS && !apdat_.CheckAlreadyEvent(0))
			{
				apdat_.ExecEvent(0, apdat_.save_.strs[0]);
			}
		}

		/**
		 * ターミナルの更新. 撤去予定 (STATE_DESTRUCTION) のものは船が一隻もいなくなったら壊す.
		 */
		private void UpdateTerminals()
		{
			Port port = apdat_.port_;
			Vector terminals = port.terminals_;
			// Walked backwards because a finished terminal is removed from this list inside the
			// loop.
			for (int i = terminals.Size() - 1; i >= 0; i--)
			{
				if (i >= terminals.Size())
				{
					continue;
				}
				Terminal terminal = (Terminal)terminals.ElementAt(i);
				terminal.Update();
				if (terminal.state_ != Terminal.STATE_DESTRUCTION)
				{
					continue;
				}
				// A terminal scheduled for demolition is removed only when no ship is moored,
				// waiting to moor or assigned to it; until then it stays and keeps updating.
				if (terminal.GetMoorShip() != null || terminal.GetMoorReadyShip() != null || terminal.ships_.Size() > 0)
				{
					continue;
				}
				port.Destruct(terminal);
				terminals.RemoveElement(terminal);
				apdat_.AddPopupMessage(2, LT("『<0>』拆除了", apdat_.terminals_[terminal.id_].name_));
				// The map changed, so the visible-range cache is reset.
				apdat_.offscreenCamX_ = int.MaxValue;
			}
		}

		/**
		 * 敵の出現 (週ごと). 出る敵 (isInfest_) で, 今いなくて, 遊んだ月が infestMonth_ 以上で,
		 * 条件 (infestTerms_) を満たす敵は, infestInterval_[0]..[1] 週のうちに現れる.
		 * 待ちはこの画面が数える (セーブしない): 続きから始めた時は数え直し.
		 * MyConfig.NONE_ENEMY なら出ない.
		 */
		private void UpdateEnemyAppearance()
		{
			Enemy[] enemies = apdat_.enemies_;
			// The waits are rebuilt whenever the enemy count changes; -1 means no countdown.
			if (enemyWait_ == null || enemyWait_.Length != enemies.Length)
			{
				enemyWait_ = new int[enemies.Length];
				for (int i = 0; i < enemyWait_.Length; i++)
				{
					enemyWait_[i] = -1;
				}
			}
			// Months played = year × 12 + month, compared with each enemy's infestMonth_.
			int months = apdat_.save_.ints[1] * MONTHS_OF_YEAR + apdat_.save_.ints[2];
			for (int i = 0; i < enemies.Length; i++)
			{
				Enemy enemy = enemies[i];
				if (MyConfig.NONE_ENEMY || !enemy.isInfest_ || enemy.exist_ || months < enemy.infestMonth_
					|| !apdat_.CheckTerms(enemy.infestTerms_))
				{
					// Any failed condition cancels a running countdown, so it restarts from a new
					// draw once all conditions hold again.
					enemyWait_[i] = -1;
					continue;
				}
				if (enemyWait_[i] < 0)
				{
					int min = AppData.ClampMin(enemy.infestInterval_[0], 0);
					// The upper bound is raised to at least the lower, and both are at least 0, so
					// the range passed to AppData.Random is at least 1.
					int max = AppData.ClampMin(enemy.infestInterval_[1], min);
					enemyWait_[i] = min + AppData.Random(max - min + 1);
				}
				// The countdown is decremented in the same week it is drawn. A draw of 0 or 1
				// appears that week; a draw of 3 appears on the third weekly call.
				if (enemyWait_[i] > 0)
				{
					enemyWait_[i]--;
				}
				if (enemyWait_[i] == 0)
				{
					enemy.Appear();
					enemyWait_[i] = -1;
				}
			}
		}

		/**
		 * 自動輸入 (週ごと). materialConfig_[原料*3] = {ON, 最低量, 輸入量}: 港の在庫と輸送中の
		 * 合計が最低量を下回ったら, 輸出国へ輸入量を注文する (手での輸入と同じ条件: 航路が
		 * 開いている, 貨物センターか集装箱センターがある, 輸送中は 9999 まで, 払えるだけ).
		 */
		private void AutoImport()
		{
			int[] config = apdat_.materialConfig_;
			for (int m = 0; m < apdat_.materialCountry_.Length; m++)
			{
				// Triple per material: config[m*3] on flag, [m*3+1] minimum, [m*3+2] order size.
				if (config[m * 3] != 1)
				{
					continue;
				}
				Country country = apdat_.countries_[apdat_.materialCountry_[m]];
				// Orders need an open route and a chip of id 6 or 12 in the port.
				if (!country.isOpenedRoute_ || (!apdat_.port_.IsExistChip(6) && !apdat_.port_.IsExistChip(12)))
				{
					continue;
				}
				int transport = GetTransportMaterialNum(m);
				if (apdat_.GetStock(m) + transport >= config[m * 3 + 1])
				{
					continue;
				}
				// Example: config {1, 50, 100}, stock 20, in transit 10: 30 < 50, so num =
				// min(100, 9999 − 10) = 100. At price 30 with funds 1,000 it is cut to 33, and 990
				// is paid.
				int num = AppData.ClampMax(config[m * 3 + 2], 9999 - transport);
				int price = country.GetBuyPrice(m);
				// A price of 0 or less skips the affordability clamp.
				if (price > 0)
				{
					num = (int)AppData.ClampMax((long)num, apdat_.save_.lngs[0] / price);
				}
				if (num <= 0)
				{
					continue;
				}
				country.purchaseNums_[m] += num;
				// purchaseMax_ is set to the new pending total.
				country.purchaseMax_[m] = country.purchaseNums_[m];
				apdat_.save_.lngs[0] -= (long)price * num;
				apdat_.AddPopupMessage(2, LT("向<0>订了<1><2>个", country.name_ + "\t" + apdat_.items_[m].name_ + "\t" + num));
			}
		}

		/** 注文中と運送中の原料 (SubForm の輸入画面と同じ数え方) */
		private int GetTransportMaterialNum(int materialId)
		{
			Country country = apdat_.countries_[apdat_.materialCountry_[materialId]];
			// Counts the pending order, cargo on that country's cargo ships, and the same material
			// carried by every port worker.
			int total = country.purchaseNums_[materialId];
			for (int i = 0; i < apdat_.ships_.Size(); i++)
			{
				Ship ship = (Ship)apdat_.ships_.ElementAt(i);
				if (ship.IsCargoShip() && ship.homeCountry_ == country.id_)
				{
					total += ship.stocks_[materialId];
				}
			}
			for (int i = 0; i < apdat_.port_.workers_.Size(); i++)
			{
				total += ((Worker)apdat_.port_.workers_.ElementAt(i)).stocks_[materialId];
			}
			return total;
		}

		/**
		 * 自動の船 (auto_, 週ごと, 待機中の自分の船だけ).
		 * 客船: autoCountry_ の国 (航路が開いている) へ観光 (旅客センター 26 が要る).
		 * 戦闘舰: 自分より弱い (strength_ が小さい) 敵のうち一番弱いものを消しに出る (軍港 14 が
		 * 要る, 体力が半分以上).
		 */
		private void AutoDeparture()
		{
			// Country 0's ship slots are the player's fleet, the same list IsPlayerShip checks.
			Ship[] slot = apdat_.countries_[0].shipSlot_;
			for (int i = 0; i < slot.Length; i++)
			{
				Ship ship = slot[i];
				if (ship == null || !ship.auto_ || ship.reservedDestory_ || !ship.IsIdle())
				{
					continue;
				}
				if (ship.IsPassengerShip())
				{
					// autoCountry_ must name a country other than 0 inside the array, and a chip
					// of id 26 must exist.
					if (ship.autoCountry_ <= 0 || ship.autoCountry_ >= apdat_.countries_.Length || !apdat_.port_.IsExistChip(26))
					{
						continue;
					}
					Country country = apdat_.countries_[ship.autoCountry_];
					if (!country.isOpenedRoute_)
					{
						continue;
					}
					ship.DepartureTour(country);
					apdat_.AddPopupMessage(0, LT("<0>开始了<1>观光的募集", ship.name_ + "\t" + country.name_));
				}
				else if (ship.IsWarShip())
				{
					// Needs a chip of id 14 and at least half health: hp 49 of 100 gives 98 < 100
					// and stays; hp 50 sails.
					if (!apdat_.port_.IsExistChip(14) || ship.hp_ * 2 < ship.hpMax_)
					{
						continue;
					}
					Enemy target = null;
					for (int e = 0; e < apdat_.enemies_.Length; e++)
					{
						Enemy enemy = apdat_.enemies_[e];
						// Only existing enemies strictly weaker than the ship are candidates; the
						// weakest wins and ties keep the lowest index.
						if (!enemy.exist_ || enemy.strength_ >= ship.strength_)
						{
							continue;
						}
						if (target == null || enemy.strength_ < target.strength_)
						{
							target = enemy;
						}
					}
					if (target == null)
					{
						continue;
					}
					ship.DepartureConquest(target);
					apdat_.AddPopupMessage(0, LT("<0>为消灭『<1>』做好了离港准备", ship.name_ + "\t" + target.name_));
				}
			}
		}

		/** 撤去の煙を進める */
		private void UpdateSmokes()
		{
			Vector smokes = apdat_.destructSmokes_;
			// Without sprite set 8 each smoke lasts one frame. Walked backwards because finished
			// smokes are removed in the loop.
			int max = (resPort_ != null && resPort_.seb.Length > 8) ? resPort_.seb[8].GetMaxFrame() : 1;
			for (int i = smokes.Size() - 1; i >= 0; i--)
			{
				int[] smoke = (int[])smokes.ElementAt(i);
				smoke[2]++;
				if (smoke[2] >= max)
				{
					smokes.RemoveElementAt(i);
				}
			}
		}

		/**
		 * 次の週まで世界を動かす (MyConfig.SKIP_ENABLE の「跳过」). 途中でフォームが出たら止まる.
		 */
		private void SkipWeek()
		{
			int[] ints = apdat_.save_.ints;
			int week = ints[3];
			int month = ints[2];
			int year = ints[1];
			// Runs at most WEEK_TIME / TIME_STEP + 1 = 361 ticks, enough for a 360-tick week. It
			// stops when the date changes or a form appears on top.
			for (int i = 0; i <= WEEK_TIME / TIME_STEP && Active(); i++)
			{
				Tick();
				if (ints[3] != week || ints[2] != month || ints[1] != year)
				{
					break;
				}
			}
		}

		// ==========================================================================
		// input
		// ==========================================================================

		/**
		 * 港: 矢印でカーソル (右 = xi+1, 左 = xi-1, 下 = yi+1, 上 = yi-1), 決定でカーソルの上の
		 * 自分の船 (船のメニュー) か建物 (建物情報), 何もなければメインメニュー. soft1「菜单」で
		 * メインメニュー, '0' で海図, タップで船・建物, ドラッグでカメラ.
		 */
		private void UpdatePort()
		{
			// Inputs are checked in priority order and each handled one returns, so a frame acts
			// on at most one of them.
			if (MyConfig.DEBUG_CMD && canvas_.CheckKeyPulse(KEY_POUND))
			{
				Push(new DebugForm());
				return;
			}
			if (apdat_.IsPushSoftLabel(SOFT_MENU))
			{
				OpenMainMenu();
				return;
			}
			if (MyConfig.SKIP_ENABLE && apdat_.IsPushSoftLabel(SOFT_SKIP))
			{
				SkipWeek();
				return;
			}
			if (canvas_.CheckKeyPulse(KEY_MAP))
			{
				OpenSeaChart();
				return;
			}
			// A pending tap outranks cursor keys in the same frame.
			if (tapPending_)
			{
				tapPending_ = false;
				TapPort(tapX_, tapY_);
				return;
			}
			MoveCursorByKeys();
			if (canvas_.CheckKeyPulse(KEY_SELECT))
			{
				SelectAtCursor();
			}
		}

		/**
		 * 建設・撤去: カーソルを動かし, 決定 (またはカーソルのマスをもう一度タップ) で建てる (撤去モードでは
		 * カーソルの上のものを壊す; ターミナルは撤去予定になる). 「返回」で港に戻る.
		 */
		private void UpdatePlacement(bool build)
		{
			if (apdat_.IsPushSoftLabel(SOFT_BACK))
			{
				EndMode();
				return;
			}
			bool confirm = false;
			if (tapPending_)
			{
				tapPending_ = false;
				int[] cell = GetCellAtView(tapX_, tapY_);
				if (cell[0] == cursorXi_ && cell[1] == cursorYi_)
				{
					confirm = true;
				}
				else if (apdat_.GetOnCell(cell[0], cell[1]) != null)
				{
					SetCursor(cell[0], cell[1]);
				}
			}
			else
			{
				MoveCursorByKeys();
				// Key and soft-key confirms wait until buildEffectWait_ has run out (6 frames
				// after an action); a tap confirm does not check it.
				confirm = buildEffectWait_ <= 0 && (canvas_.CheckKeyPulse(KEY_SELECT) || apdat_.IsPushSoftLabel(build ? SOFT_BUILD : SOFT_DESTRUCT));
			}
			if (confirm && build)
			{
				TryBuild();
			}
			else if (confirm)
			{
				TryDestruct();
			}
		}

		/**
		 * 海図: 矢印 (押している間) で照準, 決定かタップで照準の国・敵のメニュー (SubForm 4).
		 * 本港を選ぶと港に戻る. soft1「菜单」でメインメニュー (建設なし), 「返回」か '0' で港へ.
		 */
		private void UpdateMap()
		{
			if (apdat_.IsPushSoftLabel(SOFT_MENU))
			{
				OpenMainMenu();
				return;
			}
			if (apdat_.IsPushSoftLabel(SOFT_BACK) || canvas_.CheckKeyPulse(KEY_MAP))
			{
				CloseSeaChart();
				return;
			}
			if (tapPending_)
			{
				tapPending_ = false;
				SelectMapObject();
				return;
			}
			// Each frame in chart mode calls AppData.FrameMapMode with true; AimMap calls it with
			// false.
			apdat_.FrameMapMode(true);
			if (canvas_.CheckKeyPulse(KEY_SELECT))
			{
				SelectMapObject();
			}
		}

		private void TryBuild()
		{
			// Funds and placement are checked again here because both can change after build mode
			// was entered.
			int price = GetBuildPrice(buildId_, buildTerminal_);
			if (price > apdat_.save_.lngs[0])
			{
				Push(SubForm.MakeDialog(LT("资金不够")));
				return;
			}
			if (!CanBuild(buildId_, buildTerminal_, cursorXi_, cursorYi_))
			{
				apdat_.AddPopupMessage(2, LT("这里不能建造"));
				return;
			}
			apdat_.port_.Build(buildId_, cursorXi_, cursorYi_, buildTerminal_, false);
			apdat_.save_.lngs[0] -= price;
			int[] pos = apdat_.GetCellCenterPosition(cursorXi_, cursorYi_, null);
			// The cost floats up from 10 pixels above the cell centre as a negative amount.
			apdat_.AddEffectSurplus(pos[0], pos[1] - 10, -price);
			apdat_.offscreenCamX_ = int.MaxValue;
			buildEffectWait_ = BUILD_EFFECT_WAIT;
			// もう一つ建てるお金がなければ港に戻る
			if (price > apdat_.save_.lngs[0])
			{
				EndMode();
			}
		}

		private void TryDestruct()
		{
			object target = GetDestructTarget(cursorXi_, cursorYi_);
			if (target == null)
			{
				apdat_.AddPopupMessage(2, LT("这里没有可以拆除的东西"));
				return;
			}
			Terminal terminal = target as Terminal;
			// Scheduling a terminal twice is refused with a message.
			if (terminal != null && terminal.state_ == Terminal.STATE_DESTRUCTION)
			{
				apdat_.AddPopupMessage(2, LT("已经预定拆除了"));
				return;
			}
			int cost = (terminal != null) ? terminal.GetDestructCost() : ((MapChip)target).GetDestructCost();
			if (cost > apdat_.save_.lngs[0])
			{
				Push(SubForm.MakeDialog(LT("资金不够")));
				return;
			}
			if (terminal != null)
			{
				// A terminal is only scheduled here; UpdateTerminals removes it once its ships are
				// gone. A chip is removed at once. The cost is paid in both cases.
				apdat_.port_.DestructReady(terminal);
			}
			else
			{
				apdat_.port_.Destruct((MapChip)target);
			}
			apdat_.save_.lngs[0] -= cost;
			if (cost > 0)
			{
				int[] pos = apdat_.GetCellCenterPosition(cursorXi_, cursorYi_, null);
				apdat_.AddEffectSurplus(pos[0], pos[1] - 10, -cost);
			}
			apdat_.offscreenCamX_ = int.MaxValue;
			buildEffectWait_ = BUILD_EFFECT_WAIT;
		}

		/**
		 * 港でのタップ: 船 (自分の船なら船のメニュー), ワーカー (働いている建物の情報), 客,
		 * 建物 (IsSelectEnable: 建物情報) の順に探す. 何もなければカーソルだけ動かす.
		 */
		private void TapPort(int x, int y)
		{
			// Tap coordinates are shifted into view space, which is what the camera-relative
			// bounding rects use.
			int vx = x - VIEW_X;
			int vy = y - VIEW_Y;
			// Search order is ships, then workers with a workshop, then humans, then the cell. The
			// first hit ends the search, so a ship over a building takes the tap.
			Ship ship = GetShipAtView(vx, vy);
			if (ship != null)
			{
				AddTapEffect(TouchEffect.ID_HUMAN, x, y);
				if (IsPlayerShip(ship))
				{
					OpenShipMenu(ship);
				}
				return;
			}
			Vector workers = apdat_.port_.workers_;
			for (int i = workers.Size() - 1; i >= 0; i--)
			{
				Worker worker = (Worker)workers.ElementAt(i);
				if (worker.workshop_ != null && InRect(worker.GetBoundingRect(camX_, camY_), vx, vy))
				{
					AddTapEffect(TouchEffect.ID_HUMAN, x, y);
					if (worker.workshop_.GetModel().IsSelectEnable())
					{
						SetCursor(worker.workshop_.xi_, worker.workshop_.yi_);
						OpenBuildInfo(worker.workshop_);
					}
					return;
				}
			}
			Vector humans = apdat_.humans_;
			for (int i = humans.Size() - 1; i >= 0; i--)
			{
				if (InRect(((Human)humans.ElementAt(i)).GetBoundingRect(camX_, camY_), vx, vy))
				{
					AddTapEffect(TouchEffect.ID_HUMAN, x, y);
					return;
				}
			}
			// GetCellAtView takes screen coordinates, so the original x, y are passed, not vx, vy.
			int[] cell = GetCellAtView(x, y);
			MapChip chip = apdat_.GetOnCell(cell[0], cell[1]);
			if (chip == null)
			{
				return;
			}
			SetCursor(cell[0], cell[1]);
			if (chip.GetModel().IsSelectEnable())
			{
				AddTapEffect(TouchEffect.ID_MAPCHIP, x, y);
				OpenBuildInfo(chip);
			}
		}

		/** 決定: カーソルの上の自分の船 (外国の船なら何もしない), 建物, なければメインメニュー */
		private void SelectAtCursor()
		{
			Ship ship = GetShipAtCursor();
			if (ship != null)
			{
				if (IsPlayerShip(ship))
				{
					OpenShipMenu(ship);
				}
				// A foreign ship at the cursor consumes the select without opening anything.
				return;
			}
			MapChip chip = apdat_.GetOnCell(cursorXi_, cursorYi_);
			if (chip != null && chip.GetModel().IsSelectEnable())
			{
				OpenBuildInfo(chip);
				return;
			}
			OpenMainMenu();
		}

		private void OpenMainMenu()
		{
			Push(new SubForm(SubForm.TYPE_MAIN_MENU, MENU_X, VIEW_Y + MENU_Y));
		}

		private void OpenBuildInfo(MapChip chip)
		{
			SubForm form = new SubForm(SubForm.TYPE_BUILD_INFO);
			form.build_ = chip;
			Push(form);
		}

		private void OpenShipMenu(Ship ship)
		{
			// The ship menu opens 10 pixels right of and 20 above the ship's on-screen position.
			int x = VIEW_X + (int)ship.x_ - camX_ + 10;
			int y = VIEW_Y + (int)ship.y_ - camY_ - 20;
			SubForm form = new SubForm(SubForm.TYPE_SHIP_MENU, x, y);
			form.ship_ = ship;
			Push(form);
		}

		/**
		 * 海図を開けるか: 「海图」(key 18 の品目) を見つけてから. データにその品目がなければ
		 * 観光のメニューと同じく外国の航路が開いてから.
		 */
		private bool IsOpenedSeaChart()
		{
			// The chart opens once the item with key 18 is found. If the data has no such item, it
			// opens when the tour menu becomes available.
			int id = apdat_.GetItemId(18);
			if (id >= 0)
			{
				return apdat_.findItems_[id];
			}
			return apdat_.IsOpenedTourMenu();
		}

		private void OpenSeaChart()
		{
			if (!IsOpenedSeaChart())
			{
				int id = apdat_.GetItemId(18);
				if (id >= 0)
				{
					Push(SubForm.MakeDialog(LT("研究了『<0>』之后\n就能打开海图了", apdat_.items_[id].name_)));
				}
				else
				{
					Push(SubForm.MakeDialog(LT("和外国开通航线之后\n就能打开海图了")));
				}
				return;
			}
			// Packs are loaded before the state changes, so the chart draw has them.
			LoadMapResources();
			state_ = STATE_MAP;
			ResetTouch();
			apdat_.FrameMapMode(false);
			SetModeSoftLabel();
			PlayGameBgm();
		}

		private void CloseSeaChart()
		{
			FreeMapResources();
			state_ = STATE_PORT;
			ResetTouch();
			SetModeSoftLabel();
			PlayGameBgm();
		}

		/**
		 * 海図で選んだもの: 国 (本港以外) か敵ならマップメニュー (SubForm 4), 本港なら港に戻る.
		 */
		private void SelectMapObject()
		{
			int[] info = apdat_.GetSelectMapObject();
			if (info == null)
			{
				return;
			}
			int x = apdat_.mapModeCursorX_;
			int y = apdat_.mapModeCursorY_;
			if (info[0] == MapObject.KIND_COUNTRY)
			{
				// Country 0 is the home port: choosing it leaves the chart.
				if (info[1] == 0)
				{
					CloseSeaChart();
					return;
				}
				// A country's menu is anchored at layer 1 of its sprite in resCom_ set 13. If
				// there is no sprite, the aim position is used.
				int[] p = apdat_.resCom_.seb[13].GetSprite(info[1], 1);
				if (p != null)
				{
					x = p[6];
					y = p[7];
				}
			}
			else
			{
				Enemy enemy = apdat_.enemies_[info[1]];
				// Enemy coordinates are divided by 4096 to place the menu.
				x = enemy.x_ / 4096;
				y = enemy.y_ / 4096;
			}
			Push(new SubForm(SubForm.TYPE_MAP_MENU, x + 10, y - 10));
		}

		/**
		 * 矢印: カーソルを 1 マス (右 xi+1, 左 xi-1, 下 yi+1, 上 yi-1). カーソルが画面の外なら
		 * 画面の真ん中のマスから.
		 */
		private void MoveCursorByKeys()
		{
			// Opposite keys cancel, and diagonal moves are possible when two keys repeat together.
			int dx = 0;
			int dy = 0;
			if (canvas_.CheckKeyRepeat(KEY_RIGHT))
			{
				dx++;
			}
			if (canvas_.CheckKeyRepeat(KEY_LEFT))
			{
				dx--;
			}
			if (canvas_.CheckKeyRepeat(KEY_DOWN))
			{
				dy++;
			}
			if (canvas_.CheckKeyRepeat(KEY_UP))
			{
				dy--;
			}
			if (dx == 0 && dy == 0)
			{
				return;
			}
			// If the cursor is off screen, movement restarts from the cell at the view's centre so
			// the result is visible.
			if (!IsCursorInView())
			{
				int[] center = apdat_.GetCellLocation(camX_ + VIEW_W / 2, camY_ + VIEW_H / 2, tmp_);
				cursorXi_ = center[0];
				cursorYi_ = center[1];
			}
			SetCursor(cursorXi_ + dx, cursorYi_ + dy);
		}

		/** カーソルを (xi, yi) へ (港の中に収める), カメラはカーソルが見えるように */
		private void SetCursor(int xi, int yi)
		{
			Port port = apdat_.port_;
			cursorXi_ = AppData.Clamp(xi, 0, port.GetWidthNum() - 1);
			cursorYi_ = AppData.Clamp(yi, 0, port.GetHeightNum() - 1);
			int[] pos = apdat_.GetCellCenterPosition(cursorXi_, cursorYi_, tmp_);
			// The margin is 40 pixels but at most a quarter of the view width: 240 gives 40, 120
			// gives 30.
			int margin = System.Math.Min(CURSOR_MARGIN, VIEW_W / 4);
			if (pos[0] - camX_ < margin)
			{
				camX_ = pos[0] - margin;
			}
			if (pos[0] - camX_ > VIEW_W - margin)
			{
				camX_ = pos[0] - VIEW_W + margin;
			}
			if (pos[1] - camY_ < margin)
			{
				camY_ = pos[1] - margin;
			}
			if (pos[1] - camY_ > VIEW_H - margin)
			{
				camY_ = pos[1] - VIEW_H + margin;
			}
			// The camera clamp runs last and wins, so near the port edges the cursor may sit
			// inside the margin.
			ClampCamera();
		}

		private bool IsCursorInView()
		{
			int[] pos = apdat_.GetCellCenterPosition(cursorXi_, cursorYi_, tmp_);
			int x = pos[0] - camX_;
			int y = pos[1] - camY_;
			return x >= 0 && x < VIEW_W && y >= 0 && y < VIEW_H;
		}

		private void CenterCamera(int xi, int yi)
		{
			int[] pos = apdat_.GetCellCenterPosition(xi, yi, tmp_);
			camX_ = pos[0] - VIEW_W / 2;
			camY_ = pos[1] - VIEW_H / 2;
			ClampCamera();
		}

		/** カメラを港の表示範囲 (Port.viewX_.. ) に収める. 範囲が画面より狭ければ真ん中. */
		private void ClampCamera()
		{
			Port port = apdat_.port_;
			camX_ = ClampAxis(camX_, port.viewX_, port.viewW_, VIEW_W);
			camY_ = ClampAxis(camY_, port.viewY_, port.viewH_, VIEW_H);
		}

		private static int ClampAxis(int cam, int start, int size, int view)
		{
			// An area narrower than the view is centred: start 0, size 200, view 240 gives -20. A
			// wider area clamps to start..start + size − view, e.g. 0..260 for size 500.
			if (size <= view)
			{
				return start + (size - view) / 2;
			}
			return AppData.Clamp(cam, start, start + size - view);
		}

		/** 画面 (ゲーム座標) のマス */
		private int[] GetCellAtView(int x, int y)
		{
			return apdat_.GetCellLocation(x - VIEW_X + camX_, y - VIEW_Y + camY_, null);
		}

		private bool IsPlayerShip(Ship ship)
		{
			Ship[] slot = apdat_.countries_[0].shipSlot_;
			for (int i = 0; i < slot.Length; i++)
			{
				if (slot[i] == ship)
				{
					return true;
				}
			}
			return false;
		}

		/** 港の中の船の絵の範囲 (港の表示範囲の中の座標) */
		private int[] GetShipRect(Ship ship)
		{
			ResourceManager res = resShips_[apdat_.GetPortShipResId(ship.type_)];
			if (res == null || res.seb.Length == 0)
			{
				return null;
			}
			return apdat_.GetBRectSeb(res.seb[0], (int)ship.x_ - camX_, (int)ship.y_ - camY_, ship.angle_);
		}

		/** (vx, vy) (港の表示範囲の中の座標) にいる港の中の船. 手前 (後に描く) から. */
		private Ship GetShipAtView(int vx, int vy)
		{
			Vector ships = apdat_.ships_;
			for (int i = ships.Size() - 1; i >= 0; i--)
			{
				Ship ship = (Ship)ships.ElementAt(i);
				if (ship.CheckPortInside() && InRect(GetShipRect(ship), vx, vy))
				{
					return ship;
				}
			}
			return null;
		}

		/** カーソルのマスにいる港の中の船 */
		private Ship GetShipAtCursor()
		{
			int[] pos = apdat_.GetCellCenterPosition(cursorXi_, cursorYi_, null);
			Vector ships = apdat_.ships_;
			for (int i = ships.Size() - 1; i >= 0; i--)
			{
				Ship ship = (Ship)ships.ElementAt(i);
				if (!ship.CheckPortInside())
				{
					continue;
				}
				int[] cell = apdat_.GetCellLocation((int)ship.x_, (int)ship.y_, tmp_);
				// A ship matches if its position lies in the cursor cell, or if its sprite covers
				// the cursor cell's centre. Ships are checked from the end of the list.
				if ((cell[0] == cursorXi_ && cell[1] == cursorYi_) || InRect(GetShipRect(ship), pos[0] - camX_, pos[1] - camY_))
				{
					return ship;
				}
			}
			return null;
		}

		private static bool InRect(int[] rect, int x, int y)
		{
			// Half-open rectangle {x, y, w, h}; a null rect contains nothing.
			return rect != null && x >= rect[0] && x < rect[0] + rect[2] && y >= rect[1] && y < rect[1] + rect[3];
		}

		private void AddTapEffect(int id, int x, int y)
		{
			// The effect needs the component from the last tap release; after ResetTouch it is
			// null and no effect is shown.
			if (tapCom_ != null)
			{
				view_.AddEffect(id, x, y, -1, tapCom_);
			}
		}

		// ==========================================================================
		// touch
		// ==========================================================================

		/**
		 * 港・海図の範囲 (id 17) のタッチ: 押して動かせばドラッグ (港: カメラ, 海図: 照準),
		 * 動かさずに離せばタップ (次の Update で扱う). ボタン (id 6) はキーを送る (GameView).
		 */
		public override bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent com = e.component;
			// Only the view area is handled here; the buttons and other components go to the base
			// class.
			if (com == null || com.id != TOUCH_VIEW)
			{
				return base.OnTouchEvent(e);
			}
			if (e.type == TouchEvent.START)
			{
				touching_ = true;
				dragging_ = false;
				touchX_ = e.x;
				touchY_ = e.y;
				touchCamX_ = camX_;
				touchCamY_ = camY_;
				// In the chart the aim follows the finger from the first contact.
				if (state_ == STATE_MAP)
				{
					AimMap(e.x, e.y);
				}
			}
			else if (e.type == TouchEvent.MOVE)
			{
				if (!touching_)
				{
					return false;
				}
				// A press becomes a drag once the Manhattan move reaches DRAG_START: moving (4, 3)
				// gives 7 ≥ 6. Once dragging, it stays a drag until release.
				if (!dragging_ && System.Math.Abs(e.x - touchX_) + System.Math.Abs(e.y - touchY_) >= DRAG_START)
				{
					dragging_ = true;
				}
				if (state_ == STATE_MAP)
				{
					AimMap(e.x, e.y);
				}
				else if (dragging_)
				{
					// The camera moves by the finger's total offset from the press, measured from
					// the camera saved then, so the map tracks the finger.
					camX_ = touchCamX_ - (e.x - touchX_);
					camY_ = touchCamY_ - (e.y - touchY_);
					ClampCamera();
				}
			}
			else if (e.type == TouchEvent.RELEASE)
			{
				// A release without a drag becomes a tap for the next Update; a release after a
				// drag is dropped.
				if (touching_ && !dragging_)
				{
					tapPending_ = true;
					tapX_ = e.x;
					tapY_ = e.y;
					tapCom_ = com;
				}
				touching_ = false;
				dragging_ = false;
			}
			return false;
		}

		/** 海図の照準をタッチの位置へ */
		private void AimMap(int x, int y)
		{
			apdat_.mapModeCursorX_ = x;
			apdat_.mapModeCursorY_ = y;
			apdat_.FrameMapMode(false);
		}

		/// <summary>
		/// Called on every state or form change so that a press or tap from before the change is
		/// not acted on after it.
		/// </summary>
		private void ResetTouch()
		{
			touching_ = false;
			dragging_ = false;
			tapPending_ = false;
			tapCom_ = null;
		}
	}
}
