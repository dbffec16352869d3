/*
 * Represents one tutorial entry loaded from a tab-separated row; Update counts frames until end is
 * set, and IsDisp reports true once that count passes delay_. Only end and frame_ are saved, in
 * the order Serialize writes and Deserialize reads them.
 */
using java.util;
using java.lang;
using java.io;
using kairo.unity.util;
using main;

namespace game{

public class Tutorial 
{
	/// <summary>
	/// Shared by all instances and reassigned by every constructor through Init.
	/// </summary>
	private static AppData apdat_;
	/** ID */
	public int id_;
	/** 検索用tag */
	public string tag_;
	/** 説明 */
	public string explain_;
	/** 発見条件script */
	public int termsScript_discover_;
	/** 終了条件script */
	public int termsScript_finish_;
	/** タイムになって表示されるまでの時間 */
	public int delay_;
	/** 終了済ませているか */
	public bool finish;
	/** チュートリアルが進行したか */
	public bool end;

	/** 現在開かれている時間 */
	public int frame_;
	
	/**
	 * コンストラクタ
	 */
	public Tutorial(int id)
	{
		id_ = id;
		end = false;
		frame_ = 0;
		Init();
	}
	public Tutorial(int id, string src)
	{
		id_ = id;
		end = false;
		frame_ = 0;
		Init();
		Load(src);
	}
	private void Init()
	{
		apdat_ = AppData.GetInstance();
	}
	
	/**
	 * ロード
	 */
	public void Load(string src)
	{
		int index = 0;
		string[] strs = StringUtil.Split(src, "\t");
		tag_ = strs[index++];
		explain_ = strs[index++];
		termsScript_discover_ = JInteger.ParseInt(strs[index++]);
		termsScript_finish_ = JInteger.ParseInt(strs[index++]);
		delay_ = JInteger.ParseInt(strs[index++]);
	}
	
	/**
	 * 更新
	 */
	public void Update()
	{
		if (end) return;
		frame_ ++;
	}
	public bool IsDisp()
	{
		// Strictly greater: with delay_ 60 the entry shows from frame 61, and with delay_ 0 after
		// the first Update.
		if (frame_ > delay_){
			return true;
		}
		return false;
	}

	public void Deserialize(InputStream stream)
	{
		end = StreamUtil.ReadBoolean(stream);
		frame_ = StreamUtil.ReadInt(stream);
	}
	
	public void Serialize(OutputStream os)
	{
		StreamUtil.WriteBoolean(os, end);
		StreamUtil.WriteInt(os, frame_);
	}
}
}
