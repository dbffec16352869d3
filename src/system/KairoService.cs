/*
 * Ties the billing, friend and lineup singletons into the base service's lifecycle. OnInit
 * initialises the three, and OnStart runs blocking start-up steps in order: a version check that
 * opens the store page and closes every form, a retried billing refresh, friend name entry and
 * registration, and a lineup screen. Update runs each tick and starts a background thread to apply
 * pending purchases when the bottom form changes. The system data hooks stream billing, friend and
 * lineup data in a fixed order, while the game data hooks cover only billing and friend.
 */
using kairo.unity.system;
using java.lang;
using java.io;
using surface;
using kairo.unity.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;

namespace system
{
public class KairoService : kairo.unity.system.KairoBase
{
	private static main.AppData apdat_;
	private static system.billing.MyBilling billing_;
	private static system.friend.MyFriend friend_;
	private static system.lineup.MyLineup lineup_;
	
	/// <summary>
	/// Non-null while an apply thread runs; its finally clears it so another can start.
	/// </summary>
	private JThread provideThread_;
	/// <summary>
	/// Cleared when an apply attempt throws or leaves a consume still pending, which stops
	/// automatic attempts.
	/// </summary>
	private bool autoProvision_ = true;
	/// <summary>
	/// Starts at -1 so the first non-zero form id counts as a change.
	/// </summary>
	private int lastFormId_ = -1;
	
	/// <summary>
	/// Flags sit above the low 16 bits, e.g. FLAG_BILLING_IN is 0x20000, except the system save
	/// bonus at bit 0.
	/// </summary>
	public const int FLAG_BILLING_LIST_ERR = 1<<16;	//0x10000
	public const int FLAG_BILLING_IN = 1<<17;			//0x20000
	public const int FLAG_BILLING_OUT = 1<<18;			//0x40000
	public const int FLAG_BILLING_NOTES = 1<<19;		//0x80000
	public const int FLAG_BILLING_CONFIRM = 1<<20;		//0x100000
	public const int FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 0x200000;
	public const int FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 0x000001;
	
	private KairoService() : base()
	{
		apdat_ = main.AppData.GetInstance();
		billing_ = system.billing.MyBilling.GetInstance();
		friend_ = system.friend.MyFriend.GetInstance();
		lineup_ = system.lineup.MyLineup.GetInstance();
	}
	
	public static KairoService GetInstance()
	{
		if (instance_ == null) {
			instance_ = new KairoService();
		}
		
		return (KairoService) instance_;
	}
	
	protected override void OnInit()
	{
		billing_.Init();
		friend_.Init();
		lineup_.Init();
	}
	
	public override void OnStart()
	{
		global::form.FormManager fm = global::form.FormManager.GetInstance();
		
		// An outdated app shows a dialog, waits for it to close, opens the store page for this
		// package and removes all forms, ending start-up there.
		if (appliVersion_ < GetLatestVersion()) {
			global::form.SubForm f = global::form.SubForm.MakeDialog(KairoText.LT("进行版本升级"));
			fm.Push(f);
			// Blocks by polling every 10 ms until the dialog is no longer usable.
			while (f.CheckUsable()) {
				try {
					JThread.Sleep(10);
				} catch (System.Exception e) {}
			}
			string packageName = IApplication.GetCurrentApp().GetPackageName();
			Canvas.OpenBrowser("market://details?id="+packageName+"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D"+packageName+"_lite%26utm_campaign%3Dbanner");
			fm.RemoveAllForms();
			return;
		}
		
		// Up to three attempts one second apart; after three failures start-up goes on without
		// raising.
		for (int i=0; i<3; i++) {
			try {
				billing_.UpdateBillingItems(false);
				billing_.UpdateApplyTask(false);
				break;
			} catch (System.Exception e) {
				JThread.Sleep(1000);
			}
		}
		// A user with an id but no registered friend enters a name, then gets random friends.
		if (CheckUserId() && !friend_.CheckRegistFriend()) {
			system.form.FriendForm f = new system.form.FriendForm(system.form.FriendForm.TYPE_INPUT_NAME);
			fm.Push(f);
			while (f.CheckUsable()) {
				try {
					java.lang.JThread.Sleep(10);
				} catch (System.Exception e) {}
			}
			friend_.UpdateRandomFriend();
		}
		
		//友達検索・新規ユーザー対応
		if (friend_.CheckRegistFriend()) {
			// A failed registration is logged when printing is on and does not stop start-up.
			try {
				friend_.CgiRegistFriend(SecureString.ToString(friend_.friSave_.strs[system.friend.ui.FriendData.FRISAVES_FRIEND_NAME]),
						friend_.friSave_.ints[system.friend.ui.FriendData.FRISAVEI_MINUTE_MY].Get());
				friend_.RefreshFriendList();
			} catch (System.Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
			}
			//待機中キャラ数不足を補給
			if (friend_.friendList_.Size() < friend_.FRIEND_MAX) {
				friend_.UpdateRandomFriend();
			}
		}
		
		system.billing.ui.BillingItem bitem = billing_.GetItem(0);
		// The lineup starts only when billing item 0 is in state 0 and this is not the first
		// start.
		if (bitem.GetState() == 0 && startCount_>1) {
			lineup_.Start();
		}
		
		// get my lineup
		system.lineup.MyLineup lineup = system.lineup.MyLineup.GetInstance();
		if (lineup.CheckShowableLineup()) {
			system.form.LineupForm f = new system.form.LineupForm(system.form.LineupForm.TYPE_MAIN);
			fm.Push(f);
			while (f.CheckUsable()) {
				try {
					JThread.Sleep(10);
				} catch (System.Exception e) {}
			}
			try {
				// A further 500 ms pause follows the lineup form closing.
				JThread.Sleep(500);
			} catch (System.Exception e) {}
		}
	}
	
