// Stand-in for the maker's framework, written from its callers: kairo.unity.util.SecureProperty.
// A typed save record of slots (nested records, ints, longs, strings, byte blocks) whose defaults,
// given to the constructor, fix how many slots of each kind it has. ToByteArray writes, with
// StreamUtil:
//   int MAGIC, int version 1,
//   int n + n records (byte 1 + length-prefixed nested ToByteArray, or byte 0 for null),
//   int n + n ints, int n + n longs, int n + n strings, int n + n length-prefixed blocks.
// Load reads that back into the slots it has: a blob with fewer slots of a kind, or one that ends
// early (an older or shorter save), leaves the remaining slots at their defaults; slots beyond
// this record's counts are read and dropped.
using System;
using System.IO;
using ByteArrayInputStream = java.io.ByteArrayInputStream;
using ByteArrayOutputStream = java.io.ByteArrayOutputStream;

namespace kairo.unity.util
{
	public class SecureProperty
	{
		/// <summary>"SPRP": the first int of every blob.</summary>
		private const int MAGIC = 0x53505250;

		private const int VERSION = 1;

		public SecureProperty[] pros;

		public SecureInt[] ints;

		public long[] lngs;

		public SecureString[] strs;

		public byte[][] bins;

		/// <summary>
		/// A record with one slot per default value, each set to its default: nested records are
		/// copied (a null default stays null), arrays of the blocks are copied.
		/// </summary>
		public SecureProperty(SecureProperty[] props, int[] ints, long[] lngs, string[] strs, byte[][] bins)
		{
			props = props ?? new SecureProperty[0];
			ints = ints ?? new int[0];
			lngs = lngs ?? new long[0];
			strs = strs ?? new string[0];
			bins = bins ?? new byte[0][];
			this.pros = new SecureProperty[props.Length];
			for (int i = 0; i < props.Length; i++)
			{
				this.pros[i] = props[i] == null ? null : props[i].Copy();
			}
			this.ints = new SecureInt[ints.Length];
			for (int i = 0; i < ints.Length; i++)
			{
				this.ints[i] = new SecureInt(ints[i]);
			}
			this.lngs = (long[])lngs.Clone();
			this.strs = new SecureString[strs.Length];
			for (int i = 0; i < strs.Length; i++)
			{
				this.strs[i] = SecureString.ValueOf(strs[i]);
			}
			this.bins = new byte[bins.Length][];
			for (int i = 0; i < bins.Length; i++)
			{
				this.bins[i] = bins[i] == null ? null : (byte[])bins[i].Clone();
			}
		}

		/// <summary>Every slot, in the layout described at the top of this file.</summary>
		public byte[] ToByteArray()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, MAGIC);
			StreamUtil.WriteInt(os, VERSION);
			StreamUtil.WriteInt(os, pros.Length);
			foreach (SecureProperty p in pros)
			{
				StreamUtil.WriteBoolean(os, p != null);
				if (p != null)
				{
					StreamUtil.Write(os, p.ToByteArray(), true);
				}
			}
			StreamUtil.WriteInt(os, ints.Length);
			foreach (SecureInt v in ints)
			{
				StreamUtil.WriteInt(os, v == null ? 0 : v.Get());
			}
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs)
			{
				StreamUtil.WriteLong(os, v);
			}
			StreamUtil.WriteInt(os, strs.Length);
			foreach (SecureString v in strs)
			{
				StreamUtil.WriteString(os, SecureString.ToString(v));
			}
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] v in bins)
			{
				StreamUtil.Write(os, v, true);
			}
			return os.ToByteArray();
		}

		/// <summary>
		/// Sets the slots from a blob of ToByteArray. Null or empty data changes nothing; data that
		/// is not such a blob (another first int, a later version) throws.
		/// </summary>
		public void Load(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			if (StreamUtil.ReadInt(stream) != MAGIC)
			{
				throw new IOException("not a SecureProperty record");
			}
			int version = StreamUtil.ReadInt(stream);
			if (version > VERSION)
			{
				throw new IOException("SecureProperty record version " + version + " is newer than " + VERSION);
			}
			try
			{
				int n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					bool present = StreamUtil.ReadBoolean(stream);
					byte[] nested = present ? StreamUtil.Read(stream, true) : null;
					if (i < pros.Length && pros[i] != null && nested != null)
					{
						pros[i].Load(nested);
					}
				}
				n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					int v = StreamUtil.ReadInt(stream);
					if (i < ints.Length)
					{
						ints[i] = new SecureInt(v);
					}
				}
				n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					long v = StreamUtil.ReadLong(stream);
					if (i < lngs.Length)
					{
						lngs[i] = v;
					}
				}
				n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					string v = StreamUtil.ReadString(stream);
					if (i < strs.Length)
					{
						strs[i] = SecureString.ValueOf(v);
					}
				}
				n = StreamUtil.ReadInt(stream);
				for (int i = 0; i < n; i++)
				{
					byte[] v = StreamUtil.Read(stream, true);
					if (i < bins.Length)
					{
						bins[i] = v;
					}
				}
			}
			catch (EndOfStreamException)
			{
				// A shorter blob: the slots it does not reach keep what they had.
			}
		}

		/// <summary>A deep copy: the same slots with the same values, sharing nothing.</summary>
		private SecureProperty Copy()
		{
			SecureProperty copy = new SecureProperty(null, null, null, null, null);
			copy.pros = new SecureProperty[pros.Length];
			for (int i = 0; i < pros.Length; i++)
			{
				copy.pros[i] = pros[i] == null ? null : pros[i].Copy();
			}
			copy.ints = new SecureInt[ints.Length];
			for (int i = 0; i < ints.Length; i++)
			{
				copy.ints[i] = ints[i] == null ? null : new SecureInt(ints[i]);
			}
			copy.lngs = (long[])lngs.Clone();
			copy.strs = new SecureString[strs.Length];
			for (int i = 0; i < strs.Length; i++)
			{
				copy.strs[i] = SecureString.ValueOf(SecureString.ToString(strs[i]));
			}
			copy.bins = new byte[bins.Length][];
			for (int i = 0; i < bins.Length; i++)
			{
				copy.bins[i] = bins[i] == null ? null : (byte[])bins[i].Clone();
			}
			return copy;
		}
	}
}
