/*
 * Holds one character entry: a resource id and a name parsed from a tab-separated line, in that
 * order.
 */
using System;
using java.lang;

using kairo.unity.util;

namespace game
{
	public class Character
	{
		public int resourceId_;
		public string name_;

		public Character()
		{
		}
		
		public Character(string src)
		{
			Load(src);
		}
		
		public void Load(string src)
		{
			int c = 0;
			string[] sbuf = StringUtil.Split(src, "\t");
			resourceId_ = JInteger.ParseInt(sbuf[c++]);
			name_ = sbuf[c++];
		}
	}
}
