// Stand-in for the maker's framework, written from its callers: kairo.unity.util.StreamUtil.
// Java DataOutputStream-style big-endian values on java.io streams. Every Read matches its Write:
//   int 4 bytes, short 2, byte 1 (signed), long 8, float 4 (IEEE bits), boolean 1 (0 or 1),
//   string = int byte count (-1 for null) + UTF-8 bytes,
//   length-prefixed blob (Write(os, data, true)) = int byte count (-1 for null) + the bytes.
// Reading past the end of a stream throws System.IO.EndOfStreamException.
using System;
using System.IO;
using System.Text;
using InputStream = java.io.InputStream;
using OutputStream = java.io.OutputStream;

namespace kairo.unity.util
{
	public static class StreamUtil
	{
		public static int ReadInt(InputStream stream)
		{
			return (ReadUnsigned(stream) << 24) | (ReadUnsigned(stream) << 16) | (ReadUnsigned(stream) << 8) | ReadUnsigned(stream);
		}

		public static void WriteInt(OutputStream os, int value)
		{
			os.Write(value >> 24);
			os.Write(value >> 16);
			os.Write(value >> 8);
			os.Write(value);
		}

		public static short ReadShort(InputStream stream)
		{
			return (short)((ReadUnsigned(stream) << 8) | ReadUnsigned(stream));
		}

		public static void WriteShort(OutputStream os, short value)
		{
			os.Write(value >> 8);
			os.Write(value);
		}

		/// <summary>One byte, signed as Java's byte.</summary>
		public static sbyte ReadByte(InputStream stream)
		{
			return (sbyte)ReadUnsigned(stream);
		}

		/// <summary>The low eight bits of <paramref name="value"/>; takes a byte or an sbyte.</summary>
		public static void WriteByte(OutputStream os, int value)
		{
			os.Write(value);
		}

		public static long ReadLong(InputStream stream)
		{
			long high = (uint)ReadInt(stream);
			long low = (uint)ReadInt(stream);
			return (high << 32) | low;
		}

		public static void WriteLong(OutputStream os, long value)
		{
			WriteInt(os, (int)(value >> 32));
			WriteInt(os, (int)value);
		}

		public static float ReadFloat(InputStream stream)
		{
			return BitConverter.Int32BitsToSingle(ReadInt(stream));
		}

		public static void WriteFloat(OutputStream os, float value)
		{
			WriteInt(os, BitConverter.SingleToInt32Bits(value));
		}

		public static bool ReadBoolean(InputStream stream)
		{
			return ReadUnsigned(stream) != 0;
		}

		public static void WriteBoolean(OutputStream os, bool value)
		{
			os.Write(value ? 1 : 0);
		}

		/// <summary>A string written by WriteString (null comes back as null).</summary>
		public static string ReadString(InputStream stream)
		{
			byte[] bytes = Read(stream, true);
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		public static void WriteString(OutputStream os, string value)
		{
			Write(os, value == null ? null : Encoding.UTF8.GetBytes(value), true);
		}

		/// <summary>Everything left in the stream.</summary>
		public static byte[] Read(InputStream stream)
		{
			MemoryStream all = new MemoryStream();
			byte[] buf = new byte[8192];
			int n;
			while ((n = stream.Read(buf, 0, buf.Length)) > 0)
			{
				all.Write(buf, 0, n);
			}
			return all.ToArray();
		}

		/// <summary>
		/// With <paramref name="lengthPrefixed"/>, a blob written by Write(os, data, true) (null
		/// comes back as null); without it, everything left in the stream.
		/// </summary>
		public static byte[] Read(InputStream stream, bool lengthPrefixed)
		{
			if (!lengthPrefixed)
			{
				return Read(stream);
			}
			int length = ReadInt(stream);
			if (length < 0)
			{
				return null;
			}
			byte[] data = new byte[length];
			int done = 0;
			while (done < length)
			{
				int n = stream.Read(data, done, length - done);
				if (n <= 0)
				{
					throw new EndOfStreamException("the stream ends " + (length - done) + " bytes before the end of a " + length + "-byte block");
				}
				done += n;
			}
			return data;
		}

		/// <summary>
		/// Writes <paramref name="data"/>, after its length when <paramref name="lengthPrefixed"/>
		/// (a null array is then written as length -1); without the prefix a null array writes
		/// nothing.
		/// </summary>
		public static void Write(OutputStream os, byte[] data, bool lengthPrefixed)
		{
			if (lengthPrefixed)
			{
				WriteInt(os, data == null ? -1 : data.Length);
			}
			if (data != null && data.Length > 0)
			{
				os.Write(data, 0, data.Length);
			}
		}

		private static int ReadUnsigned(InputStream stream)
		{
			int b = stream.Read();
			if (b < 0)
			{
				throw new EndOfStreamException("the stream has ended");
			}
			return b;
		}
	}
}
