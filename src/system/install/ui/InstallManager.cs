/*
 * Tracks the install bonus: when it was last received, its state, which install gids have already
 * paid out, and a list of per-app receipt states. Init sets up the runtime fields, and Load
 * restores them from save bytes. A server result arrives through SetIbBonus; ExecuteApplyBonus
 * then clamps it and Provisioning merges it into local state. Write packs the state back into the
 * SecureProperty slots, and WriteSendData builds a request payload from the same fields.
 * EnableTodayBonus and EnableBonusItemData decide eligibility: one bonus per calendar day and one
 * per gid. Each Pack method's byte layout must match its Unpack counterpart.
 */
namespace system {
using System;
using kairo.unity.ui;
using kairo.unity.util;

namespace install.ui {
//==============================================================================
// Class Name        : InstallManager
//==============================================================================
/// <summary>インストールボーナスを管理するクラスです。
/// </summary>
public abstract class InstallManager {
	/// <summary>
	/// GetInstance returns this as is, without creating one, unlike the lazy GetInstance of the
	/// other managers.
	/// </summary>
	internal static InstallManager instance_;							//!< インスタンス
	public    const bool KAIROLAND_BONUS = true;			//!< インストールしたことによるボーナスで行う場合はtrueを設定
	public    const int REQUEST_CODE = 11000;				//!< onActivityResult()を使う場合は require_code変数をREQUEST_CODE(=11000)
	public const int LAYOUT_TYPE_ONEDAY_ONCE = 0; // 起動日1日1アイテムのみもらえる

	public    const int LAYOUT_PIRATE_TASTE = 0; // 会社さん用_1日1個かつライフと合わせて15日のみのボーナス

	public const int LAYOUT_SOCIAL_TASTE_FOR_CARD_CHANGE = 0; // 会社さん専用
	public const int LAYOUT_SOCIAL_TASTE_FOR_SOCIAL = 0; // 会社さん専用
	public const int LAYOUT_CARD_CHANGE_TASTE = 0; // 会社さん専用
	public const int LAYOUT_SOCIAL_TASTE_DAY_OF_WEEK = 0; // 会社さん専用

	public const int LAYOUT_SOCIAL_TASTE_FOR_WIZARD_QUEST = 0; // 昔のウィザードクエスト専用のボーナス

	// 昔の会社さん専用→起動日・起動時間・レベル系こみのボーナス（小）
	public const int LAYOUT_BRIRILIN_POINT_TASTE = 99; // ポイント専用ワンコイン

	/// <summary>
	/// state_ uses these values. Provisioning toggles only between NONE and RECEIVE; any other
	/// value can come only from loaded data.
	/// </summary>
	public const int STATE_NONE = -1;
	public const int STATE_RECEIVE = 0;
	public const int STATE_PROVISION = 1;

	/// <summary>
	/// Save container whose byte-array slot 2 holds the packed bonus record and slot 3 the per-app
	/// state list; both are rebuilt on every Write and decoded on Load.
	/// </summary>
	internal SecureProperty installSave_; // インストール情報のセーブデータ
	                                      // int[]
    public const int INSTALLSAVEP_END = 0;

	                                      // int[]
	                                      // kairomod:0=IB:ゲーム開始時にボーナスを加算する状態に設定されているか
    public const int INSTALLSAVEI_FALG = 0;
    public const int INSTALLSAVEI_END = 1;
	
	                                      // long[]
	                                      // failmod:0=未使用 
    public const int INSTALLSAVEL_END = 0;
	
	                                      // string[]
	                                      // kairomod:0=未使用
                                          public const int INSTALLSAVES_SEND_APPLI = 0; // 送信アプリ名

    public const int INSTALLSAVES_END = 1;
	
	                                      // byte[][]
	                                      // kairomod:0=未使用
	                                      // kairomod:1=未使用
	                                      // kairomod:2=IB:ボーナス情報。以下の順でシリアライズされていることを前提とする
	public const int KL_NEW_INSTALLSAVEB_INSTALL_BONUS = 2; // インストールボーナス情報
	                                                       //
	                                                       // 以下の順でシリアライズを行っています。
	                                                       // 巻き戻しから復帰する時等、同じ要領でシリアライズしてください
	                                                       //
	                                                       //   byte 本日受け取りフラグ
	                                                       //   long 受け取り済みの時間
	                                                       //   int  state
	                                                       //   インストールしたことによる情報リスト
	                                                       //

