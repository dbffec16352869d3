/*
 * Keeps the player's friend state and talks to the friend server. friSave_ holds six ints, a name
 * string and two byte blobs. Load rebuilds it from bytes and unpacks the blobs into friendHistory_
 * and newFriendList_, and Write packs those lists back first, so the lists persist only through
 * that pair. RefreshFriendList fetches the server list through CgiGetFriendList, compares each
 * friend's reported minutes with the history, adds the gain to the diff and total counters, then
 * saves through KairoBase. UpdatePlayTime, called repeatedly, counts the player's own minutes and
 * pushes a bonus form while new friends or enough banked minutes are pending.
 */
using System;
using kairo.unity.system;
using kairo.unity.util;
using kairo.unity.ui;
using form;

namespace system.friend.ui
{

	using JString = java.lang.JString;
	using JSystem = java.lang.JSystem;
	using StringEx = java.lang.StringEx;
	using URLEncoder = java.net.URLEncoder;
	using ByteArrayInputStream = java.io.ByteArrayInputStream;
	using ByteArrayOutputStream = java.io.ByteArrayOutputStream;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;
	using Vector = java.util.Vector;
	using JTool = java.util.JTool;
	using FormBase = kairo.unity.form.FormBase;
	using BririlinPlugin = bririlin.unity.native.BririlinPlugin;
	using SecureInt = kairo.unity.util.SecureInt;
	using SecureProperty = kairo.unity.util.SecureProperty;
	using SecureString = kairo.unity.util.SecureString;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using StringUtil = kairo.unity.util.StringUtil;
	using FormManager = global::form.FormManager;
	using FriendForm = system.form.FriendForm;

	/// <summary>
	/// GetInstance returns instance_, which nothing here assigns, so it stays null until other code
	/// sets it; PlayBonus is left to the subclass.
	/// </summary>
	public abstract class FriendData
	{
		internal static FriendData instance_;

		public static readonly SecureProperty[] defFriSaveP_ = new SecureProperty[] {};
		/// <summary>
		/// Defaults for the six int slots, indexed by the FRISAVEI_ constants; FRISAVEI_END equals
		/// the slot count.
		/// </summary>
		public static readonly int[] defFriSaveI_ = new int[] {0, 0, 0, 0, 0, 0};
		public static readonly long[] defFriSaveL_ = new long[] {};
		/// <summary>
		/// One string slot, the friend name; CheckRegistFriend treats an empty name as not
		/// registered.
		/// </summary>
		public static readonly String[] defFriSaveS_ = new String[] {""};
		/// <summary>
		/// Two blob slots, indexed by FRISAVEB_FRIEND_HISTORY and FRISAVEB_NEW_FRIEND.
		/// </summary>
		public static readonly byte[][] defFriSaveB_ = JTool.MakeArray<byte[][]>(2, 0);

		/// <summary>
		/// Replaced wholesale by Load, so a reference to the old object taken before a load no
		/// longer reflects the saved state.
		/// </summary>
		public SecureProperty friSave_;

		public const int FRISAVEP_END = 0;

		public const int FRISAVEI_FLAG = 0;

		/// <summary>
		/// Raised by one by UpdatePlayTime for every 60 counted seconds.
		/// </summary>
		public const int FRISAVEI_MINUTE_MY = 1;

		/// <summary>
		/// Set by Load to the TOTAL value that was just loaded.
		/// </summary>
		public const int FRISAVEI_MINUTE_PREVIOUS = 2;

		/// <summary>
		/// Friend minutes gained and not yet paid out; GetPlayBonus divides it by
		/// PLAY_BONUS_INTERVAL_MINUTE.
		/// </summary>
		public const int FRISAVEI_MINUTE_DIFF = 3;

		/// <summary>
		/// Running sum of friend minute gains, raised by the same amount as DIFF in
		/// RefreshFriendList.
		/// </summary>
		public const int FRISAVEI_MINUTE_TOTAL = 4;

		public const int FRISAVEI_SAVE_VERSION = 5;

		public const int FRISAVEI_END = 6;

		public const int FRISAVE_FLAG_ABOUT_FRIEND = 1;

		public const int FRISAVEL_END = 0;

		public const int FRISAVES_FRIEND_NAME = 0;

		public const int FRISAVES_END = 1;

		public const int FRISAVEB_FRIEND_HISTORY = 0;

