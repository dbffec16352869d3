/*
 * Holds one install-bonus record decoded from a binary stream. Both constructors read the same
 * layout: gid, bonus value, received time as a long, state, install-data gid, then a count
 * followed by that many gid and flag pairs for GameAppliState. The string constructor first
 * unpacks its argument with IntentUtil.UnpackReceivedData; the byte constructor reads the bytes
 * directly. Outside code only reads the fields, apart from ClampBonusValue.
 */
using System;
using kairo.unity.util;

namespace system.install.ui
{

	using JString = java.lang.JString;
	using Vector = java.util.Vector;
	using ByteArrayInputStream = java.io.ByteArrayInputStream;
	using InputStream = java.io.InputStream;

	public class BonusItem
	{
		/// <summary>
		/// Values of state_: STATE_RECEIVE is 0 and STATE_NONE is -1.
		/// </summary>
		public const int STATE_RECEIVE = 0;
		public const int STATE_NONE = -1;
		int gid_;
		int bonusValue_;
		long receivedTimeMillis_;
		int state_;
		int installDataGid_;
		public java.util.Vector<InstallManager.GameAppliState> gameAppliStateList_;


		public BonusItem(String installBonusInfo)
		{

			byte[] unpackedInstallBonusData = IntentUtil.UnpackReceivedData(installBonusInfo);
					
			ByteArrayInputStream inputStream = new ByteArrayInputStream(unpackedInstallBonusData);
			gid_ = StreamUtil.ReadInt(inputStream);
			bonusValue_ = StreamUtil.ReadInt(inputStream);
			receivedTimeMillis_ = StreamUtil.ReadLong(inputStream);
			state_ = StreamUtil.ReadInt(inputStream);
			installDataGid_ = StreamUtil.ReadInt(inputStream);
			gameAppliStateList_ = new java.util.Vector<InstallManager.GameAppliState>();
			// The count is read once before the loop; a count of zero gives an empty list.
			for (int i = StreamUtil.ReadInt(inputStream), j = 0; j < i; ++j)
			{
				InstallManager.GameAppliState gameAppliState = new InstallManager.GameAppliState();
				gameAppliState.gid_ = StreamUtil.ReadInt(inputStream);
				gameAppliState.flag_ = StreamUtil.ReadInt(inputStream);
				gameAppliStateList_.Add(gameAppliState);
			}
			// A stream that ends early throws out of the constructor before this close; IbHelper
			// catches that case.
			inputStream.Close();
		}

		public BonusItem(byte[] serverBonusInfo)
		{
			ByteArrayInputStream inputStream = new ByteArrayInputStream(serverBonusInfo);
			gid_ = StreamUtil.ReadInt(inputStream);
			bonusValue_ = StreamUtil.ReadInt(inputStream);
			receivedTimeMillis_ = StreamUtil.ReadLong(inputStream);
			state_ = StreamUtil.ReadInt(inputStream);
			installDataGid_ = StreamUtil.ReadInt(inputStream);
			gameAppliStateList_ = new java.util.Vector<InstallManager.GameAppliState>();
			for (int i = StreamUtil.ReadInt(inputStream), j = 0; j < i; ++j)
			{
				InstallManager.GameAppliState gameAppliState = new InstallManager.GameAppliState();
				gameAppliState.gid_ = StreamUtil.ReadInt(inputStream);
				gameAppliState.flag_ = StreamUtil.ReadInt(inputStream);
				gameAppliStateList_.Add(gameAppliState);
			}
			inputStream.Close();
		}

		public int GetGid()
		{
			return gid_;
		}

		public int GetBonusValue()
		{
			return bonusValue_;
		}

		/// <summary>
		/// Only lowers the value: 1200 with max 999 becomes 999, while 500 stays 500.
		/// </summary>
		internal void ClampBonusValue(int max)
		{
			if (bonusValue_ > max)
			{
				bonusValue_ = max;
			}
		}

		public long GetReceivedTimeMillis()
		{
			return receivedTimeMillis_;
		}

		public int GetState()
		{
			return state_;
		}

		public int GetInstallDataGid()
		{
			return installDataGid_;
		}
	}
}