	public const int KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST = 3; // ゲームアプリケーションの受領状態リスト

	public const int INSTALLSAVEB_END = 4;
	/// <summary>
	/// Defaults for every new SecureProperty: no P or L entries, one int, one empty string and
	/// INSTALLSAVEB_END byte-array slots, so indexes 2 and 3 exist.
	/// </summary>
	public static readonly SecureProperty[] defInstallSaveP_ = new SecureProperty[INSTALLSAVEP_END]; // 識別コード
	public static readonly int[] defInstallSaveI_ = new int[INSTALLSAVEI_END]; // 数値
	public static readonly long[] defInstallSaveL_ = new long[INSTALLSAVEL_END]; // 長数値
	public static readonly string[] defInstallSaveS_ = { String.Empty }; // 文字列
	public static readonly byte[][] defInstallSaveB_ = java.util.JTool.MakeArray<byte[][]>(INSTALLSAVEB_END, 0); // バイナリ

	/// <summary>
	/// Static references filled by Init; WriteSendData reads app_ for the package name, so Init
	/// must run before it.
	/// </summary>
	internal static IApplication app_; // アプリケーション
	internal static global::form.FormManager fm_; // フォームマネージャ
	internal static main.AppData apdat_; // アプリケーションのコア情報.

	/// <summary>
	/// Holds the YES/NO sbytes below and round-trips through the save; this class itself only
	/// initializes it to NO.
	/// </summary>
	internal sbyte hasReceivedToday_; // 本日ボーナスを獲得したか
	/// <summary>
	/// Zero means no bonus received yet, which EnableTodayBonus treats as eligible; Provisioning
	/// only ever moves it forward.
	/// </summary>
	internal long lastReceivedTimeMillis_; // 最終受け取り時間

	internal static int LAYOUT_ID = LAYOUT_TYPE_ONEDAY_ONCE; // 使用するレイアウトID

	/// <summary>
	/// Written into the request payload by WriteSendData.
	/// </summary>
	public static string BONUS_NAME = "奖励";
	/// <summary>
	/// Upper bound that ExecuteApplyBonus clamps to; it is also sent in the payload.
	/// </summary>
	internal static  int    BONUS_MAX = 100;

	internal IbResult ibResult_; // サーバから取得したIBの結果情報
	internal IbHelper helper_; // サーバ通信を行うネットワークのヘルパクラス

	/// <summary>
	/// Pending bonus set by SetIbBonus; Provisioning consumes it only for an equal item and then
	/// clears it.
	/// </summary>
	internal BonusItem ibBonus_; // 獲得したインストールボーナス情報

	internal int state_; // 現在のインストールの状態

	/// <summary>
	/// Null until Init, and the Pack methods iterate it, so Write and WriteSendData need Init
	/// first. Provisioning searches before inserting, which keeps one entry per gid.
	/// </summary>
	java.util.Vector<InstallDataInfo> installList_; // インストールしたことによる情報リスト
	java.util.Vector<GameAppliState> gameAppliStateList_; // ゲームアプリケーションの受領状態リスト

	/// <summary>
	/// YES is 0 and NO is 1, the reverse of the usual boolean byte.
	/// </summary>
	static readonly sbyte YES = 0;
	static readonly sbyte NO = 1; // 定数

	//==============================================================================
	// method name       : InstallManager (コンストラクタ)
	// return            : void
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription:インスタンスの初期化
	//==============================================================================
	internal InstallManager() {
		// 初期化
		this.installSave_ = new SecureProperty(defInstallSaveP_, defInstallSaveI_,
		                                       defInstallSaveL_, defInstallSaveS_, defInstallSaveB_);
	}

