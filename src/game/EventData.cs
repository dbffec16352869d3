/*
 * Holds one event definition parsed from a tab-separated line; the columns come in a fixed order,
 * and the script column is parsed by AppData.ReadScript.
 */
using System;

using kairo.unity.util;
using main;
using kairo.unity.ui;
using JInteger = java.lang.JInteger;

namespace game
{
	public class EventData
	{
		public int id_;
		public String name_;
		public int country_;
		public int[] month_;
		public int[][] script_;
		public int week_;
		public int delay_;
		public int demand_;
		public EventData()
		{
		}

		public EventData(int id, String src)
		{
			Load(id, src);
		}

		public void Load(int id, String src)
		{
			id_ = id;
			int cnt = 0;
			String[] set = StringUtil.Split(src, "\t");
			name_ = set[cnt++];
			country_ = JInteger.ParseInt(set[cnt++]);
			month_ = new int[2];
			month_[0] = JInteger.ParseInt(set[cnt++]);
			// Positive months are stored zero-based, so 3 becomes 2; a 0 stays 0.
			if(month_[0] > 0) month_[0]--;
			month_[1] = JInteger.ParseInt(set[cnt++]);
			if(month_[1] > 0) month_[1]--;
			script_ = AppData.ReadScript(set[cnt++]);
			week_ = JInteger.ParseInt(set[cnt++]);
			delay_ = JInteger.ParseInt(set[cnt++]);
			demand_ = JInteger.ParseInt(set[cnt++]);
		}

		public int GetEffectiveTerm()
		{
			// Converts weeks to milliseconds; one week gives 604,800,000.
			return week_ * 7 * 24 * 60 * 60 * 1000;
		}
	}
}
