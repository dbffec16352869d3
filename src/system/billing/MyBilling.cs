/*
 * Defines the sellable products and applies purchase outcomes to the game through a single billing
 * manager. Init hands the product table to the base Init. ExecuteApplyTask routes each task: gifts
 * with talk text show a talk form and are applied, type 0 tasks are applied directly or through a
 * notice form unless tickets would pass 999, and type 1 tasks are cancelled. Provisioning and
 * Cancel set a touch value on the top form and save for the ad product, and Provisioning adds
 * tickets, before deferring to the base class.
 */
using System;
using kairo.unity.ui;
using kairo.unity.util;
using form;
using system.billing.ui;
using main;
using system;

namespace system.billing
{
public class MyBilling : BillingManager
{
	internal static IApplication app_;
	internal static FormManager fm_;
	internal static AppData apdat_;
	
	public const int ITEM_AD_OFF = 0;
	public const int TICKET_MAX = 999;
	
	public const string TICKET_PRODUCT = "ticket";
	
	public const int SHOP_OWNER = 4;
	
	private MyBilling()
	{
		app_ = IApplication.GetCurrentApp();
		fm_ = (FormManager) app_.GetFormManager();
		apdat_ = AppData.GetInstance();
		BASE64_PUBLIC_KEY = new SecureString("YOUR_BASE64_PUBLIC_KEY");
	}
	
	private string[][] GetBillingTable()
	{
		// Japanese gets names through Language.LT, other languages fixed English names; each row
		// has seven strings, the fourth being the name.
		bool ja = Language.Japanese();
		return new string[][] {
			new string[] {"00", "0000", "ad_off_case0", ja ? Language.LT("关闭广告+横屏旋转", ""): "Remove ads", "", "0", ""},
			new string[] {"10", "1100", "ticket_1_case0", ja ? Language.LT("券|张|张", ""): "Ticket||Ticket", "", "0", ""},
			new string[] {"20", "0100", "ticket_10_case0_00", ja ? Language.LT("券|张|张套装", ""): "Tickets||Tickets", "", "0", ""},
			new string[] {"21", "0100", "ticket_10_case0_01", ja ? Language.LT("券|张|张套装", ""): "Tickets||Tickets", "", "0", ""},
		};
	}
	
	public static MyBilling GetInstance()
	{
		if (instance_ == null) {
			instance_ = new MyBilling();
		}
		return (MyBilling) instance_;
	}
	
	public void Init()
	{
		Init(GetBillingTable());
	}
	
	public override bool ExecuteApplyTask(ApplyTask task)
	{
		if (task.IsGift() && task.talkText_ != null) {
			fm_.Push(SubForm.MakeTalkForm(
						task.talkCharaId_,
						SecureString.ToString(task.talkText_),
						""));
			Provisioning(task);
			return true;
		} else if (task.type_ == 0) {
			// A ticket grant past TICKET_MAX is refused, e.g. 995 held plus 10 returns false.
			if (task.IsItem() && task.provisionType_.Equals(TICKET_PRODUCT) && apdat_.save_.ints[32] + task.provisionValueI_.Get() > TICKET_MAX) {
				return false;
			}
			// noticeflagがtrueならチケット補填フォーム
			if (task.notice_) {
				fm_.Push(new form.BillingForm(4, task));
			} else {
				Provisioning(task);
			}
		} else if (task.type_ == 1) {
			Cancel(task);
		}
		return true;
	}

	public override void Provisioning(ApplyTask task)
	{
		string type = SecureString.ToString(task.provisionType_);
		int value = task.provisionValueI_.Get();
		
		if (type.Equals("ad")) {
			kairo.unity.form.FormBase tform = fm_.GetTopForm();
			// Stores -1 under the 11<<16 key, then writes the system save, ignoring failures.
			tform.SetTouchValue((11<<16), -1);
			try {
				apdat_.SaveSystem();
			} catch (Exception e) {}
			if (task.notice_) {
				// With notice, an event and three talk forms are pushed onto the top form.
				fm_.Push(tform, SubForm.MakeEvent("0," +
						KairoText.LT("画面更宽<br>以及<co=60,100,200>横向旋转</co><br>已成为可能!"), ""));
				fm_.Push(tform, SubForm.MakeTalkForm(0,
						KairoText.LT("已经消除广告显示了！"), ""));
				fm_.Push(tform, SubForm.MakeTalkForm(0,
						KairoText.LT("而且还对应画面旋转了！！在菜单的｢系统｣-｢设定变更｣中可以切换横向旋转的ON/OFF。"), ""));
				fm_.Push(tform, SubForm.MakeTalkForm(0,
						KairoText.LT("改变画面，<br>以全新的氛围继续经营吧！"), ""));
			}
		} else if (type.Equals(TICKET_PRODUCT)) {
			apdat_.AddTicket(value);
		}
		
		base.Provisioning(task);
	}
	
	public override void Cancel(ApplyTask task)
	{
		string type = SecureString.ToString(task.provisionType_);
		int value = task.provisionValueI_.Get();

		if (type.Equals("ad")) {
			int orientation = app_.GetOrientation();
			// A screen wider than tall moves the stored orientation on by one, wrapping at 4, e.g.
			// 3 becomes 0.
			if (app_.GetWidth() > app_.GetHeight()) {
				orientation = (orientation +1) %4;
			}
			kairo.unity.form.FormBase tform = fm_.GetTopForm();
			tform.SetTouchValue((11<<16), orientation);
			try {
				apdat_.SaveSystem();
			} catch (Exception e) {}
		}
		
		base.Cancel(task);
	}
	
	public override bool CheckPlayingGame()
	{
		// Beyond the base check, a live bottom form with an id other than 0 or 1 counts as
		// playing.
		if (base.CheckPlayingGame()) {
			return true;
		}
		kairo.unity.form.FormBase fl = fm_.GetForm(0);
		if (fl != null && fl.IsAlive()) {
			int id = fl.GetId();
			if (id != 0 &&
					id != 1) {
				return true;
			}
		}
		return false;
	}
}
}