	//==============================================================================
	// method name       : GetBonusItemRateTable
	// return            : int[][]
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription:入手できるボーナスの数値を返す
	//==============================================================================
	internal virtual int[][] GetBonusItemRateTable() {
		// WriteSendData serializes this as a row count, then each row's length and values; an
		// override returning null makes it send flag byte 1 instead.
		return new int[][]{
			new int[]{ 0, 100 },
			new int[]{ 100,300 }
		};
	}

	//==============================================================================
	// method name       : init
	// return            : void
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription: 初期化
	//==============================================================================
	public virtual void Init() {
		// Resets every runtime field. A later Load overwrites them only where save slots hold
		// data; an empty slot leaves these Init values in place.
		app_ = IApplication.GetCurrentApp();
		fm_ = (global::form.FormManager)app_.GetFormManager();
		apdat_ = main.AppData.GetInstance();

		hasReceivedToday_ = NO;
		lastReceivedTimeMillis_ = 0L;
		ibResult_ = null;
		ibBonus_ = null;
		state_ = STATE_NONE;

		installList_ = new java.util.Vector<InstallDataInfo>();
		gameAppliStateList_ = new java.util.Vector<GameAppliState>();
	}

	//==============================================================================
	// method name       : getInstance
	// return            : InstallManager
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription:インスタンスを返す
	//==============================================================================
	public static InstallManager GetInstance() {
		return instance_;
	}

	//==============================================================================
	// method name       : writeSendData
	// return            : byte[]
	// argument          : string objId
	//------------------------------------------------------------------------------
	// discription: 送信用データを作成
	//==============================================================================
	public byte[] WriteSendData(string objId = null // IB通信実施時はサーバから取得したUserObjectIDが指定される
		) {
		KairoService kriSvc = KairoService.GetInstance();

		java.io.ByteArrayOutputStream baos = new java.io.ByteArrayOutputStream();

		// IB通信実施時はサーバから取得したUserObjectIDが指定される。オフライン等の場合はnull。
		// nullを送信した場合、サーバ連携版ではサーバサイドでバグとなる為、事前に察知して送信する
		if(objId != null) {
			// A null ID becomes a one-space string, so the string field is still present in the
			// payload.
			StreamUtil.WriteString(baos, objId);
		}
		else {
			StreamUtil.WriteString(baos, " ");
		}

		// Payload order after the ID: int PID, package name, the rate-table block, bonus name,
		// eligibility byte, last receipt time, layout id, cheater byte, state, BONUS_MAX, the
		// install list, then the per-app list; any reader must follow the same order.
		StreamUtil.WriteInt(baos, kairo.common.cfg.Config.PID);
		StreamUtil.WriteString(baos, app_.GetPackageName());

		// ボーナスを追加出来るかどうか
		int[][] bonusItemRateTable = GetBonusItemRateTable();
		if( bonusItemRateTable != null ) {
			// Flag byte 0 means a table follows; the default table writes 2, then 2,0,100, then
			// 2,100,300.
			StreamUtil.WriteByte(baos, (byte)0);

			StreamUtil.WriteInt(baos, bonusItemRateTable.Length);
			for(int i=0;i<bonusItemRateTable.Length;i++) {
				int[] rates = bonusItemRateTable[i];
				StreamUtil.WriteInt(baos, rates.Length);
				for(int j=0;j<rates.Length;j++) {
					StreamUtil.WriteInt(baos, rates[j]);
				}
			}
		}
		else {
			StreamUtil.WriteByte(baos, (byte)1);
		}

		// 本日、ボーナスの受け取り済みかどうか
		int taken = MyInstall.GetInstance().EnableTodayBonus() ? 1 : 0;

		StreamUtil.WriteString(baos, BONUS_NAME);
		// taken is 1 when MyInstall reports today's bonus is still available, not when it has been
		// taken.
		StreamUtil.WriteByte(baos, (sbyte)taken);
		StreamUtil.WriteLong(baos, lastReceivedTimeMillis_);
		StreamUtil.WriteInt(baos, LAYOUT_ID);
		// Cheater byte is 0 for a flagged cheater and 1 otherwise.
		StreamUtil.WriteByte(baos, (kriSvc.IsCheater()) ? (sbyte)0 : (sbyte)1);

		StreamUtil.WriteInt(baos, state_);
		StreamUtil.WriteInt(baos, BONUS_MAX);

		// Install entries go as a short count followed by gid/time pairs, the same layout that
		// PackInstallBinalyData embeds in the save.
		PackInstallDataInfo(baos);

		PackGameAppliStateList(baos);

		byte[] bytes = baos.ToByteArray();

		Log.Info("[writeSendData] GameDataRecord.Data size is " + bytes.Length + "bytes.", null);

		return bytes;
	}

