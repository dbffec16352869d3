// Stand-in for the maker's framework (kairo.unity.ui.ResourceManager), written from its callers.
// A resource pack of images (blank placeholders with a size), sebs (sprite animations, see Seb) and
// sounds (named, with a length; see Sound), in a plain pack format of this stand-in's own:
//
//   Pack format: UTF-8 text, one entry a line; blank lines and lines starting with # are skipped;
//   fields are separated by spaces or tabs.
//     pack 1                                   first entry: marks the text as a pack
//     img W H [NOTE]                           the next image: a blank W x H placeholder
//     seb FRAMES LAYERS [I SX SY SW SH DX DY]  the next seb: FRAMES frames of LAYERS layers; with the
//                                              seven numbers every layer of every frame is the sprite
//                                              {0, I, SX, SY, SW, SH, DX, DY}; without them every
//                                              layer starts absent (GetSprite gives null)
//     sp F L I SX SY SW SH DX DY               sets layer L of frame F of the last seb to that sprite
//     none F L                                 makes layer L of frame F of the last seb absent
//     sound NAME LENGTH_MS                     the next sound; played once it finishes after LENGTH_MS
//   F and L may be * (every frame, every layer). I is an index into img (-1 draws nothing). Images,
//   sebs and sounds are numbered from 0 in the order they appear.
//   A pack may also be a zip archive holding that text in an entry named res.inf (record 2 of store 1
//   is read both as the port's archive and as its pack).
//
// The seven constructor strings choose the kinds to load: the first images, the second sebs, the
// third sounds (the other four are not used). null loads the kind, "" skips it, and any other string
// (the name of that kind's list in the maker's packs) loads it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace kairo.unity.ui
{
	public class ResourceManager
	{
		private const string ARCHIVE_ENTRY = "res.inf";

		public Image[] img = new Image[0];

		public Seb[] seb = new Seb[0];

		public Sound[] sound = new Sound[0];

		private readonly bool loadImages_;

		private readonly bool loadSebs_;

		private readonly bool loadSounds_;

		/// <summary>imgInfo, sebInfo, soundInfo choose the kinds to load (see the top of this file); the other four are not used.</summary>
		public ResourceManager(string imgInfo, string sebInfo, string soundInfo, string info4, string info5, string info6, string info7)
		{
			loadImages_ = imgInfo == null || imgInfo.Length > 0;
			loadSebs_ = sebInfo == null || sebInfo.Length > 0;
			loadSounds_ = soundInfo == null || soundInfo.Length > 0;
		}

		/// <summary>
		/// The maker's packs name their records with these bits (0 in every caller); this pack format
		/// has no record names, so only this manager is returned, for chaining.
		/// </summary>
		public ResourceManager SetRecordNameBits(int bits)
		{
			return this;
		}

		/// <summary>Reads a pack from data (the text, or a zip archive with the text in res.inf). storage is where it came from.</summary>
		public void Load(byte[] data, int storage)
		{
			if (data == null || data.Length == 0)
			{
				throw new IOException("resource pack from storage " + storage + " is empty");
			}
			if (data.Length >= 4 && data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4)
			{
				data = ReadArchiveEntry(data);
			}
			Parse(Encoding.UTF8.GetString(data));
		}

		/// <summary>Reads the pack named name from storage (Storage.Read(storage, false, name)).</summary>
		public void Load(string name, int storage)
		{
			Load(kairo.unity.io.Storage.Read(storage, false, name), storage);
		}

		/// <summary>Draws the current frame of seb[index] with this pack's images.</summary>
		public void DrawSeb(Graphics g, int x, int y, int index)
		{
			seb[index].Draw(g, x, y, img);
		}

		/// <summary>Releases the images and stops the sounds; the pack is empty afterwards.</summary>
		public void Dispose()
		{
			foreach (Image i in img)
			{
				i.Dispose();
			}
			foreach (Sound s in sound)
			{
				s.Stop();
			}
			img = new Image[0];
			seb = new Seb[0];
			sound = new Sound[0];
		}

		private static byte[] ReadArchiveEntry(byte[] data)
		{
			using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
			{
				ZipArchiveEntry entry = zip.GetEntry(ARCHIVE_ENTRY);
				if (entry == null)
				{
					throw new IOException("resource archive has no " + ARCHIVE_ENTRY);
				}
				using (Stream s = entry.Open())
				{
					MemoryStream m = new MemoryStream();
					s.CopyTo(m);
					return m.ToArray();
				}
			}
		}

		private void Parse(string text)
		{
			List<Image> images = new List<Image>();
			List<int[][][]> sebs = new List<int[][][]>();
			List<int> layers = new List<int>();
			List<Sound> sounds = new List<Sound>();
			string[] lines = text.Split('\n');
			bool header = false;
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].Trim();
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					if (!header)
					{
						if (f.Length != 2 || f[0] != "pack" || f[1] != "1")
						{
							throw new FormatException("a pack starts with `pack 1`");
						}
						header = true;
						continue;
					}
					switch (f[0])
					{
					case "img":
						Need(f, 3, 4);
						images.Add(new Image(Int(f[1]), Int(f[2])));
						break;
					case "seb":
						if (f.Length != 3 && f.Length != 10)
						{
							throw new FormatException("seb takes FRAMES LAYERS and an optional sprite of 7 numbers");
						}
						int frames = Int(f[1]);
						int count = Int(f[2]);
						if (frames < 0 || count < 0)
						{
							throw new FormatException("negative seb size");
						}
						int[] sprite = f.Length == 10 ? Sprite(f, 3) : null;
						int[][][] s = new int[frames][][];
						for (int i = 0; i < frames; i++)
						{
							s[i] = new int[count][];
							for (int k = 0; k < count; k++)
							{
								s[i][k] = sprite != null ? (int[]) sprite.Clone() : null;
							}
						}
						sebs.Add(s);
						layers.Add(count);
						break;
					case "sp":
						Need(f, 10, 10);
						SetSprite(sebs, layers, f, Sprite(f, 3));
						break;
					case "none":
						Need(f, 3, 3);
						SetSprite(sebs, layers, f, null);
						break;
					case "sound":
						Need(f, 3, 3);
						sounds.Add(new Sound(f[1], long.Parse(f[2])));
						break;
					default:
						throw new FormatException("unknown entry " + f[0]);
					}
				}
				catch (FormatException e)
				{
					throw new FormatException("resource pack line " + (n + 1) + ": " + e.Message, e);
				}
				catch (OverflowException e)
				{
					throw new FormatException("resource pack line " + (n + 1) + ": " + e.Message, e);
				}
			}
			if (!header)
			{
				throw new FormatException("resource pack has no `pack 1` line");
			}
			if (loadImages_)
			{
				img = images.ToArray();
			}
			if (loadSebs_)
			{
				Seb[] list = new Seb[sebs.Count];
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = new Seb(sebs[i], layers[i]);
				}
				seb = list;
			}
			if (loadSounds_)
			{
				sound = sounds.ToArray();
			}
		}

		/// <summary>Sets layer L of frame F of the last seb (either may be *) to sprite.</summary>
		private static void SetSprite(List<int[][][]> sebs, List<int> layers, string[] f, int[] sprite)
		{
			if (sebs.Count == 0)
			{
				throw new FormatException(f[0] + " before any seb");
			}
			int[][][] s = sebs[sebs.Count - 1];
			int count = layers[layers.Count - 1];
			int frame = f[1] == "*" ? -1 : Int(f[1]);
			int layer = f[2] == "*" ? -1 : Int(f[2]);
			if (frame >= s.Length || layer >= count || frame < -1 || layer < -1)
			{
				throw new FormatException("frame " + f[1] + " layer " + f[2] + " outside the seb (" + s.Length + " frames, " + count + " layers)");
			}
			for (int i = 0; i < s.Length; i++)
			{
				for (int k = 0; k < count; k++)
				{
					if ((frame < 0 || frame == i) && (layer < 0 || layer == k))
					{
						s[i][k] = sprite != null ? (int[]) sprite.Clone() : null;
					}
				}
			}
		}

		private static int[] Sprite(string[] f, int start)
		{
			int[] sprite = new int[8];
			for (int i = 0; i < 7; i++)
			{
				sprite[i + 1] = Int(f[start + i]);
			}
			return sprite;
		}

		private static void Need(string[] f, int min, int max)
		{
			if (f.Length < min || f.Length > max)
			{
				throw new FormatException(f[0] + " takes " + (min - 1) + (max > min ? " or " + (max - 1) : "") + " fields");
			}
		}

		private static int Int(string s)
		{
			return int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
