/*
 * Draws a banner strip that shows an image picked at random from the banner.dat archive and swaps
 * it for another after 20 seconds. Ten seconds after construction it starts the AdMob view if one
 * exists; while that view runs, the image stops reloading, and once the view has loaded the strip
 * counts as hidden. Draw registers the image as a touch component whose value is the chosen file
 * index. OnTouchEvent uses that value to open the friend form, the restore/billing form or the
 * site. The single instance comes from GetInstance, and the image is static and freed by Unload.
 */
using System;
using java.lang;
using java.util;
using bririlin.unity.ad;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

namespace system.surface
{
using global::form;

public class GameBanner : SurfaceBase
{
	/// <summary>
	/// Index matters: OnTouchEvent treats 0 as the friend banner and 1 as the ad-off banner, and
	/// Load offers only index 0 while no image is loaded.
	/// </summary>
	static readonly string[] FILENAMES = new string[]
	{
		"friend_banner_00.png",
		"ad_off_banner_00.png",

		"park_banner_00.png",
		"park_banner_01.png",
		"park_banner_02.png",
		"park_banner_03.png",
		"park_banner_04.png"
	};

	internal static GameBanner instance_;
	internal IApplication app_;
	internal Canvas canvas_;
	internal global::surface.TouchEffectManager effMan_;
	/// <summary>
	/// Static, so the loaded image is shared across instances; Unload disposes it.
	/// </summary>
	internal static Image image_;
	/// <summary>
	/// Index into FILENAMES of the shown image, or -1 after Unload; it is also the touch value.
	/// </summary>
	internal int current_;
	internal long currentBeginTime_;
	internal long showBeginTime_;
	internal JRandom random_;
	internal bool useAdmob_;
	internal string friendBanner_;

	private GameBanner()
	{
		this.app_ = IApplication.GetCurrentApp();
		this.canvas_ = Canvas.GetInstance();
		this.effMan_ = global::surface.TouchEffectManager.GetInstance();
		this.random_ = new JRandom();
		this.current_ = -1;
		// Starting point of the 10-second delay before Draw starts the ad view.
		this.showBeginTime_ = JSystem.CurrentTimeMillis();
		this.useAdmob_ = true;
	}

	public static GameBanner GetInstance() {
		if(GameBanner.instance_ == null) {
			GameBanner.instance_ = new GameBanner();
		}

		return GameBanner.instance_;
	}

	override public bool IsGameSurface() {
		return false;
	}

	override protected void OnTouchEvent(TouchEvent evt) {
		TouchComponent comp = evt.component;

		switch(evt.type) {
		// Only event type 5 is handled; comp.value carries current_ from Draw, which identifies
		// the tapped banner.
		case 5: {
			if(comp.value == 0) {
				string input = friendBanner_ + "\nhttp://banner-friends.example/friend/?gm=" + kairo.common.cfg.Config.PID + "&dl=store" + "\n\n";

				IApplication app = IApplication.GetCurrentApp();
				FormManager.GetInstance().Push(system.friend.MyFriend.GetInstance().GetCurrentForm());
			}
			else if(comp.value == 1) {
				FormManager fm = FormManager.GetInstance();

				system.billing.MyBilling.GetInstance();
				system.form.BillingForm frmBilling = new system.form.BillingForm(3);
				frmBilling.item_ = system.billing.MyBilling.GetInstance().GetItem(0);
				fm.Push(new system.form.RestoreForm(frmBilling));
			}
			else {
				// Any other banner index opens the site URL from Config.
				Canvas.OpenBrowser(kairo.common.cfg.Config.URL_SITE);
			}

			break;
		}
		}
	}

