// Stand-in for the Java class library: java.io.ByteArrayInputStream, written from the callers in
// src/. It reads the given array itself (no copy); Close does nothing, as in Java.
using System;

namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private readonly int count_;
		private int pos_;

		/// <summary>Java <c>new ByteArrayInputStream(buf)</c>; a null array throws.</summary>
		public ByteArrayInputStream(byte[] buf)
		{
			buf_ = buf;
			count_ = buf.Length;
			pos_ = 0;
		}

		public override int Read()
		{
			lock (this)
			{
				return pos_ < count_ ? buf_[pos_++] : -1;
			}
		}

		public override int Read(byte[] b, int off, int len)
		{
			CheckRange(b, off, len);
			lock (this)
			{
				if (pos_ >= count_)
				{
					return -1;
				}
				int avail = count_ - pos_;
				if (len > avail)
				{
					len = avail;
				}
				if (len <= 0)
				{
					return 0;
				}
				Array.Copy(buf_, pos_, b, off, len);
				pos_ += len;
				return len;
			}
		}

		/// <summary>Java <c>available()</c>: the bytes not read yet.</summary>
		public override int Available()
		{
			lock (this)
			{
				return count_ - pos_;
			}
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