	//==============================================================================
	// method name       : launchBonusFlow
	// return            : boolean
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription: ボーナスの演出を開始します
	//==============================================================================
	public bool LaunchBonusFlow() {
		// アプリ起動ボーナス
		return true;
	}

	//==============================================================================
	// method name       : ExecuteApplyBonus
	// return            : boolean
	// argument          : BonusItem item: 対象の BonusItem
	//------------------------------------------------------------------------------
	// discription: ボーナスの適用を開始します
	//==============================================================================
	public virtual bool ExecuteApplyBonus(BonusItem item) {
		// Example: a value of 150 exceeds BONUS_MAX 100 and is passed to ClampBonusValue(100); a
		// value of 100 passes unchanged.
		if (item.GetBonusValue() > BONUS_MAX // 獲得したボーナスがMAXを超えている場合
		    ) {
			item.ClampBonusValue(BONUS_MAX); // MAXにする
		}

		//アイテム獲得
		Provisioning(item);

		// Returns true whatever happens; Provisioning silently ignores any item other than the
		// pending ibBonus_.
		return true;
	}

	/// <summary>
	/// Linear search by gid that returns the first match, or null; callers treat null as not yet
	/// awarded.
	/// </summary>
	InstallDataInfo SearchInstallDataInfo(int gid // 探すインストールデータのgid
		) {
		for(int i=0;i<installList_.Size();i++) {
			InstallDataInfo info = installList_.ElementAt(i);
			if(info.gid_ == gid) {
				return info;
			}
		}

		return null;
	}

	//==============================================================================
	// method name       : Provisioning
	// return            : void
	// argument          : BonusItem item: 対象の BonusItem
	//------------------------------------------------------------------------------
	// discription: アイテムの追加を行います。
	//==============================================================================
	public virtual void Provisioning(BonusItem item) {
		// Acts only on the pending server bonus. Because ibBonus_ is cleared at the end, a
		// repeated call with the same item changes nothing.
		if( ibBonus_!=null && item!=null && item.Equals(ibBonus_) ) {
			long receivedTimeMillis = ibBonus_.GetReceivedTimeMillis();
			// 受け取り済みの時刻を記録

			if(receivedTimeMillis > lastReceivedTimeMillis_) {
				lastReceivedTimeMillis_ = receivedTimeMillis;
			}

			// 整合性保持
			if(state_==STATE_NONE && ibBonus_.GetState()==BonusItem.STATE_RECEIVE) {
				state_ = STATE_RECEIVE;
			}
			else if(state_==STATE_RECEIVE && ibBonus_.GetState()==BonusItem.STATE_NONE) {
				state_ = STATE_NONE;
			}

			// インストールしたことによる情報を更新する
			InstallDataInfo info = SearchInstallDataInfo(ibBonus_.GetInstallDataGid());

			// Upsert by gid: a new gid appends an entry and a known one only refreshes its time,
			// so each gid appears once.
			if(info==null) {
				// 検索して見つからなかった場合
				info = new InstallDataInfo(ibBonus_.GetInstallDataGid(),ibBonus_.GetReceivedTimeMillis());
				installList_.Add(info);
			}
			else {
				// 検索して見つかった場合
				info.gottenTime_ = ibBonus_.GetReceivedTimeMillis();
			}

			// Replaces the per-app list wholesale with the server bonus's list rather than merging
			// entries.
			gameAppliStateList_ = ibBonus_.gameAppliStateList_;

			ibBonus_ = null;
		}
	}

