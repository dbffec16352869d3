// Stand-in for the maker's framework, written from its callers: kairo.unity.io.RecordStore.
// Numbered stores of numbered records (both from 0), kept as files so that they survive a restart:
//   <TRADE_DATA>/rms<store>/<record>.rec   (TRADE_DATA defaults to ./savedata)
// A store exists once its folder does. The game uses store 0 (record 0 the system save, records
// 1..4 the game slots) and store 1 (the downloaded data, records 0..29). Each record is written to
// a temporary file first and then moved into place, so a record is either old or new, never half
// written. All access goes through one lock, so worker threads and the frame thread can share it.
using System;
using System.IO;

namespace kairo.unity.io
{
	public class RecordStore
	{
		/// <summary>The stores CreateRecordStore makes: 0 the saves, 1 the downloaded data.</summary>
		private const int STORES = 2;

		private static readonly object lock_ = new object();

		private readonly int id_;

		private bool open_;

		private RecordStore(int id)
		{
			id_ = id;
			open_ = true;
		}

		/// <summary>
		/// Makes the app's stores (0 and 1) new and empty, dropping anything they held: the first
		/// start, or a start whose system save could not be read.
		/// </summary>
		public static void CreateRecordStore()
		{
			lock (lock_)
			{
				for (int id = 0; id < STORES; id++)
				{
					string dir = Folder(id);
					if (Directory.Exists(dir))
					{
						Directory.Delete(dir, true);
					}
					Directory.CreateDirectory(dir);
				}
			}
		}

		/// <summary>Opens store <paramref name="id"/>; throws when it does not exist.</summary>
		public static RecordStore OpenRecordStore(int id)
		{
			lock (lock_)
			{
				if (!Directory.Exists(Folder(id)))
				{
					throw new IOException("record store " + id + " does not exist");
				}
				return new RecordStore(id);
			}
		}

		/// <summary>Opens store <paramref name="id"/>, reads record <paramref name="n"/> and closes it.</summary>
		public static byte[] ReadRecord(int id, int n)
		{
			RecordStore store = OpenRecordStore(id);
			try
			{
				return store.ReadRecord(n);
			}
			finally
			{
				store.CloseRecordStore();
			}
		}

		/// <summary>A copy of record <paramref name="n"/>; throws when there is none.</summary>
		public byte[] ReadRecord(int n)
		{
			lock (lock_)
			{
				CheckRecord(n);
				return File.ReadAllBytes(RecordFile(id_, n));
			}
		}

		/// <summary>Adds a record of <paramref name="size"/> zero bytes after the last one.</summary>
		public void AddRecord(int size)
		{
			if (size < 0)
			{
				throw new ArgumentOutOfRangeException("size", "a record cannot have " + size + " bytes");
			}
			AddRecord(new byte[size]);
		}

		/// <summary>Adds a record holding <paramref name="data"/> after the last one.</summary>
		public void AddRecord(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			lock (lock_)
			{
				CheckOpen();
				Store(RecordFile(id_, Count(id_)), data);
			}
		}

		/// <summary>Replaces the content of record <paramref name="n"/> with <paramref name="data"/>.</summary>
		public void WriteRecord(int n, byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			lock (lock_)
			{
				CheckRecord(n);
				Store(RecordFile(id_, n), data);
			}
		}

		public int GetNumRecords()
		{
			lock (lock_)
			{
				CheckOpen();
				return Count(id_);
			}
		}

		/// <summary>Removes the last record; an empty store stays empty.</summary>
		public void RemoveLastRecord()
		{
			lock (lock_)
			{
				CheckOpen();
				int count = Count(id_);
				if (count > 0)
				{
					File.Delete(RecordFile(id_, count - 1));
				}
			}
		}

		/// <summary>Removes every record; the store itself stays.</summary>
		public void RemoveAllRecord()
		{
			lock (lock_)
			{
				CheckOpen();
				for (int n = Count(id_) - 1; n >= 0; n--)
				{
					File.Delete(RecordFile(id_, n));
				}
			}
		}

		/// <summary>Closes the store; using it afterwards throws. Closing twice does nothing.</summary>
		public void CloseRecordStore()
		{
			lock (lock_)
			{
				open_ = false;
			}
		}

		private void CheckOpen()
		{
			if (!open_)
			{
				throw new InvalidOperationException("record store " + id_ + " is closed");
			}
			if (!Directory.Exists(Folder(id_)))
			{
				throw new IOException("record store " + id_ + " does not exist any more");
			}
		}

		private void CheckRecord(int n)
		{
			CheckOpen();
			int count = Count(id_);
			if (n < 0 || n >= count)
			{
				throw new IOException("record store " + id_ + " has no record " + n + " (it has " + count + ")");
			}
		}

		/// <summary>The records of a store are the files 0.rec, 1.rec, … with no gap.</summary>
		private static int Count(int id)
		{
			int n = 0;
			while (File.Exists(RecordFile(id, n)))
			{
				n++;
			}
			return n;
		}

		private static void Store(string file, byte[] data)
		{
			string temp = file + ".tmp";
			using (FileStream fs = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				fs.Write(data, 0, data.Length);
				fs.Flush(true);
			}
			File.Move(temp, file, true);
		}

		private static string Folder(int id)
		{
			return Path.Combine(UnityEngine.Player.DataFolder(), "rms" + id);
		}

		private static string RecordFile(int id, int n)
		{
			return Path.Combine(Folder(id), n + ".rec");
		}
	}
}
