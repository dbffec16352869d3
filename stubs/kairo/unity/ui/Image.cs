// Stand-in for the maker's framework (kairo.unity.ui.Image), written from its callers.
// A blank placeholder that only knows its size. Load reads the size from a PNG's IHDR chunk.
using System;

namespace kairo.unity.ui
{
	public class Image
	{
		private static readonly byte[] PNG_SIGNATURE = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		private readonly int width_;

		private readonly int height_;

		private bool disposed_;

		internal Image(int width, int height)
		{
			if (width < 0 || height < 0)
			{
				throw new ArgumentException("image size " + width + "x" + height);
			}
			width_ = width;
			height_ = height;
		}

		/// <summary>
		/// A placeholder the size of the PNG in data. Throws when data is not a PNG (the signature and
		/// the IHDR chunk that must follow it).
		/// </summary>
		public static Image Load(byte[] data)
		{
			if (data == null || data.Length < 24)
			{
				throw new FormatException("not a PNG image: too short");
			}
			for (int i = 0; i < PNG_SIGNATURE.Length; i++)
			{
				if (data[i] != PNG_SIGNATURE[i])
				{
					throw new FormatException("not a PNG image: bad signature");
				}
			}
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
			{
				throw new FormatException("not a PNG image: no IHDR chunk");
			}
			return new Image(ReadInt(data, 16), ReadInt(data, 20));
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		/// <summary>Releases the image; it keeps its size for callers that still ask.</summary>
		public void Dispose()
		{
			disposed_ = true;
		}

		internal bool IsDisposed()
		{
			return disposed_;
		}

		private static int ReadInt(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}
	}
}
