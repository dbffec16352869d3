// Stand-in for the maker's framework, written from its callers: kairo.unity.util.JarInflater.
// A zip (jar) archive held in memory, read with System.IO.Compression. Entries are named by their
// full path in the archive. A missing entry throws from GetData and GetInputStream and has size -1.
using System;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util
{
	public class JarInflater
	{
		private ZipArchive zip_;

		/// <summary>Opens the archive in <paramref name="archive"/>; bytes that are not a zip throw.</summary>
		public JarInflater(byte[] archive)
		{
			if (archive == null)
			{
				throw new ArgumentNullException("archive");
			}
			zip_ = new ZipArchive(new MemoryStream(archive, false), ZipArchiveMode.Read);
		}

		/// <summary>The entry's bytes, inflated.</summary>
		public byte[] GetData(string entry)
		{
			lock (this)
			{
				ZipArchiveEntry e = Find(entry);
				if (e == null)
				{
					throw new FileNotFoundException("no entry " + entry + " in the archive", entry);
				}
				using (Stream s = e.Open())
				{
					MemoryStream data = new MemoryStream();
					s.CopyTo(data);
					return data.ToArray();
				}
			}
		}

		/// <summary>The entry's bytes as a stream.</summary>
		public java.io.InputStream GetInputStream(string entry)
		{
			return new java.io.ByteArrayInputStream(GetData(entry));
		}

		/// <summary>The entry's inflated size in bytes, or -1 when the archive has no such entry.</summary>
		public int GetSize(string entry)
		{
			lock (this)
			{
				ZipArchiveEntry e = Find(entry);
				return e == null ? -1 : (int)e.Length;
			}
		}

		/// <summary>Releases the archive; reading after it throws.</summary>
		public void Close()
		{
			lock (this)
			{
				if (zip_ != null)
				{
					zip_.Dispose();
					zip_ = null;
				}
			}
		}

		private ZipArchiveEntry Find(string entry)
		{
			if (zip_ == null)
			{
				throw new ObjectDisposedException("JarInflater", "the archive is closed");
			}
			return entry == null ? null : zip_.GetEntry(entry);
		}
	}
}