	/// <summary>
	/// Builds the helper once and reuses it; ibResult_ is reset only on that first creation.
	/// </summary>
	IbHelper GetIbHelper() {
		if (helper_ != null) {
			return helper_;
		} // if

		ibResult_ = null;

		helper_ = new IbHelper();
		helper_.EnableDebugLogging(kairo.common.cfg.Config.PRINT);

		return helper_;
	} // getIbHelper()

	//==============================================================================
	// method name       : Load
	// return            : void
	// argument          : byte[] data
	//------------------------------------------------------------------------------
	// discription: セーブデータをロード
	//==============================================================================
	public void Load(byte[] data) {
		// 形式変更後の最小バージョンであることを保証する
		installSave_ = new SecureProperty(defInstallSaveP_, defInstallSaveI_,
		                                  defInstallSaveL_, defInstallSaveS_, defInstallSaveB_);

		// Decoding must come after Load, because both unpack steps read slots 2 and 3 of the
		// freshly loaded container.
		installSave_.Load(data);

		UnpackInstallBonusBinalyData();

		UnpackGameAppliStateList();
	}

	//==============================================================================
	// method name       : Write
	// return            : byte[]
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription: セーブデータを書き込み
	//==============================================================================
	public byte[] Write() {
		// カシコ対策
		KairoService bririlinService = KairoService.GetInstance();

		if( !bririlinService.Check(KairoService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA) )
		{
			bririlinService.On(KairoService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA);
		}

		// Both slots are refilled from the live fields on every save, replacing whatever Load read
		// into them.
		installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS] = PackInstallBinalyData();
		installSave_.bins[KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST] = PackGameAppliStateList();

		return installSave_.ToByteArray();
	}

	//==============================================================================
	// method name       : NewGame
	// return            : void
	// argument          : bool take
	//------------------------------------------------------------------------------
	// discription: ニューゲーム時に呼ばれます
	//==============================================================================
	public void NewGame(bool take) {
	}

	//==============================================================================
	// method name       : LoadGame
	// return              : void
	// argument          : byte[] data
	//------------------------------------------------------------------------------
	// discription: ロードゲーム時に呼ばれます
	//==============================================================================
	public void LoadGame(byte[] data) {
	}


	//==============================================================================
	// method name        : writeGame
	// return            : byte[]
	// argument          : なし
	//------------------------------------------------------------------------------
	// discription: セーブゲームする際に呼ばれます
	//==============================================================================
	public byte[] WriteGame() {
		java.io.ByteArrayOutputStream baos = null;
		try {
			baos = new java.io.ByteArrayOutputStream();
			// カシコ対策
			KairoService kriSvc = KairoService.GetInstance();
			if(!kriSvc.Check(KairoService.FLAG_INSTALL_BONUS_GAME_SAVE_DATA)) {
				kriSvc.On(KairoService.FLAG_INSTALL_BONUS_GAME_SAVE_DATA);
			}

			return baos.ToByteArray();
		}
		finally {
			if(baos!=null) {
				baos.Close();
			}

			baos = null;
		}
	}

	void PackInstallDataInfo(java.io.OutputStream os // シリアライズ先
		) {
		// The count is stored as a short, which bounds the list at 32767 entries for a round trip.
		StreamUtil.WriteShort(os, (short)installList_.Size());

		for(int i=0;i<installList_.Size();i++) {
			InstallDataInfo info = installList_.ElementAt(i);

			StreamUtil.WriteInt(os, info.gid_);
			StreamUtil.WriteLong(os, info.gottenTime_);
		}
	}

	void UnpackInstallDataInfo(java.io.InputStream stream // デシリアライズ元
		) {
		// Replaces the list outright; the stream must already be positioned just after the header
		// fields.
		installList_ = new java.util.Vector<InstallDataInfo>();

		int size = StreamUtil.ReadShort(stream);
		for(int i=0;i<size;i++) {
			InstallDataInfo info = new InstallDataInfo();

			info.gid_ = StreamUtil.ReadInt(stream);
			info.gottenTime_ = StreamUtil.ReadLong(stream);

			installList_.Add(info);
		}
	}