		public const int FRISAVEB_NEW_FRIEND = 1;

		public const int FRISAVEB_END = 2;

		/// <summary>
		/// Sent as the max query parameter on apply and approve requests.
		/// </summary>
		public int FRIEND_MAX = 5;

		public String INTRODUCTION_APPLY_SUBJECT = KairoText.LT("好友申请 住宅梦物语");

		public String INTRODUCTION_APPLY_TEXT = KairoText.LT("我在安卓版住宅梦物语中\n申请了好友！\n快同意吧。");

		public String INTRODUCTION_SUBJECT = KairoText.LT("好友申请 住宅梦物语");

		public String INTRODUCTION_TEXT = KairoText.LT("安装安卓版住宅梦物语，\n在好友中搜索\nID：「<0>」。\n\n下载地址在这里\n") + "http://portal.example/friend/?gm=" + kairo.common.cfg.Config.PID + "&dl=store";

		/// <summary>
		/// Set by UpdateRandomFriend; null when the last lookup found nothing or failed.
		/// </summary>
		private Friend randomFriend_;

		/// <summary>
		/// Filled by CgiGetFriendList with entries whose state is STATE_FRIEND; applyList_ gets the
		/// STATE_APPLY entries.
		/// </summary>
		public Vector friendList_ = new Vector();

		public Vector applyList_ = new Vector();

		/// <summary>
		/// Friends first seen as STATE_FRIEND during RefreshFriendList; stored in the new-friend
		/// blob, and while non-empty UpdatePlayTime offers the new-friend bonus.
		/// </summary>
		public Vector newFriendList_ = new Vector();

		/// <summary>
		/// Last known minutes and state per friend ID, used to turn the server's running minute
		/// totals into increments; a state of -1 marks a friend no longer on the server list.
		/// </summary>
		private Vector friendHistory_ = new Vector();

		/// <summary>
		/// True when the last RefreshFriendList met an ID missing from the history, applicants
		/// included.
		/// </summary>
		private bool friendDataUpdated_;

		public bool alreadyCheckPlayTimeBonus_;

		public bool alreadyCheckNewFriendBonus_;

		/// <summary>
		/// -1 means the play-time clock has not started; the first UpdatePlayTime call sets it.
		/// </summary>
		private long playTimeBegin_ = -1L;

		/// <summary>
		/// Seconds counted toward the next minute of MINUTE_MY.
		/// </summary>
		private long playTimeSec_;

		public int PLAY_BONUS_INTERVAL_MINUTE = 40;

		public int PLAY_BONUS_MAX = 20;

		public int PLAY_NEW_FRIEND_BONUS = 7;

		public SecureInt previousUpdateMinute_ = new SecureInt(-1);

		public static FriendData GetInstance()
		{
			return instance_;
		}

		public abstract void PlayBonus(int value);

		internal FriendData()
		{
			friSave_ = new SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
		}

		public void Init()
		{
		}

