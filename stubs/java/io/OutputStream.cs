// Stand-in for the Java class library: java.io.OutputStream, written from the callers in src/ and
// from what the framework's StreamUtil needs to write (Write, Flush, Close).
using System;

namespace java.io
{
	public abstract class OutputStream
	{
		/// <summary>Java <c>write(int)</c>: writes the low eight bits of <paramref name="b"/>.</summary>
		public abstract void Write(int b);

		/// <summary>
		/// Java <c>write(b, off, len)</c>: writes <paramref name="len"/> bytes of <paramref name="b"/>
		/// from <paramref name="off"/>. This default writes byte by byte through Write(int).
		/// </summary>
		public virtual void Write(byte[] b, int off, int len)
		{
			CheckRange(b, off, len);
			for (int i = 0; i < len; i++)
			{
				Write(b[off + i]);
			}
		}

		/// <summary>Java <c>flush()</c>: does nothing by default.</summary>
		public virtual void Flush()
		{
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
