// Stand-in for the maker's framework (kairo.unity.ui.Sound, the element of ResourceManager.sound), written from its callers.
// There is no audio; a sound only keeps time on the host clock, so that a sound played once
// reports that it has finished after its length.
namespace kairo.unity.ui
{
	public class Sound
	{
		/// <summary>GetState: never played, or stopped.</summary>
		internal const int STATE_STOP = 0;

		/// <summary>GetState: playing.</summary>
		internal const int STATE_PLAY = 1;

		/// <summary>GetState: played to its end.</summary>
		internal const int STATE_END = 3;

		private readonly string name_;

		private readonly long length_;

		private int loop_;

		private int type_;

		private bool playing_;

		private long startTime_;

		internal Sound(string name, long lengthMillis)
		{
			name_ = name;
			length_ = lengthMillis;
		}

		/// <summary>-1 repeats forever, 0 plays once, n plays n more times.</summary>
		public void SetLoop(int loop)
		{
			loop_ = loop;
		}

		/// <summary>The channel it plays on: 0 music, 1 effects.</summary>
		public void SetSoundType(int type)
		{
			type_ = type;
		}

		/// <summary>0 stopped (or never played), 1 playing, 3 finished (played to its end).</summary>
		public int GetState()
		{
			lock (this)
			{
				if (!playing_)
				{
					return startTime_ == 0 ? STATE_STOP : STATE_END;
				}
				if (loop_ >= 0 && UnityEngine.Player.CurrentTimeMillis() - startTime_ >= length_ * (loop_ + 1L))
				{
					playing_ = false;
					return STATE_END;
				}
				return STATE_PLAY;
			}
		}

		internal int GetSoundType()
		{
			return type_;
		}

		public override string ToString()
		{
			return "Sound " + name_ + " (" + length_ + " ms)";
		}

		internal void Start()
		{
			lock (this)
			{
				playing_ = true;
				startTime_ = UnityEngine.Player.CurrentTimeMillis();
			}
		}

		internal void Stop()
		{
			lock (this)
			{
				playing_ = false;
				startTime_ = 0;
			}
		}
	}
}
