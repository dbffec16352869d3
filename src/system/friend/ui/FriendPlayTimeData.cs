/*
 * One friend's last known play minutes and relationship state, as kept in FriendData's history and
 * written into its history blob. Serialize writes the ID, minutes and state in that order, and
 * Deserialize reads them back in the same order.
 */
using System;
using kairo.unity.util;

namespace system.friend.ui
{

	using ByteArrayInputStream = java.io.ByteArrayInputStream;
	using ByteArrayOutputStream = java.io.ByteArrayOutputStream;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;
	using Vector = java.util.Vector;

	public class FriendPlayTimeData
	{
		public SecureString friendId_;
		public SecureInt minute_ = new SecureInt();
		/// <summary>
		/// Holds a Friend state value, or -1 once FriendData finds the friend missing from the
		/// server list.
		/// </summary>
		public SecureInt state_ = new SecureInt();

		public FriendPlayTimeData()
		{
		}

		public FriendPlayTimeData(String friendId, int minute, int state)
		{
			friendId_ = SecureString.ValueOf(friendId);
			minute_ = new SecureInt(minute);
			state_ = new SecureInt(state);
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, state_.Get());
		}

		public void Deserialize(InputStream stream)
		{
			friendId_ = SecureString.ValueOf(StreamUtil.ReadString(stream));
			minute_ = new SecureInt(StreamUtil.ReadInt(stream));
			state_ = new SecureInt(StreamUtil.ReadInt(stream));
		}
	}
}
