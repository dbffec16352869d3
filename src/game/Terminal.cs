/*
 * Models one built terminal at a map position: its construction countdown, its state and the ships
 * moored at it. Update counts the build wait down once per call, fires one-time events through
 * AppData when certain terminals finish, and then marks the terminal running. The mooring queries
 * scan ships_ by ship state, and the save format stores those ships as indices into AppData's
 * global ships_ list.
 */
using java.util;
using java.lang;
using java.io;
using kairo.unity.util;
using main;

namespace game{

public class Terminal 
{
	/** ID */
	public int id_;
	/** X */
	public int x_;
	/** Y */
	public int y_;
	/** 国土からのupkeepを無視 */
	public bool freeUpkeep_ = false;

	public const int STATE_CONSTRUCTION		=	0;	//建設中
	public const int STATE_EXECUTION 		=	1;	//稼動中
	public const int STATE_DESTRUCTION 		=	2;	//破壊時
	/** 状態 */
	public int state_;
	/** 建築までの間隔 */
	public int buildWait_;
	/** モーリングしてある船 */
	public Vector ships_ = new Vector();
	
	
	/**
	 * Constructor 
	 */
	public Terminal()
	{
	}
	
	/**
	 * Constructor 
	 *
	 */
	public Terminal(int id, int x, int y, int buildWait)
	{
		id_ = id;
		x_ = x;
		y_ = y;
		buildWait_ = buildWait;
		state_ = STATE_CONSTRUCTION;
	}
	
	public void Update()
	{
		AppData apdat = AppData.GetInstance();
		// The completion events below run only on the call where the countdown drops from 1 to 0;
		// a terminal created with buildWait 0 skips them but still turns running in the check
		// further down.
		if (buildWait_ > 0){
			buildWait_ --;
			if (buildWait_ == 0){
				if (id_ == 1 && !apdat.CheckAlreadyEvent(20)){
					apdat.ExecEvent(20, null);
				}
				if (id_ == 3 && !apdat.CheckAlreadyEvent(22)){
					bool exist = false;
					// Event 22 needs at least one null entry in the first country's shipSlot_
					// array.
					for (int i = 0; i < apdat.countries_[0].shipSlot_.Length; i++){
						if (apdat.countries_[0].shipSlot_[i] == null) exist = true;
					}
					if (exist) apdat.ExecEvent(22, null);
				}
			}
		}
		if (buildWait_ == 0 && state_ == STATE_CONSTRUCTION){
			state_ = STATE_EXECUTION;
		}
	}
	
	/// <summary>
	/// Sums a cost for each moored ship: capacity for cargo and passenger ships, the soldier count
	/// from AppData for warships, plus 5 for every ship; a cargo ship of capacity 20 and a warship
	/// worth 8 soldiers give 20+5+8+5 = 38.
	/// </summary>
	public int GetMoorCost()
	{
		AppData apdat = AppData.GetInstance();
		int totalMoorCost = 0;
		for (int i = 0; i < ships_.Size(); i++){
			Ship sp = (Ship)ships_.ElementAt(i);
			if (sp.IsCargoShip()){
				totalMoorCost += sp.capacity_;
			}
			else if (sp.IsPassengerShip()){
				totalMoorCost += sp.capacity_;
			}
			else if (sp.IsWarShip()){
				totalMoorCost += apdat.GetShipNumSoldiers(sp.type_, sp.hp_, sp.hpMax_);
			}
			totalMoorCost += 5;	//船一隻あたりのモーリングコスト
		}
		return totalMoorCost;
	}
	
	public Ship GetMoorShip()
	{
		for (int i = 0; i < ships_.Size(); i++){
			Ship sp = (Ship)ships_.ElementAt(i);
			if (sp.state_ == Ship.STATE_TERMINAL_MOOR) return sp;	//ターミナル停泊中
		}
		return null;
	}
	
	public Ship GetMoorReadyShip()
	{
		for (int i = 0; i < ships_.Size(); i++){
			Ship sp = (Ship)ships_.ElementAt(i);
			if (sp.state_ == Ship.STATE_TERMINAL_MOOR_READY) return sp;	//ターミナル停泊準備
		}
		return null;
	}
	
	public int GetDestructCost()
	{
		AppData apdat = AppData.GetInstance();
		return apdat.terminals_[id_].destructCost_;
	}
	
	public void Serialize(OutputStream os)
	{
		AppData apdat = AppData.GetInstance();
		StreamUtil.WriteInt(os, id_);
		StreamUtil.WriteInt(os, x_);
		StreamUtil.WriteInt(os, y_);
		StreamUtil.WriteInt(os, state_);
		StreamUtil.WriteInt(os, buildWait_);
		StreamUtil.WriteInt(os, freeUpkeep_ ? 1 : 0);
		StreamUtil.WriteInt(os, ships_.Size());
		for (int i = 0; i < ships_.Size(); i++){
			// Each ship is written as its position in AppData's ships_, so Deserialize must run
			// after that list is restored in the same order.
			StreamUtil.WriteInt(os, apdat.ships_.IndexOf(ships_.ElementAt(i)));
		}
	}
	public void Deserialize(InputStream stream)
	{
		AppData apdat = AppData.GetInstance();
		id_ = StreamUtil.ReadInt(stream);
		x_ = StreamUtil.ReadInt(stream);
		y_ = StreamUtil.ReadInt(stream);
		state_ = StreamUtil.ReadInt(stream);
		buildWait_ = StreamUtil.ReadInt(stream);
		freeUpkeep_ = StreamUtil.ReadInt(stream) == 1;
		ships_.RemoveAllElements();
		int size = StreamUtil.ReadInt(stream);
		for (int i = 0; i < size; i++){
			int shipIndex = StreamUtil.ReadInt(stream);
			ships_.AddElement(apdat.ships_.ElementAt(shipIndex));
		}
	}
}
}
