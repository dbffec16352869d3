/*
 * Holds one entry parsed from a tab-separated text line.
 */
using System;

using kairo.unity.util;
using main;
using kairo.unity.ui;
using JInteger = java.lang.JInteger;

namespace game
{
	public class Enterprise
	{
		public String name_;
		public String explain_;
		public int carry_;
		public int friendship_;

		public Enterprise()
		{
		}

		public Enterprise(String src)
		{
			Load(src);
		}

		public void Load(String src)
		{
			// Columns are read in fixed order: name, explanation, then carry and friendship parsed
			// as integers.
			int cnt = 0;
			String[] set = StringUtil.Split(src, "\t");
			name_ = set[cnt++];
			explain_ = set[cnt++];
			carry_ = JInteger.ParseInt(set[cnt++]);
			friendship_ = JInteger.ParseInt(set[cnt++]);
		}
	}
}
