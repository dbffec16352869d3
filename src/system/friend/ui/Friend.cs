/*
 * Holds one friend entry: ID, name, state, last-access minute and last update, all kept in
 * SecureString or SecureInt wrappers. An entry can be built from separate fields, from a
 * "|"-separated string or byte array, or read back from a stream. The field and string
 * constructors make sure the name ends with "\b".
 */
using kairo.unity.util;
using java.lang;
using java.io;
using java.net;

namespace system.friend.ui
{
	
	public class Friend
	{
		public SecureString friendId_;
		public SecureString name_;
		public SecureInt state_ = new SecureInt(); //↓参照

		/// <summary>
		/// These are the values stored in state_. The default constructor starts an entry in
		/// STATE_APPLY.
		/// </summary>
		public const int STATE_APPLY = 1;
		public const int STATE_APPLY_WAIT = 2;
		public const int STATE_FRIEND = 3;

		public SecureInt minute_ = new SecureInt(); //最後のアクセスした分数
		public SecureInt updated_ = new SecureInt(); //最後の更新

		/** コンストラクタ. */
		public Friend()
		{
			friendId_ = null;
			name_ = SecureString.ValueOf("");
			state_ = new SecureInt(STATE_APPLY);
			minute_ = new SecureInt(0);
			updated_ = new SecureInt(0);
		}

		public Friend(string friendId, string name, int state, int minute, int updated)
		{
			friendId_ = SecureString.ValueOf(friendId);
			name_ = SecureString.ValueOf(name);
			state_ = new SecureInt(state);
			minute_ = new SecureInt(minute);
			updated_ = new SecureInt(updated);

			// "\b" is added only if it is missing, so "abc" becomes "abc\b" and "abc\b" stays the
			// same.
			if(!name_.EndsWith("\b")) name_ = SecureString.ValueOf(name_.ToString() + "\b");
		}

		public Friend(byte[] src) : this(JString.New(src))
		{
		}

		public Friend(string src) : this()
		{
			// For example, "id1|a%20b|3|15|2" gives ID "id1", name "a b", state 3, minute 15 and
			// updated 2. Fields missing at the end keep the defaults from the chained constructor:
			// state STATE_APPLY, minute 0 and updated 0.
			string[] data = StringUtil.Split(src, "|");
			if(0 < data.Length)
			{
				friendId_ = new SecureString(data[0]);
			}
			if(1 < data.Length)
			{
				// The name is URL-decoded because it arrives encoded in the string.
				name_ = new SecureString(URLDecoder.Decode(data[1]));
			}
			if(2 < data.Length)
			{
				state_ = new SecureInt(JInteger.ValueOf(data[2]));
			}
			if(3 < data.Length)
			{
				minute_ = new SecureInt(JInteger.ValueOf(data[3]));
			}
			if(4 < data.Length)
			{
				updated_ = new SecureInt(JInteger.ValueOf(data[4]));
			}
			if(!name_.EndsWith("\b")) name_ = new SecureString(name_.ToString() + "\b");
		}

		/** シリアライズ処理(送信用). */
		public void Serialize(OutputStream os)
		{
			// Fields are written in the order ID, state, minute, updated, name. Deserialize reads
			// them back in the same order.
			StreamUtil.WriteString(os, SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, state_.Get());
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, updated_.Get());
			StreamUtil.WriteString(os, SecureString.ToString(name_));
		}

		/** デシリアライズ処理(受信用). */
		public void Deserialize(InputStream stream)
		{
			// No "\b" is added to the name here, so the name is restored exactly as it was
			// written.
			friendId_ = new SecureString(StreamUtil.ReadString(stream));
			state_ = new SecureInt(StreamUtil.ReadInt(stream));
			minute_ = new SecureInt(StreamUtil.ReadInt(stream));
			updated_ = new SecureInt(StreamUtil.ReadInt(stream));
			name_ = new SecureString(StreamUtil.ReadString(stream));
		}

	}
}
