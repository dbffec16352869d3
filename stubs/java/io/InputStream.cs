// Stand-in for the Java class library: java.io.InputStream, written from the callers in src/ and
// from what the framework's StreamUtil needs to read (Read, Available, Close).
using System;
using System.IO;

namespace java.io
{
	public abstract class InputStream
	{
		/// <summary>Java <c>read()</c>: the next byte as 0..255, or -1 at the end of the stream.</summary>
		public abstract int Read();

		/// <summary>
		/// Java <c>read(b, off, len)</c>: reads up to <paramref name="len"/> bytes into
		/// <paramref name="b"/> at <paramref name="off"/> and returns how many, 0 when len is 0, or
		/// -1 at the end of the stream. This default reads byte by byte through Read().
		/// </summary>
		public virtual int Read(byte[] b, int off, int len)
		{
			CheckRange(b, off, len);
			if (len == 0)
			{
				return 0;
			}
			int c = Read();
			if (c == -1)
			{
				return -1;
			}
			b[off] = (byte)c;
			int i = 1;
			try
			{
				for (; i < len; i++)
				{
					c = Read();
					if (c == -1)
					{
						break;
					}
					b[off + i] = (byte)c;
				}
			}
			catch (IOException)
			{
				// As in Java: what has been read so far is returned.
			}
			return i;
		}

		/// <summary>Java <c>available()</c>: bytes readable without blocking; 0 by default.</summary>
		public virtual int Available()
		{
			return 0;
		}

		/// <summary>Java <c>close()</c>: does nothing by default; may be called more than once.</summary>
		public virtual void Close()
		{
		}

		private static void CheckRange(byte[] b, int off, int len)
		{
			if (off < 0 || len < 0 || len > b.Length - off)
			{
				throw new ArgumentOutOfRangeException("off", "offset " + off + ", length " + len + ", array length " + b.Length);
			}
		}
	}
}
