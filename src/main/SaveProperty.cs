using java.io;
using kairo.unity.util;

namespace main
{
	/// <summary>
	/// One save record: the system save (AppData.sysSave_) and the game save (AppData.save_) are
	/// kept in it. pros holds nested records of the same kind.
	/// Stream layout (StreamUtil, big-endian): int n + n ints, int n + n longs, int n + n strings
	/// (StreamUtil.WriteString), int n + n nested records each after a bool "present"; a count of
	/// -1 stands for a null array.
	/// </summary>
	public class SaveProperty
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public SaveProperty[] pros;

		public SaveProperty()
		{
		}

		/// <summary>Arrays of the given sizes; every nested record is created, empty.</summary>
		public SaveProperty(int intNum, int lngNum, int strNum, int proNum)
		{
			ints = new int[intNum];
			lngs = new long[lngNum];
			strs = new string[strNum];
			for (int i = 0; i < strs.Length; i++)
			{
				strs[i] = "";
			}
			pros = new SaveProperty[proNum];
			for (int i = 0; i < pros.Length; i++)
			{
				pros[i] = new SaveProperty(0, 0, 0, 0);
			}
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, ints == null ? -1 : ints.Length);
			for (int i = 0; ints != null && i < ints.Length; i++)
			{
				StreamUtil.WriteInt(os, ints[i]);
			}
			StreamUtil.WriteInt(os, lngs == null ? -1 : lngs.Length);
			for (int i = 0; lngs != null && i < lngs.Length; i++)
			{
				StreamUtil.WriteLong(os, lngs[i]);
			}
			StreamUtil.WriteInt(os, strs == null ? -1 : strs.Length);
			for (int i = 0; strs != null && i < strs.Length; i++)
			{
				StreamUtil.WriteString(os, strs[i]);
			}
			StreamUtil.WriteInt(os, pros == null ? -1 : pros.Length);
			for (int i = 0; pros != null && i < pros.Length; i++)
			{
				StreamUtil.WriteBoolean(os, pros[i] != null);
				if (pros[i] != null)
				{
					pros[i].Serialize(os);
				}
			}
		}

		public void Deserialize(InputStream stream)
		{
			int n = StreamUtil.ReadInt(stream);
			ints = n < 0 ? null : new int[n];
			for (int i = 0; i < n; i++)
			{
				ints[i] = StreamUtil.ReadInt(stream);
			}
			n = StreamUtil.ReadInt(stream);
			lngs = n < 0 ? null : new long[n];
			for (int i = 0; i < n; i++)
			{
				lngs[i] = StreamUtil.ReadLong(stream);
			}
			n = StreamUtil.ReadInt(stream);
			strs = n < 0 ? null : new string[n];
			for (int i = 0; i < n; i++)
			{
				strs[i] = StreamUtil.ReadString(stream);
			}
			n = StreamUtil.ReadInt(stream);
			pros = n < 0 ? null : new SaveProperty[n];
			for (int i = 0; i < n; i++)
			{
				if (StreamUtil.ReadBoolean(stream))
				{
					pros[i] = new SaveProperty();
					pros[i].Deserialize(stream);
				}
			}
		}
	}
}