	override public void Draw(Graphics g) {
		SurfaceManagerBase surfaceManager = this.canvas_.GetSurfaceManager();

		// Nothing is drawn while the surface manager is rotating.
		if( surfaceManager!=null && surfaceManager.IsRotating() ) {
			return;
		}

		if(Visible()) {
			AdMobView admob = this.canvas_.GetAdMobView();

			// Starts the ad view once, 10 s after construction; while it runs, the image banner is
			// no longer reloaded.
			if(this.useAdmob_ && (admob != null) && !admob.IsStart() && (JSystem.CurrentTimeMillis() - this.showBeginTime_ >= 10000)) {
				admob.Start();
			}

			if( (admob == null) || !admob.IsStart()) {
				// Reloads when there is no image or the current one has shown for over 20 s, so
				// banners rotate.
				if(GameBanner.image_ == null || JSystem.CurrentTimeMillis() - this.currentBeginTime_ > 20000) {
					Load();
				}
			}

			//バナー
			g.SetColor(0, 0, 0);
			g.FillRect(GetX(), GetY(), GetWidth(), GetHeight());

			if(GameBanner.image_ != null) {
				// オリジナルとの比率でサイズを調整
				float imageScale = GetHeight() / (float) GameBanner.image_.GetHeight();

				// Scales to the surface height with the aspect kept: a 640x100 image in a
				// 75-px-high surface gives scale 0.75 and 480x75, centred by (GetWidth()-width)/2.
				float width  = GameBanner.image_.GetWidth() * imageScale;
				float height = GameBanner.image_.GetHeight() * imageScale;

				// 描画位置
				float x = (GetWidth()-width)/2;
				float y = GetY();

				if(CheckFirstTouch(0)) {
					g.DrawScaledImage(GameBanner.image_, x, y, width, height, 0, 0, GameBanner.image_.GetWidth(), GameBanner.image_.GetHeight());
				}
				else {
					g.SetRenderMode(1, 240, 15);
					g.DrawScaledImage(GameBanner.image_, x, y, width, height, 0, 0, GameBanner.image_.GetWidth(), GameBanner.image_.GetHeight());
					g.SetRenderMode();
				}

				// ボタン追加
				AddTouchComponent(0, (int)(x-GetX()), (int)(y-GetY()), (int)width, (int)height, current_);
			}
		}
		else {
			// A hidden banner frees its image, so the next visible Draw reloads one.
			Unload();
		}
	}

	override public void RotateClear()
	{
	}

	internal void Load() {
		JarInflater inflater = null;

		try {
			inflater = new JarInflater( Storage.Read(3, false, "banner.dat") );

			this.friendBanner_ = JString.New( inflater.GetData("friend_banner.txt") );

			java.util.Vector images = new java.util.Vector();

			for(int i=0; i<FILENAMES.Length; ++i) {
				// 画像が無い時はフレンズバナーのみ対象にする
				if(GameBanner.image_ == null &&
				   i != 0)
				{
					// Until an image exists, only the friend banner at index 0 is eligible.
					continue;
				}

				// Skipping the current index makes each reload switch banners whenever another is
				// available.
				if(i == this.current_) {
					continue;
				}

				// GetSize returns -1 when the archive lacks that file.
				if(inflater.GetSize(FILENAMES[i]) == -1) {
					continue;
				}

				if(i == 1) {
					bool flag = true;

					// データ/フォームの初期化処理内のみ広告オフバナーを描画しない処理
					{
						// The ad-off banner is withheld while the boot or title form is anywhere
						// on the form stack.
						main.AppData appData = main.AppData.GetInstance();
						FormManager fm = FormManager.GetInstance();

						// 起動・タイトルフォームがある時は広告フリー表示やめとき
						for(int j=0; j<fm.GetFormsNum(); ++j) {
							kairo.unity.form.FormBase form = fm.GetForm(j);

							if(form == appData.frmBoot_ || form == appData.frmTitle_) {
								flag = false;
							}
						}
					}

					if(!flag) {
						continue;
					}
				}

				images.AddElement(new JInteger(i));
			}

			// Unload resets current_ to -1 before the pick; the previous index has already been
			// excluded above.
			Unload();

			if(images.Size() > 0) {
				// Abs of the remainder keeps the index in range when NextInt is negative: -7 % 3
				// is -1, which gives 1.
				int idx = JMath.Abs(random_.NextInt() % images.Size());
				current_ = ((JInteger) images.ElementAt(idx)).IntValue();

				image_ = Image.Load(inflater.GetData(FILENAMES[current_]));

				currentBeginTime_ = JSystem.CurrentTimeMillis();
			}
		}
		catch(System.Exception e) {
			// Any failure leaves no image and current_ at -1; finally closes the archive in every
			// case.
			Unload();
		}
		finally {
			if(inflater != null) {
				inflater.Close();
			}

			inflater = null;
		}
	}

	internal void Unload() {
		if(GameBanner.image_ != null) {
			GameBanner.image_.Dispose();
		}

		GameBanner.image_ = null;
		this.current_ = -1;
	}

	internal bool Visible() {
		// Not visible when the surface top is at or below the app height, or once an ad view has
		// loaded.
		if(this.app_.GetHeight() <= GetY()) {
			return false;
		}

		AdMobView admob = this.canvas_.GetAdMobView();

		if( (admob != null) && admob.IsLoad() ) {
			return false;
		}

		return true;
	}
}
}
