/*
 * Builds and lays out three screen surfaces, the game view, the pad and the banner, through one
 * instance registered with the canvas. Setup must run first: it records whether the first screen
 * size was wide, loads cached view and pad settings, and adds the surfaces to the inherited
 * surface list. AdjustSurfaceLayout then sizes the square view, picks a pad mode from the height
 * left over, switches fullscreen to match, and puts the banner in a strip of one twelfth of the
 * screen height. Draw and DrawComponents add touch effects and touch-range outlines on top of the
 * base drawing.
 */
using System;
using Screen = UnityEngine.Screen;

using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.unity.io;

namespace surface
{
public class SurfaceManager : kairo.unity.surface.SurfaceManagerBase
{
	internal static SurfaceManager instance_;
	public static GameView view_;
	public static GamePad gpad_;
	public static system.surface.GameBanner gban_;
	/// <summary>
	/// True when the first size was landscape, or portrait when the app is sideways; layout swaps
	/// width and height whenever the current size disagrees with it.
	/// </summary>
	internal bool wide_;
	internal bool layoutMode_;
	
	private SurfaceManager()
	{
	}
	
	public static void Setup()
	{
		if (instance_ != null) {
			return;
		}
		instance_ = new SurfaceManager();
		
		// 最初のスクリーンサイズで縦横
		IApplication app = IApplication.GetCurrentApp();
		if (!app.IsSide()) {
			// E.g. 800x480 when not sideways gives true, while the same size sideways gives false.
			instance_.wide_ = app.GetWidth()>app.GetHeight();
		} else {
			instance_.wide_ = app.GetWidth()<app.GetHeight();
		}
		
		Canvas c = Canvas.GetInstance();
		c.SetSurfaceManager(instance_);
		
		// キャッシュ値読み込み
		JarInflater i = null;
		// A missing or unreadable cache is swallowed and setup goes on; view settings are read
		// before pad settings from the same reader, so the order must match the stored data.
		try {
			i = new JarInflater(Storage.Read(3, false, "system.dat"));
			GameView.Load(i);
			GamePad.Load(i);
		} catch (Exception) {
		} finally {
			if (i != null) {
				i.Close();
			}
			i = null;
		}
		
		// サーフェイスセット
		instance_.surfaceList_.Add(view_ = GameView.GetInstance());
		instance_.surfaceList_.Add(gpad_ = GamePad.GetInstance());
		instance_.surfaceList_.Add(gban_ = system.surface.GameBanner.GetInstance());
	}
	
