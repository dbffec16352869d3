/*
 * Sets up the friend system for this game: a limit of five friends, invitation mail text chosen by
 * language, and play-bonus settings. Bonuses are paid as tickets through AppData. GetInstance
 * creates the shared instance lazily.
 */
using kairo.unity.util;
using main;
using java.util;
using java.lang;
using java.net;
using java.io;
using kairo.common.cfg;
using surface;
using system.friend.ui;
using kairo.unity.system;

namespace system.friend
{
	/** 
	 * フレンドデータ拡張クラス. 
	 */
	public class MyFriend : FriendData
	{
		/** 
		 * 初期化処理.
		 */
		internal MyFriend() : base()
		{
			//更に拡張してフレンド数変更する場合
			FRIEND_MAX = 5;

			//紹介メール文面
			if(Language.Japanese())
			{
				// Both subjects share one string through a chained assignment. The Japanese branch
				// uses "\n" for line breaks, while the other branch uses "<br>" in the invitation
				// text.
				INTRODUCTION_APPLY_SUBJECT = INTRODUCTION_SUBJECT
					= KairoText.LT("好友申请 住宅梦物语");
				INTRODUCTION_APPLY_TEXT = KairoText.LT(
					"我在安卓版住宅梦物语中\n申请了好友！\n快同意吧。");
				// The store link is added after translation, so only the text in front of it goes
				// through KairoText.LT. Config.PID is inserted into the link.
				INTRODUCTION_TEXT = KairoText.LT(
					"安装安卓版住宅梦物语，\n在好友中搜索\nID：「<0>」。\n\n下载地址在这里\n")
					+ "http://friends.example/friend/?gm=" + Config.PID + "&dl=store";
			}
			else
			{
				INTRODUCTION_APPLY_SUBJECT = INTRODUCTION_SUBJECT
					= KairoText.LT("Friend Request (Dream House Days)");
				INTRODUCTION_APPLY_TEXT = KairoText.LT(
					"I'd like to be friends in Dream House Days for Android. Please approve my request!");
				INTRODUCTION_TEXT = KairoText.LT(
					"Try Dream House Days for Android and search for the ID \"<0>\" to find me.<br><br>You can download the app here:<br>")
					+ "http://friends.example/friend/?gm=" + Config.PID + "&dl=store";
			}

			//プレイ時のボーナス係数
			PLAY_BONUS_INTERVAL_MINUTE = 40; //40分たつ毎に
			// The bonus settings are set after the base constructor runs, so these values replace
			// whatever the base class set.
			PLAY_BONUS_MAX = 20;
			PLAY_NEW_FRIEND_BONUS = 7; //新フレンド登録ボーナス係数
		}

		/** 
		 * ボーナス処理.
		 * @param value ボーナス値.
		 */
		public override void PlayBonus(int value)
		{
			AppData appData = AppData.GetInstance();
			// Every play bonus value is added to the player's tickets.
			appData.AddTicket(value);
		}

		/** 
		 * インスタンスを取得する.
		 * @return FriendDataのインスタンス.
		 */
		public static new MyFriend GetInstance()
		{
			// The instance is created on first use and stored in the instance_ field it shares
			// with the base class; later calls return that same object.
			if (instance_ == null) instance_ = new MyFriend();
			return (MyFriend)instance_;
		}

		/** 
		 * フレンド一覧を取得する.
		 */
		public override Vector CgiGetFriendList()
		{
			bool useCGI = false;
			if(!useCGI) return base.CgiGetFriendList();

			Vector apply = new Vector();
			Vector friend = new Vector();
			byte[] buf = KairoBase.Connect("friend/friend_get.php");
			if(0 == buf.Length)
			{
				return friendList_;
			}
			string[] splitBuf = StringUtil.Split(JString.New(buf), ",");
			for(int i = 0; i < splitBuf.Length; ++i)
			{
				Friend f = new Friend(splitBuf[i]);
				//状態で分離し、適正順列に格納する
				if(Friend.STATE_APPLY == f.state_.Get())
				{
					apply.AddElement(f);
				}
				else if(Friend.STATE_FRIEND == f.state_.Get())
				{
					friend.AddElement(f);
				}
			}

			friendList_.RemoveAllElements();
			for(int i = 0; i < friend.Size(); ++i)
			{
				friendList_.AddElement(friend.ElementAt(i));
			}

			applyList_.RemoveAllElements();
			for(int i = 0; i < apply.Size(); ++i)
			{
				applyList_.AddElement(apply.ElementAt(i));
			}

			return friendList_;
		}

	}
}
