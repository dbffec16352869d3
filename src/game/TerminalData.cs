/*
 * Holds the static definition of one terminal kind, parsed from a tab-separated row, together with
 * its discovery state and a new-find flag, which are the only fields saved and loaded.
 */
using System;
using java.util;
using java.lang;
using java.io;
using kairo.unity.util;

namespace game{

public class TerminalData 
{
	/** ID */
	public int id_;
	/** 名前 */
	public string name_;
	/** 建設までの間隔 */
	public int buildWait_;
	/** 値段 */
	public int price_;
	/** 維持費 */
	public int upkeep_;
	/** 破壊時のpcost */
	public int destructCost_;
	/** 説明文 */
	public string explain_;
	/** 新規発見したターミナルであるか */
	public bool new_;
	/** 状態 */
	public int state_;
	public static int STATE_UNFINDED = 0; //未発見
	public static int STATE_FINDED = 1; //発見
	
	/**
	 * Constructor 
	 */
	public TerminalData()
	{
	}
	
	/**
	 * Constructor 
	 *
	 */
	public TerminalData(int id, string src)
	{
		new_ = false;
		state_ = STATE_UNFINDED;
		Load(id, src);
	}
	
	/**
	 * Load
	 */
	public void Load(int id, string src)
	{
		id_ = id;
		int index = 0;
		// Fields are read in the order name, build wait, price, upkeep, destruct cost,
		// explanation; a row with fewer than six fields throws on the array index.
		string[] strs = StringUtil.Split(src, "\t");
		name_ = strs[index++];
		buildWait_ = JInteger.ParseInt(strs[index++]);
		price_ = JInteger.ParseInt(strs[index++]);
		upkeep_ = JInteger.ParseInt(strs[index++]);
		destructCost_ = JInteger.ParseInt(strs[index++]);
		explain_ = strs[index++];
	}
	
	public bool IsCargo()
	{
		// The kind is fixed by id: 0 passenger, 1 and 2 cargo, 3 navy.
		return ((id_ == 1) || (id_ == 2));
	}
	public bool IsPassenger()
	{
		return (id_ == 0);
	}
	public bool IsNavy()
	{
		return (id_ == 3);
	}
	
	public void Deserialize(InputStream stream)
	{
		state_ = StreamUtil.ReadInt(stream);
		new_ = StreamUtil.ReadBoolean(stream);
	}
	
	public void Serialize(OutputStream os)
	{
		StreamUtil.WriteInt(os, state_);
		StreamUtil.WriteBoolean(os, new_);
	}
	
	public void ChangeState(int state)
	{
		// new_ is raised only on the change from not found to found; setting found again leaves it
		// as it is.
		if (state_ != STATE_FINDED && state == STATE_FINDED){		//発見できたら
			new_ = true;
		}
		state_ = state;
	}
}
}