	byte[] PackInstallBinalyData() {
		java.io.ByteArrayOutputStream baos = null;

		try {
			baos = new java.io.ByteArrayOutputStream();

			// Same layout that UnpackInstallBonusBinalyData reads: byte flag, long time, int
			// state, then the install list.
			StreamUtil.WriteByte(baos, hasReceivedToday_);
			StreamUtil.WriteLong(baos, lastReceivedTimeMillis_);
			StreamUtil.WriteInt(baos, state_);

			PackInstallDataInfo(baos);

			return baos.ToByteArray();
		}
		finally {
			if(baos!=null) {
				baos.Close();
			}

			baos = null;
		}
	}

	void UnpackInstallBonusBinalyData() {
		java.io.ByteArrayInputStream stream = null;

		// A missing or empty slot, such as a save with no bonus record, returns early and keeps
		// the values set by Init.
		if( installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS]==null ||
		    installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS].Length==0 ) {
			return;
		}

		try {
			stream = new java.io.ByteArrayInputStream(installSave_.bins[KL_NEW_INSTALLSAVEB_INSTALL_BONUS]);

			if( stream.Available()>0 ) {
				hasReceivedToday_ = StreamUtil.ReadByte(stream);
				lastReceivedTimeMillis_ = StreamUtil.ReadLong(stream);
				state_ = StreamUtil.ReadInt(stream);

				UnpackInstallDataInfo(stream);
			}

			stream.Close();
		}
		finally {
		}
	}

	void PackGameAppliStateList(java.io.ByteArrayOutputStream baos) {
		try {
			StreamUtil.WriteInt(baos, gameAppliStateList_.Size()); // IB通信でアプリケーション数はintに抑えているので法修正

			foreach(GameAppliState state in gameAppliStateList_) {
				state.Serialize(baos);
			}
		}
		finally {
			if(baos!=null) {
				baos.Close();
			}

			baos = null;
		}
	}

	byte[] PackGameAppliStateList() {
		java.io.ByteArrayOutputStream baos = null;

		try {
			baos = new java.io.ByteArrayOutputStream();

			// Int count followed by gid/flag int pairs from each Serialize;
			// UnpackGameAppliStateList reads the same pairs inline.
			StreamUtil.WriteInt(baos, gameAppliStateList_.Size()); // IB通信でアプリケーション数はintに抑えているので法修正

			foreach(GameAppliState state in gameAppliStateList_) {
				state.Serialize(baos);
			}

			return baos.ToByteArray();
		}
		finally {
			if(baos!=null) {
				baos.Close();
			}

			baos = null;
		}
	}

	void UnpackGameAppliStateList() {
		java.io.ByteArrayInputStream stream = null;

		byte[] b = installSave_.bins[KL_NEW_INSTALLSAVEB_GAME_APPLI_STATE_LIST];

		// With no data the current list is kept rather than cleared.
		if( b==null || b.Length==0 ) {
			return;
		}

		try {
			stream = new java.io.ByteArrayInputStream(b);

			if( stream.Available()>0 ) {
				gameAppliStateList_ = new java.util.Vector<GameAppliState>();
				int count = StreamUtil.ReadInt( stream );

				for(int i=0;i<count;i++) {
					GameAppliState state = new GameAppliState();

					state.gid_ = StreamUtil.ReadInt( stream );
					state.flag_ = StreamUtil.ReadInt( stream );

					gameAppliStateList_.Add( state );
				}
			}

			stream.Close();
		}
		finally {
		}
	}

	/// <summary>
	/// Logs only when Config.PRINT is on; LogError follows the same rule.
	/// </summary>
	internal void LogDebug(string msg) {
		if (kairo.common.cfg.Config.PRINT) {
			Log.Info("InstallManager: " + msg, null);
		}
	} // logDebug()

	internal void LogError(string msg) {
		if (kairo.common.cfg.Config.PRINT) {
			Log.Error("InstallManager error: " + msg, null);
		}
	} // logError()

	public void SetIbResult(int result, // サーバから取得したIBの結果情報
	                        string message // サーバから取得したインストールボーナスの結果
		) {
		ibResult_ = new IbResult(result, message);
	}

	public void SetIbBonus(BonusItem itm // サーバから取得したIBの結果情報
		) {
		ibBonus_ = itm;
	}

	public string GetUserObjectId() {
		// IB通信 動作時のみ利用する。IB通信時は、サーバから取得したユーザIDを入れる
		return system.form.LoginForm.GetUsrObjId();
	}

	public bool EnableTodayBonus() {
		// Only the one-item-per-day layout can grant; any other LAYOUT_ID answers false.
		if (LAYOUT_ID == LAYOUT_TYPE_ONEDAY_ONCE) {
			long timeMillis = lastReceivedTimeMillis_;

			// Zero means never received, so the bonus is available; a negative time falls through
			// to false.
			if( timeMillis == 0L ) {
				return true;
			}
			else if( timeMillis > 0L ) {
				// Available once the midnight after the last receipt has passed. For a receipt at
				// 15:00, the next 0:00 is nine hours later, and until then the remaining time is
				// positive, so this returns false.
				if( getNextDay0HourSec(timeMillis)<=0L ) {
					return true;
				}
				else {
					return false;
				}
			}
		}

		return false;
	}

	public bool EnableBonusItemData(BonusItem item) {
		if( item == null ) {
			return false;
		}

		// Each install gid earns a bonus once: an item whose gid is already recorded is refused.
		if (LAYOUT_ID == LAYOUT_TYPE_ONEDAY_ONCE) {
			InstallDataInfo info = SearchInstallDataInfo(item.GetInstallDataGid());

			if(info == null) {
				return true;
			}
		}

		return false;
	}

	public long getNextDay0HourSec(long time) {
		// Result is that midnight in milliseconds minus ClockTime.GetTime(); zero or negative
		// means it has passed, so both clocks must share a unit.
		long sec = getNextDay0Hour(time).GetTimeInMillis();

		return sec-ClockTime.GetTime();
	}

	public java.util.JCalendar getNextDay0Hour(long timeMillis) {
		java.util.JCalendar cal = java.util.JCalendar.GetInstance();
		cal.SetTime(new java.util.JDate(timeMillis));

		int fullYear = cal.Get(java.util.JCalendar.YEAR);
		int month = cal.Get(java.util.JCalendar.MONTH);
		int date2 = cal.Get(java.util.JCalendar.DAY_OF_MONTH);

		// Moves to the following day at 00:00:00 of the same calendar.
		cal.Set(fullYear, month, date2+1	,	0, 0, 0);

		return cal;
	}

	/// <summary>
	/// One awarded install gid and when it was received; it is packed as an int and then a long.
	/// </summary>
	internal class InstallDataInfo {
		internal int gid_;
		internal long gottenTime_;

		internal InstallDataInfo() : this(0, 0L)
		{
		}

		internal InstallDataInfo(int gid, long timeMillis)
		{
			gid_ = gid;
			gottenTime_ = timeMillis;
		}
	}

	//==============================================================================
	// class name           : GameAppliState
	// extends              :
	//------------------------------------------------------------------------------
	// description: アプリケーションのゲーム連携による獲得状態の情報
	//------------------------------------------------------------------------------
	// original           : なし
	//==============================================================================
	public class GameAppliState {
		public GameAppliState() {
			gid_ = 0;
			flag_ = 0;
		}

		/// <summary>
		/// Value stored in flag_ once the install has been received; flag_ itself is serialized as
		/// a plain int.
		/// </summary>
		public const int FLAG_INSTALL_KCP_RECEIVED = 1;

		public int gid_; // アプリケーションGID
		public int flag_; // インストールKCP受領済みなら立てる

		/// <summary>
		/// Writes gid and then flag as ints; Deserialize and UnpackGameAppliStateList read them
		/// back in that order.
		/// </summary>
		public void Serialize(java.io.OutputStream os ) {
			StreamUtil.WriteInt(os, gid_);
			StreamUtil.WriteInt(os, flag_);
		}

		public void Deserialize(java.io.InputStream stream) {
			gid_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
		}
	}
}
}
}