	protected override void Connected(string cgi, byte[] send, bool split)
	{
		base.Connected(cgi, send, split);
		
		// A logged-in session also registers market purchases; failures are ignored.
		if (login_) {
			try {
				system.billing.ui.BillingManager billing = system.billing.ui.BillingManager.GetInstance();
				billing.ConnectRegistMarketPurchase();
			} catch (System.Exception e) {
			}
		}
	}
	
	public override void Update()
	{
		base.Update();
		if (!start_) {
			return;
		}
		global::form.FormManager fm = global::form.FormManager.GetInstance();
		FormBase form = fm.GetForm(0);
		if (autoProvision_) {
			// At most one attempt per change of bottom form, never for form id 0, and only when no
			// thread runs; with nothing to consume, the apply task is updated on this thread
			// instead.
			if (provideThread_ == null && form.GetId() != lastFormId_ && form.GetId() != 0) {
				if (billing_.CheckNextConsume()) {
					// Registers and updates apply tasks; its finally always tells the connect form
					// to close and frees the thread slot.
					provideThread_ = new JThread(new System.Threading.ThreadStart(
						delegate(){
							try {
								system.billing.ui.BillingManager bm = system.billing.ui.BillingManager.GetInstance();
								bm.RegistApplyTask(true);
								bm.UpdateApplyTask(true);
								if (bm.CheckNextConsume()) {
									autoProvision_ = false;
								}
								return;
							} catch (System.Exception e) {
								if (Config.PRINT) {
									Log.Info(e);
								}
								autoProvision_ = false;
							} finally {
								system.form.ConnectForm.close_ = true;
								provideThread_ = null;
							}
						}));
					// Cleared before the thread starts, so a thread that ends before the connect
					// form is up still closes it.
					system.form.ConnectForm.close_ = false;
					provideThread_.Start();
					try {
						// A thread that finishes within these 20 ms has already cleared
						// provideThread_, so no connect form is pushed.
						JThread.Sleep(20);
					} catch (System.Exception e) {}
					if (provideThread_ != null) {
						fm.Push(new system.form.ConnectForm());
					}
				} else {
					billing_.UpdateApplyTask(true);
				}
			}
		}
		// Recorded on every tick after start, whether or not an attempt ran.
		lastFormId_ = form.GetId();
	}
	
	public override void Finish()
	{
		if (billing_ != null) {
			billing_.Finish();
		}
		
		base.Finish();
	}
	
	protected override void OnLoad(InputStream stream)
	{
		// The order billing, friend, lineup must match OnWrite.
		billing_.Load(StreamUtil.Read(stream, true));
		friend_.Load(StreamUtil.Read(stream, true));
		lineup_.Load(StreamUtil.Read(stream, true));
	}
	
	protected override void OnWrite(OutputStream os)
	{
		StreamUtil.Write(os, billing_.Write(), true);
		StreamUtil.Write(os, friend_.Write(), true);
		StreamUtil.Write(os, lineup_.Write(), true);
	}
	
	/// <summary>
	/// Lineup takes no part in new, loaded or written game data.
	/// </summary>
	protected override void OnNewGame(bool take)
	{
		billing_.NewGame(take);
		friend_.NewGame(take);
	}
	
	protected override void OnLoadGame(InputStream stream)
	{
		billing_.LoadGame(StreamUtil.Read(stream, true));
		friend_.LoadGame(StreamUtil.Read(stream, true));
	}
	
	protected override void OnWriteGame(OutputStream os)
	{
		StreamUtil.Write(os, billing_.WriteGame(), true);
		StreamUtil.Write(os, friend_.WriteGame(), true);
	}
	
	/// <summary>
	/// Both save paths write only the system save.
	/// </summary>
	public override void Save() {
		apdat_.SaveSystem();
	}
	
	public override void SaveAll() {
		apdat_.SaveSystem();
	}
}
}
