// Stand-in for the Java class library: java.io.ByteArrayOutputStream, written from the callers in
// src/. Close does nothing, as in Java: it may be called twice, and ToByteArray (and writing) still
// work after it.
using System;

namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		private byte[] buf_ = new byte[32];
		private int count_;

		public override void Write(int b)
		{
			lock (this)
			{
				EnsureCapacity(count_ + 1L);
				buf_[count_++] = (byte)b;
			}
		}

		public override void Write(byte[] b, int off, int len)
		{
			CheckRange(b, off, len);
			lock (this)
			{
				EnsureCapacity((long)count_ + len);
				Array.Copy(b, off, buf_, count_, len);
				count_ += len;
			}
		}

		/// <summary>Java <c>toByteArray()</c>: a new array holding everything written so far.</summary>
		public byte[] ToByteArray()
		{
			lock (this)
			{
				byte[] copy = new byte[count_];
				Array.Copy(buf_, copy, count_);
				return copy;
			}
		}

		private void EnsureCapacity(long needed)
		{
			if (needed > Array.MaxLength)
			{
				throw new OutOfMemoryException("ByteArrayOutputStream would exceed the largest array");
			}
			if (needed <= buf_.Length)
			{
				return;
			}
			long size = System.Math.Max((long)buf_.Length * 2, needed);
			if (size > Array.MaxLength)
			{
				size = Array.MaxLength;
			}
			Array.Resize(ref buf_, (int)size);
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