		/// <summary>
		/// A fresh SecureProperty is built before loading, so nothing from the previous state
		/// carries over.
		/// </summary>
		public void Load(byte[] data)
		{
			friSave_ = new SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
			friSave_.Load(data);
			// Must follow Load, because the blobs it decodes come from data.
			UnpackFriendBinalyData();
			// backup prev value
			friSave_.ints[FRISAVEI_MINUTE_PREVIOUS] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL]);
		}

		public byte[] Write()
		{
			// Packing first puts the current lists into the blobs; otherwise ToByteArray would
			// write whatever the blobs last held.
			PackFriendBinalyData();
			return friSave_.ToByteArray();
		}

		/// <summary>
		/// Like LoadGame, this only resets the bonus-check flags; the argument is not used.
		/// </summary>
		public void NewGame(bool take)
		{
			InitializeData();
		}

		public void LoadGame(byte[] data)
		{
			InitializeData();
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = null;
			try
			{
				os = new ByteArrayOutputStream();
				return os.ToByteArray();
			}
			finally
			{
				if (os != null)
				{
					os.Close();
				}
				os = null;
			}
		}

		/// <summary>
		/// Each blob holds an int count followed by each element's Serialize output, the layout
		/// UnpackFriendBinalyData reads back.
		/// </summary>
		private void PackFriendBinalyData()
		{
			ByteArrayOutputStream os = null;
			try
			{
				// friendHistory_
				os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, friendHistory_.Size());
				for (int i = 0; i < friendHistory_.Size(); ++i)
				{
					FriendPlayTimeData d = (FriendPlayTimeData) friendHistory_.ElementAt(i);
					d.Serialize(os);
				}
				friSave_.bins[FRISAVEB_FRIEND_HISTORY] = os.ToByteArray();
				os.Close();

				// newFriendList_
				os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, newFriendList_.Size());
				for (int i = 0; i < newFriendList_.Size(); ++i)
				{
					Friend f = (Friend) newFriendList_.ElementAt(i);
					f.Serialize(os);
				}
				friSave_.bins[FRISAVEB_NEW_FRIEND] = os.ToByteArray();
				os.Close();
			}
			finally
			{
				if (os != null)
				{
					os.Close();
				}
				os = null;
			}
		}

		/// <summary>
		/// Returns before touching either list when the history blob is null or empty, so
		/// newFriendList_ then keeps its current contents as well.
		/// </summary>
		private void UnpackFriendBinalyData()
		{
			ByteArrayInputStream @is = null;
			if (friSave_.bins[FRISAVEB_FRIEND_HISTORY] == null || friSave_.bins[FRISAVEB_FRIEND_HISTORY].Length == 0)
			{
				return;
			}
			try
			{
				// friendHistory_
				friendHistory_.Clear();
				@is = new ByteArrayInputStream(friSave_.bins[FRISAVEB_FRIEND_HISTORY]);
				// An empty stream leaves the list cleared rather than reading a count.
				if (@is.Available() > 0)
				{
					int siz = StreamUtil.ReadInt(@is);
					for (int i = 0; i < siz; ++i)
					{
						FriendPlayTimeData d = new FriendPlayTimeData();
						d.Deserialize(@is);
						friendHistory_.AddElement(d);
					}
				}
				@is.Close();

				// newFriendList_
				newFriendList_.Clear();
				@is = new ByteArrayInputStream(friSave_.bins[FRISAVEB_NEW_FRIEND]);
				if (@is.Available() > 0)
				{
					int siz = StreamUtil.ReadInt(@is);
					for (int i = 0; i < siz; ++i)
					{
						Friend f = new Friend();
						f.Deserialize(@is);
						newFriendList_.AddElement(f);
					}
				}
				@is.Close();
			}
			finally
			{
			}
		}

		/// <summary>
		/// A minute of -1 sends an empty m parameter instead of a number.
		/// </summary>
		public void CgiRegistFriend(String name, long minute)
		{
			String nameQuery = KairoBase.MakeQuery("name", name);
			String minuteQuery = KairoBase.MakeQuery("m", (minute == -1L) ? "" : JString.ValueOf(minute));

			KairoBase.Connect("friend/regist_friend.php" + nameQuery + minuteQuery);
		}

		/// <summary>
		/// The response is comma-separated records, each parsed by Friend(string); records with
		/// other states are dropped. On any failure both lists are emptied before the rethrow, so
		/// callers never see a half-filled list.
		/// </summary>
		public virtual Vector CgiGetFriendList()
		{
			friendList_.RemoveAllElements();
			applyList_.RemoveAllElements();

			try
			{
				byte[] res = KairoBase.Connect("friend/friend_get.php");
				if (res.Length == 0)
				{
					return friendList_;
				}

				String[] frires = StringUtil.Split(JString.New(res), ",");
				for (int i = 0; i < frires.Length; ++i)
				{
					Friend f = new Friend(frires[i]);
					if (f.state_.Get() == Friend.STATE_APPLY)
					{
						applyList_.AddElement(f);
					}
					else if (f.state_.Get() == Friend.STATE_FRIEND)
					{
						friendList_.AddElement(f);
					}
				}
				return friendList_;
			}
			catch (Exception e)
			{
				friendList_.RemoveAllElements();
				applyList_.RemoveAllElements();
				throw e;
			}
		}

		/// <summary>
		/// The ID is trimmed before sending; an empty response means not found and gives null.
		/// </summary>
		public Friend CgiSearchFriend(String friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new Exception();
			}

			String idQuery = KairoBase.MakeQuery("friendid", friendId.Trim());

			byte[] res = KairoBase.Connect("friend/friend_search.php" + idQuery);
			if (res.Length == 0)
			{
				return null;
			}
			return new Friend(res);
		}

		public void CgiApplyFriend(String friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new Exception();
			}

			String idQuery = KairoBase.MakeQuery("friendid", friendId);
			String maxQuery = KairoBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));

			KairoBase.Connect("friend/friend_apply.php" + idQuery + maxQuery);
		}

		public void CgiApproveFriend(String friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new Exception();
			}

			String idQuery = KairoBase.MakeQuery("friendid", friendId);
			String maxQuery = KairoBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));

			KairoBase.Connect("friend/friend_approve.php" + idQuery + maxQuery);
		}

		public void CgiRefuseFriend(String friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new Exception();
			}

			String idQuery = KairoBase.MakeQuery("friendid", friendId);

			KairoBase.Connect("friend/friend_refuse.php" + idQuery);
		}

		/// <summary>
		/// Unlike search, apply, approve and refuse, an unregistered player gets null here instead
		/// of an exception.
		/// </summary>
		public Friend CgiRandomFriend()
		{
			if (!CheckRegistFriend())
			{
				return null;
			}

			byte[] res = KairoBase.Connect("friend/friend_random.php");
			if (res.Length == 0)
			{
				return null;
			}
			return new Friend(res);
		}

		public String GetFriendName()
		{
			return SecureString.ToString(friSave_.strs[FRISAVES_FRIEND_NAME]);
		}

		/// <summary>
		/// Returns an empty string while KairoBase is not yet created.
		/// </summary>
		public String GetFriendID()
		{
			KairoBase @base = KairoBase.GetInstance();
			if (@base == null)
			{
				return "";
			}
			return @base.GetFriendId();
		}

		public void SetFriendName(String name)
		{
			friSave_.strs[FRISAVES_FRIEND_NAME] = SecureString.ValueOf(name);
		}

		public bool CheckRegistFriend()
		{
			return (friSave_.strs[FRISAVES_FRIEND_NAME] != null) && (friSave_.strs[FRISAVES_FRIEND_NAME].Length() > 0);
		}

		/// <summary>
		/// Pays one unit per full interval of banked minutes, capped: DIFF 95 with interval 40
		/// gives 2; DIFF 1000 gives 25, cut to 20. The zero check prevents a division by zero, and
		/// DIFF is not reduced here.
		/// </summary>
		public int GetPlayBonus()
		{
			if (PLAY_BONUS_MAX == 0 || PLAY_BONUS_INTERVAL_MINUTE == 0)
			{
				return 0;
			}
			int minute = friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() / PLAY_BONUS_INTERVAL_MINUTE;
			if (minute > PLAY_BONUS_MAX)
			{
				minute = PLAY_BONUS_MAX;
			}
			return minute;
		}

		/// <summary>
		/// Example: history has A at 100 minutes and the server reports 130, so 30 is added; new
		/// friend B at 50 adds all 50 and joins newFriendList_; DIFF and TOTAL each grow by 80. A
		/// drop from 130 to 120 adds nothing but stores 120.
		/// </summary>
		public void RefreshFriendList()
		{
			if (!CheckRegistFriend())
			{
				return;
			}

			try
			{
				// Cleared before the fetch so a failed refresh reports no update.
				friendDataUpdated_ = false;

				CgiGetFriendList();

				int total_diff = 0;

				// Applicants are merged in so their stored state is updated as well.
				Vector list = new Vector();
				for (int i = 0; i < friendList_.Size(); ++i)
				{
					list.AddElement(friendList_.ElementAt(i));
				}
				for (int i = 0; i < applyList_.Size(); ++i)
				{
					list.AddElement(applyList_.ElementAt(i));
				}

				for (int i = 0; i < list.Size(); ++i)
				{
					Friend f = (Friend) list.ElementAt(i);
					bool exist_data = false;
					for (int j = 0; j < friendHistory_.Size(); ++j)
					{
						FriendPlayTimeData p = (FriendPlayTimeData) friendHistory_.ElementAt(j);
						if (f.friendId_.Equals(p.friendId_))
						{
							// データが存在するなら
							exist_data = true;
							if (f.state_.Get() == Friend.STATE_FRIEND)
							{
								// 自分を追加していたら
								int diff = f.minute_.Get() - p.minute_.Get();
								// Only growth counts; a smaller server value is stored without
								// taking minutes away.
								if (diff > 0)
								{
									total_diff += diff;
								}
								p.minute_ = new SecureInt(f.minute_);
							}
							p.state_ = new SecureInt(f.state_);
							break;
						}
					}

					if (!exist_data)
					{
						// 履歴になければ作る
						if (f.state_.Get() == Friend.STATE_FRIEND)
						{
							// 自分を追加していたら
							FriendPlayTimeData d = new FriendPlayTimeData(SecureString.ToString(f.friendId_), f.minute_.Get(), f.state_.Get());
							friendHistory_.AddElement(d);

							total_diff += f.minute_.Get();
							newFriendList_.AddElement(f);
						}

						// Also set for an unknown applicant, which gets no history entry.
						friendDataUpdated_ = true;
					}
				}

				friSave_.ints[FRISAVEI_MINUTE_DIFF] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() + total_diff);
				friSave_.ints[FRISAVEI_MINUTE_TOTAL] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL].Get() + total_diff);

				// Second pass: any history friend missing from friendList_ gets state -1 so it is
				// skipped in later passes.
				for (int i = 0; i < friendHistory_.Size(); ++i)
				{
					FriendPlayTimeData d = (FriendPlayTimeData) friendHistory_.ElementAt(i);
					if (d.state_.Get() != Friend.STATE_FRIEND)
					{
						// 自分を追加していない
						continue;
					}
					bool exist_data = false;
					for (int j = 0; j < friendList_.Size(); ++j)
					{
						Friend f = (Friend) friendList_.ElementAt(j);
						if (d.friendId_.Equals(f.friendId_))
						{
							// データファイルが存在するなら
							exist_data = true;
							break;
						}
					}
					if (!exist_data)
					{
						// データファイルがなければ、リスト削除マーク
						d.state_ = new SecureInt(-1);
					}
				}

				KairoBase @base = KairoBase.GetInstance();
				// Persists the updated counters and history.
				@base.Save();
			}
			catch (Exception e)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info(e);
				}
				friendDataUpdated_ = false;
				throw e;
			}
		}

		/// <summary>
		/// Exceptions are swallowed, so a failed lookup clears randomFriend_ and returns false.
		/// </summary>
		public bool UpdateRandomFriend()
		{
			Friend f = null;
			try
			{
				f = CgiRandomFriend();
			}
			catch (Exception e)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info(e);
				}
			}
			randomFriend_ = f;
			return randomFriend_ != null;
		}

		public bool ExistRandomFriend()
		{
			return randomFriend_ != null;
		}

		public Friend GetRandomFriend()
		{
			return randomFriend_;
		}

		/// <summary>
		/// Fills the rectangle in 4-pixel bands, and each band steps the colour by 1/(h/4+1) of the
		/// total change. For example, h=40 gives 11 steps. A non-zero sy starts partway into the
		/// gradient, and the first band is shortened to 4-sy%4 rows so that later bands line up.
		/// </summary>
		private static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}

			int x0_ = dx;
			int y0_ = dy;
			int x1_ = dx + w;
			int y1_ = dy + h;

			double ra = (double)(dr - sr) / (double)(h / 4 + 1);
			double ga = (double)(dg - sg) / (double)(h / 4 + 1);
			double ba = (double)(db - sb) / (double)(h / 4 + 1);

			// Starts partway into the gradient by the whole bands already skipped: sy=10 skips 2
			// bands.
			double r = sr + (sy / 4) * ra;
			double green = sg + (sy / 4) * ga;
			double blue = sb + (sy / 4) * ba;

			while (y0_ < y1_)
			{
				// Clamped each band, since the accumulated steps can pass 0 or 255.
				r = r > 255.0 ? 255.0 : r;
				r = r < 0 ? 0 : r;
				green = green > 255.0 ? 255.0 : green;
				green = green < 0 ? 0 : green;
				blue = blue > 255.0 ? 255.0 : blue;
				blue = blue < 0 ? 0 : blue;

				g.SetColor(Graphics.GetColorOfRGB((int) r, (int) green, (int) blue));

				int hh = 0;
				// Only the first band can be shortened: sy=6 gives 2 rows, after which bands fall
				// on multiples of 4.
				if (y0_ == dy && (sy % 4) != 0)
				{
					hh = System.Math.Min(4 - sy % 4, y1_ - y0_);
				}
				else if (y0_ + 4 > y1_)
				{
					hh = y1_ - y0_;
				}
				else
				{
					hh = 4;
				}
				g.FillRect(x0_, y0_, w, hh);

				y0_ += hh;
				r += ra;
				green += ga;
				blue += ba;
			}
		}

		public static void ActionSendMail(String subject, String text)
		{
			native.AppPlugin.LaunchMailer(subject, text);
		}

		public bool IsFriendDataUpdated()
		{
			return friendDataUpdated_;
		}

		/// <summary>
		/// Clearing both flags allows UpdatePlayTime to push the bonus forms again.
		/// </summary>
		public void InitializeData()
		{
			alreadyCheckPlayTimeBonus_ = false;
			alreadyCheckNewFriendBonus_ = false;
		}

		public static bool IsEffectiveRegistName(String name)
		{
			return IsEffectiveRegistName(name, -1);
		}
		
		/// <summary>
		/// Rejects null, empty and whitespace-only names, names longer than max (-1 means no limit,
		/// length taken before trimming) and names whose UTF-8 URL encoding fails or comes out
		/// empty or blank.
		/// </summary>
		public static bool IsEffectiveRegistName(String name, int max)
		{
			if (name == null)
			{
				return false;
			}
			if (StringEx.Length(name) == 0)
			{
				return false;
			}
			if (StringEx.Length(name.Trim()) == 0)
			{
				return false;
			}
			if (max != -1 && StringEx.Length(name) > max)
			{
				return false;
			}
			try
			{
				String enc = URLEncoder.Encode(name, "UTF-8");
				if (enc == null)
				{
					return false;
				}
				if (StringEx.Length(enc) == 0)
				{
					return false;
				}
				if (StringEx.Length(enc.Trim()) == 0)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public FriendForm GetCurrentForm()
		{
			return GetCurrentForm(null);
		}

		/// <summary>
		/// An unregistered player gets the name-input form, which still carries the friend; a
		/// registered one gets the list when friend is null, else the apply form.
		/// </summary>
		public FriendForm GetCurrentForm(Friend friend)
		{
			if (!CheckRegistFriend())
			{
				FriendForm form = new FriendForm(FriendForm.TYPE_INPUT_NAME);
				form.friend_ = friend;
				return form;
			}
			if (friend == null)
			{
				return new FriendForm(FriendForm.TYPE_FRIEND_LIST);
			}
			else
			{
				FriendForm form = new FriendForm(FriendForm.TYPE_APPLY);
				form.friend_ = friend;
				return form;
			}
		}

		/// <summary>
		/// A second is counted only when more than 1000 ms have passed since the base time, and the
		/// base then moves to now, so a longer gap still counts as one second; 60 counted seconds
		/// add one minute to MINUTE_MY.
		/// </summary>
		public void UpdatePlayTime()
		{
			long current = JSystem.CurrentTimeMillis();
			if (playTimeBegin_ == -1)
			{
				playTimeSec_ = 0L;
				playTimeBegin_ = current;
			}
			long deltaMS = current - playTimeBegin_;
			if (deltaMS > 1000)
			{
				++playTimeSec_;
				playTimeBegin_ = current;
			}
			if (playTimeSec_ >= 60)
			{
				friSave_.ints[FRISAVEI_MINUTE_MY] = new SecureInt(friSave_.ints[FRISAVEI_MINUTE_MY].Get() + 1);
				playTimeSec_ = 0L;
			}

			FormManager fMgr = FormManager.GetInstance();
			// The new-friend bonus takes priority over the play bonus. This method does not set
			// either alreadyCheck flag, so the form is pushed again on each call until other code
			// sets it.
			if (!alreadyCheckNewFriendBonus_ && newFriendList_.Size() > 0 && PLAY_NEW_FRIEND_BONUS > 0)
			{
				fMgr.Push(new FriendForm(FriendForm.TYPE_NEW_FRIEND_BONUS1));
			}
			else if (!alreadyCheckPlayTimeBonus_ && friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() >= PLAY_BONUS_INTERVAL_MINUTE && PLAY_BONUS_INTERVAL_MINUTE > 0)
			{
				fMgr.Push(new FriendForm(FriendForm.TYPE_PLAY_BONUS1));
			}
		}
	}
}
