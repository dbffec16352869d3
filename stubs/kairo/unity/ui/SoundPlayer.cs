// Stand-in for the maker's framework (kairo.unity.ui.SoundPlayer), written from its callers.
// The two channels (0 music, 1 effects) with their volume and mute, and the sounds playing on them.
// Nothing is heard; the sounds keep time (see Sound).
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class SoundPlayer
	{
		private static SoundPlayer instance_;

		private static readonly object lock_ = new object();

		private readonly int[] volumes_ = { 255, 255 };

		private readonly bool[] mutes_ = new bool[2];

		private readonly List<Sound> playing_ = new List<Sound>();

		private SoundPlayer()
		{
		}

		public static SoundPlayer GetInstance()
		{
			lock (lock_)
			{
				if (instance_ == null)
				{
					instance_ = new SoundPlayer();
				}
				return instance_;
			}
		}

		/// <summary>Volume 0..255 of channel 0 (music) or 1 (effects).</summary>
		public void SetVolume(int channel, int volume)
		{
			lock (lock_)
			{
				volumes_[Channel(channel)] = volume < 0 ? 0 : (volume > 255 ? 255 : volume);
			}
		}

		public void SetMute(int channel, bool mute)
		{
			lock (lock_)
			{
				mutes_[Channel(channel)] = mute;
			}
		}

		/// <summary>
		/// Starts sound from its beginning. Music plays one piece at a time, so starting a music
		/// sound stops the music that was playing; effects play together.
		/// </summary>
		public void Play(Sound sound)
		{
			lock (lock_)
			{
				if (sound.GetSoundType() == 0)
				{
					for (int i = playing_.Count - 1; i >= 0; i--)
					{
						if (playing_[i] != sound && playing_[i].GetSoundType() == 0)
						{
							playing_[i].Stop();
							playing_.RemoveAt(i);
						}
					}
				}
				sound.Start();
				if (!playing_.Contains(sound))
				{
					playing_.Add(sound);
				}
			}
		}

		/// <summary>Stops the sounds playing on channel 0 (music) or 1 (effects).</summary>
		public void Stop(int channel)
		{
			lock (lock_)
			{
				int type = Channel(channel);
				for (int i = playing_.Count - 1; i >= 0; i--)
				{
					if (Channel(playing_[i].GetSoundType()) == type)
					{
						playing_[i].Stop();
						playing_.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>Stops every sound.</summary>
		public void StopAll()
		{
			lock (lock_)
			{
				foreach (Sound s in playing_)
				{
					s.Stop();
				}
				playing_.Clear();
			}
		}

		private static int Channel(int channel)
		{
			return channel == 0 ? 0 : 1;
		}
	}
}