	/// <summary>
	/// Returns without changes when no form is open; a pad height of zero on entry marks the first
	/// layout, the only pass that waits for the fullscreen switch.
	/// </summary>
	public override void AdjustSurfaceLayout()
	{
		main.AppData apdat = main.AppData.GetInstance();
		Canvas canvas = Canvas.GetInstance();
		TouchEffectManager effMgr = TouchEffectManager.GetInstance();
		form.FormManager fm = form.FormManager.GetInstance();
		if (fm.GetFormsNum() == 0) {
			return;
		}
		fm.GetForm(0);
		
		// 初回nullか
		bool initPadHeight = (gpad_.GetHeight() == 0);
		
		// admobView
		UpdateAdMobView();
		
		if (!canvas.IsGetStatusBarHeight()) {
			canvas.GetStatusBarHeight();
		}
		if (!canvas.IsGetStatusBarPosition()) {
			canvas.GetStatusBarPosition();
		}
		
		// displaying wide
		IApplication app = IApplication.GetCurrentApp();
		int width = app.GetWidth();
		int height = app.GetHeight();
		int width2 = canvas.GetWidth2();
		int height2 = canvas.GetHeight2();
		// When the current orientation differs from the one recorded in wide_, width and height
		// are swapped so layout keeps the recorded orientation.
		if ((!wide_ && ((!app.IsSide() && width>height) || (app.IsSide() && width<height))) ||
			(wide_ && ((!app.IsSide() && width<height) || (app.IsSide() && width>height)))) {
			int tmp = width;
			width = height;
			height = tmp;
			height2 = width2;
		}

		// バナー領域
		height -= Screen.height/12;
		// Both heights lose the banner strip, e.g. 100 pixels on a 1200 pixel screen.
		height2 -= Screen.height/12;
		
		float viewRatio = app.GetScaleRatio(true);
		// Ratios are percentages on a 240 unit view, so a ratio of 200 gives 480.
		float viewSize = 240f*viewRatio/100f;
		float padSize = 320f;
		
		// scale
		view_.SetScaleRatio(app.GetScaleRatio(false));
		// Makes the 320 unit pad scale to the view size, e.g. 480 gives a pad ratio of 150.
		gpad_.SetScaleRatio(viewSize*100/padSize);
		
		// convert
		//	dimension
		int orgViewWidth = view_.GetWidth();
		// Sizes before layout are kept so effects on a resized surface can be dropped.
		int orgViewHeight = view_.GetHeight();
		int orgPadWidth = gpad_.GetWidth();
		int orgPadHeight = gpad_.GetHeight();
		float viewRatio2 = view_.GetScaleRatio();
		float padRatio2 = gpad_.GetScaleRatio();
		//	view面
		view_.SetSize((int) (240f*viewRatio2/100f +0.01f), (int) (240f*viewRatio2/100f +0.01f));
		//	pad面
		gpad_.SetSize(view_.GetWidth(), height2);
		
		// The +0.01f before truncation keeps results like 64.9999 from falling to 64.
		int full = (int) (GamePad.SIZE_FULL*padRatio2/100f +0.01f);
		int plain = (int) (GamePad.SIZE_PLAIN*padRatio2/100f +0.01f);
		int plainMin = (int) (GamePad.SIZE_PLAIN_MIN*padRatio2/100f +0.01f);
		// E.g. height 1100 with a 480 view leaves 620 for the pad.
		int remHeight = height - view_.GetHeight();
		// 初期値
		int nextGMode = gpad_.GetMode();
		// pad面高さフル・表示状態によって、状態強制変更
		if (remHeight < plainMin) {
			// Mode 2 when even the minimum plain pad does not fit, mode 1 when the full pad does
			// not fit, otherwise the saved mode from slot 18, or 1 without a system save.
			nextGMode = 2;
		} else if (remHeight < full) {
			nextGMode = 1;
		} else {
			int savedMode;
			if (apdat.sysSave_ != null && apdat.sysSave_.ints != null) {
				savedMode = apdat.sysSave_.ints[18];
			} else {
				savedMode = 1;
			}
			nextGMode = savedMode;
		}
		if (nextGMode != gpad_.GetMode()) {
			gpad_.SetMode(nextGMode);
		}
		
		// pad面の高さ
		int padHeight = 0;
		// Mode 1 takes plain capped by the room left after the status bar, e.g. room 120 with
		// plain 130 gives 120; mode 2 leaves height zero.
		if (nextGMode == 0) {
			padHeight = full;
		} else if (nextGMode == 1) {
			remHeight -= canvas.GetStatusBarHeight();
			padHeight = remHeight < plain ? remHeight : plain;
		}
		gpad_.SetHeight(padHeight);
		
		// 強制フルスクリーン設定・解除
		bool displayStatusBar = false;
		if (nextGMode == 2) {
			displayStatusBar = true;
		}
		// Only mode 2 turns fullscreen on; other modes turn it off if it is on.
		if (displayStatusBar != canvas.IsFullscreen()) {
			canvas.Fullscreen(displayStatusBar);
			if (initPadHeight) { //初回アップデート時のみフルスクリーン切り替え待ち・それ以後気にしない
				try {
					java.lang.JThread.Sleep(100);
				} catch (Exception e) {}
			}
		}
		// Read again because the fullscreen switch may change the canvas size.
		width2 = canvas.GetWidth2();
		height2 = canvas.GetHeight2();

		// バナー領域
		height2 -= Screen.height/12;
		// フルで表示領域計算
		int gameTop = 0;
		if (nextGMode != 2) {
			if (layoutMode_) {
				// In layout mode this scaled viewport value caps the view height.
				gameTop = (int)(app.GetViewport()[1]* viewRatio2/100f +0.01f);
			}
			view_.SetHeight(height2 - padHeight);
			if (0 < gameTop && gameTop < view_.GetHeight()) {
				view_.SetHeight(gameTop);
			}
			// Centred horizontally and bottom-aligned just above the pad, e.g. canvas 720 wide and
			// view 480 gives x 120.
			view_.SetLocation((width2-view_.GetWidth())/2, height2 - (view_.GetHeight() + padHeight));
		} else {
			view_.SetSize(width2, height2);
			view_.SetLocation(0, 0);
		}
		// 枠線調整
		gpad_.SetSize(width2, height2);
		gpad_.SetLocation((width2-gpad_.GetWidth())/2, 0);
		// A view taller than its room would get a negative y, so it is clamped to the top.
		if (view_.GetY() < 0) {
			view_.SetLocation(view_.GetX(), 0);
		}
		if (orgPadWidth != gpad_.GetWidth() || orgPadHeight != gpad_.GetHeight()) {
			effMgr.RemoveSurface(gpad_);
		}
		if (orgViewWidth != view_.GetWidth() || orgViewHeight != view_.GetHeight()) {
			effMgr.RemoveSurface(view_);
		}
		
		// The banner uses the possibly swapped width and sits right below the canvas area.
		gban_.SetLocation(0,height2);
		gban_.SetSize(width, Screen.height/12);
	}
	
	public override void Draw(Graphics g)
	{
		Canvas canvas = Canvas.GetInstance();
		TouchEffectManager effMgr = TouchEffectManager.GetInstance();
		
		base.Draw(g);
		
		// タッチ部分表示
		effMgr.Draw(g);
		effMgr.Frame();
	}
	
	public override void DrawComponents(Graphics g)
	{
		// Outlines are drawn only with touch ranges enabled and while the pad or view is touched.
		if (gpad_.visibleTouchRange_) {
			if ((gpad_.IsTouch() || view_.IsTouch())) {
				base.DrawComponents(g);
			}
		}
	}
	
	/// <summary>
	/// Called at the start of each layout, so the plain pad size of 65 set here is what the mode
	/// thresholds use.
	/// </summary>
	public void UpdateAdMobView()
	{
		Canvas canvas = Canvas.GetInstance();
		system.KairoService service = system.KairoService.GetInstance();
		system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
		
		Config.ADMOB_ENABLE = false;
		canvas.UpdateAdMobView();
		GamePad.SIZE_PLAIN = 65;
	}
	
	
	/**
	 * レイアウトモード
	 * @param enable	true:ゲーム画面領域いっぱいを使う
	 */
	public void SetLayoutMode(bool enable)
	{
		layoutMode_ = enable;
	}
	
	/**
	 * レイアウトモードか
	 */
	public bool IsLayoutMode()
	{
		return layoutMode_;
	}
	
}
}
