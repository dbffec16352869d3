/*
 * Tapjoy-facing base that keeps a point balance in PlayerPrefs. Either constructor records itself
 * as instance_ and calls Init, which loads the stored balance once. AddBalance and SubBalance
 * change the balance and save it immediately. Every show method marks the offer Failed and returns
 * false, so GetOfferState reports Failed after any show attempt.
 */
using kairo.unity.io;
using kairo.unity.util;
using UnityEngine;

namespace system.tapjoy.ui
{
public abstract class Tapjoy : MonoBehaviour, bririlin.unity.system.tapjoy.ui.ITapjoy
{
	public enum OfferState : int
	{
		None,
		Start,
		Failed,
		Disp,
	};

	/// <summary>
	/// Set by either constructor, so the most recently constructed object is returned.
	/// </summary>
	protected static Tapjoy instance_;

	string key_;
	string offerwallName_;
	string movieName_;
	string freeMovieName_;
	TJPlacement offerwallPlacement_;
	TJPlacement moviePlacement_;
	TJPlacement freeMoviePlacement_;

	bool contentIsReadyForPlacement_;

	bool initialize_;
	bool backupMute_;
	int balance_;
	bool movieOnly_;
	bool log_;

	const string PREFS_KEY = "_Tapjoy";

	OfferState offerState_;

	protected Tapjoy( string key, string offerwallName, bool log = true ) {
		instance_ = this;
		this.contentIsReadyForPlacement_ = false;
		this.key_ = key;
		this.offerwallName_ = offerwallName;
		this.movieName_ = null;
		this.freeMovieName_ = null;
		this.log_ = log;
		this.movieOnly_ = false;

		Print("[Tapjoy] Create(" + ((offerwallName_==null) ? "null" : offerwallName_) + "," + ((movieName_==null) ? "null" : movieName_) + ")    movieOnly_:" + movieOnly_);
		Init();
	}


	protected Tapjoy( string key, string offerwallName, string movieName, string freeMovieName = null, bool log = true ) {
		instance_ = this;
		this.contentIsReadyForPlacement_ = false;
		this.key_ = key;
		this.offerwallName_ = offerwallName;
		this.movieName_ = movieName;
		this.freeMovieName_ = freeMovieName;
		this.log_ = log;

		// With no offerwall but a movie name, the instance is movie-only; the shorter constructor
		// leaves this false.
		if( offerwallName_==null && movieName_!=null ) {
			movieOnly_ = true;
		}

		Print("[Tapjoy] Create(" + ((offerwallName_==null) ? "null" : offerwallName_) + "," + ((movieName_==null) ? "null" : movieName_) + ")    movieOnly_:" + movieOnly_);
		Init();
	}


	void Start() {
	}


	void OnApplicationQuit() {
	}


	public static Tapjoy GetInstance() {
		return instance_;
	}


	protected void Init() {
		// Guarded so repeat calls don't reload balance_ from PlayerPrefs over in-memory changes.
		if( initialize_ ) {
			return;
		}

		Print("[Tapjoy] Init");
		initialize_ = true;
		// The balance is 0 when the key is absent.
		balance_ = UnityEngine.PlayerPrefs.GetInt(PREFS_KEY,0);
		Print("[Tapjoy] Init_balance:" + balance_);
	}


	protected void Quit() {
		if( !initialize_ ) {
			return;
		}

		Print("[Tapjoy] Quit");
	}


	public void CallBalance() {
		Print("[Tapjoy] CallBalance");
	}


	/**ムービー広告表示を行う*/
	public bool ShowMovie() {
		// Marks the offer Failed, as the other show methods also do, and reports that nothing was
		// shown.
		offerState_ = OfferState.Failed;
		return false;
	}


	/**フリームービー広告表示を行う*/
	public bool ShowFreeMovie() {
		offerState_ = OfferState.Failed;
		return false;
	}

	// Tapjoyオファーウォールを起動する
	public bool ShowOffers() {
		offerState_ = OfferState.Failed;
		return false;
	}


	/**
	 * 現在のオファーウォールの状態を取得する
	 */
	public OfferState GetOfferState() {
		return offerState_;
	}

	/**
	 * 現在のTapjoyポイントを獲得する。
	 */
	public int GetBalance() {
		return balance_;
	}

	/**
	 * 現在のTapjoyポイントを増やす
	 */
	public void AddBalance(int add) {
		// Saved at once so the balance survives a restart; Init reads it back.
		balance_ += add;
		Print("[Tapjoy] AddBalance:" + balance_);
		UnityEngine.PlayerPrefs.SetInt(PREFS_KEY, balance_);
		UnityEngine.PlayerPrefs.Save();
	}


	/**
	 * 現在のTapjoyポイントを減らす
	 */
	public void SubBalance(int sub) {
		balance_ -= sub;

		// Floors at zero: a balance of 5 minus 8 stores 0, not -3.
		if( balance_ <= 0) {
			balance_ = 0;
		}
		Print("[Tapjoy] SubBalance:" + balance_);
		UnityEngine.PlayerPrefs.SetInt(PREFS_KEY, balance_);
		UnityEngine.PlayerPrefs.Save();
	}

	protected void Print(string s) {
		if(log_) {
			Log.Info(s, null);
		}
	}
}
}
