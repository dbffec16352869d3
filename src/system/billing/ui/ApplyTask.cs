using kairo.unity.util;

namespace system.billing.ui
{
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;

	/// <summary>
	/// One delivery waiting to be applied to the game: a paid purchase to hand over (type_ 0) or a
	/// refund to take back (type_ 1). BillingManager keeps the pending ones and runs them through
	/// ExecuteApplyTask; Provisioning or Cancel settles them.
	/// </summary>
	public class ApplyTask
	{
		/** 商品を渡す */
		public const int TYPE_PROVISION = 0;
		/** 返金: 商品を取り消す */
		public const int TYPE_CANCEL = 1;

		/** ストアで買われた商品 */
		internal const int KIND_ITEM = 0;
		/** 運営からの贈り物 (talkText_ を話してから渡す) */
		internal const int KIND_GIFT = 1;

		/** 実行待ち */
		internal const int STATE_PENDING = 0;
		/** ExecuteApplyTask が引き受けた (お知らせの画面などが閉じるのを待っている) */
		internal const int STATE_RUNNING = 1;
		/** Provisioning / Cancel が済んだ */
		internal const int STATE_DONE = 2;

		/** 0: 渡す, 1: 取り消す */
		public int type_;
		/** 商品の種類 ("ad", "ticket") */
		public SecureString provisionType_;
		/** 個数 */
		public SecureInt provisionValueI_;
		/** 渡すときにお知らせの画面を出すか */
		public bool notice_;
		/** 贈り物のときの台詞 (null: なし) */
		public SecureString talkText_;
		/** 台詞を話すキャラクター */
		public int talkCharaId_;

		internal int kind_;
		/** ストアの注文番号 */
		internal string orderId_;
		/** 商品 ID (null: 商品表にないもの) */
		internal string productId_;
		/** 遊んでいるゲームに渡すもの (遊んでいるときだけ実行する) */
		internal bool inGame_;
		internal int state_;

		internal ApplyTask(int kind, int type, string orderId, string productId, string provisionType, int provisionValue, bool inGame, bool notice)
		{
			kind_ = kind;
			type_ = type;
			orderId_ = orderId;
			productId_ = productId;
			provisionType_ = new SecureString(provisionType);
			provisionValueI_ = new SecureInt(provisionValue);
			inGame_ = inGame;
			notice_ = notice;
			state_ = STATE_PENDING;
		}

		/// <summary>A product the store took the payment for.</summary>
		internal ApplyTask(int type, string orderId, BillingItem item, bool notice)
			: this(KIND_ITEM, type, orderId, item.productId_, item.provisionType_, item.provisionValue_, item.IsConsumable(), notice)
		{
		}

		public bool IsGift()
		{
			return kind_ == KIND_GIFT;
		}

		public bool IsItem()
		{
			return kind_ == KIND_ITEM;
		}

		/// <summary>The product id, or null for a task whose product is not in the billing table.</summary>
		public string GetProductId()
		{
			return productId_;
		}

		/// <summary>
		/// string order id, string product id, int kind, int type, string provision type, int value,
		/// byte in game, byte notice, string talk text (null: none), int talk character.
		/// </summary>
		internal void Write(OutputStream os)
		{
			StreamUtil.WriteString(os, orderId_);
			StreamUtil.WriteString(os, productId_);
			StreamUtil.WriteInt(os, kind_);
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteString(os, SecureString.ToString(provisionType_));
			StreamUtil.WriteInt(os, provisionValueI_.Get());
			StreamUtil.WriteBoolean(os, inGame_);
			StreamUtil.WriteBoolean(os, notice_);
			StreamUtil.WriteString(os, SecureString.ToString(talkText_));
			StreamUtil.WriteInt(os, talkCharaId_);
		}

		/// <summary>A task written by Write, pending.</summary>
		internal static ApplyTask Read(InputStream stream)
		{
			string orderId = StreamUtil.ReadString(stream);
			string productId = StreamUtil.ReadString(stream);
			int kind = StreamUtil.ReadInt(stream);
			int type = StreamUtil.ReadInt(stream);
			string provisionType = StreamUtil.ReadString(stream);
			int value = StreamUtil.ReadInt(stream);
			bool inGame = StreamUtil.ReadBoolean(stream);
			bool notice = StreamUtil.ReadBoolean(stream);
			ApplyTask task = new ApplyTask(kind, type, orderId, productId, provisionType, value, inGame, notice);
			task.talkText_ = SecureString.ValueOf(StreamUtil.ReadString(stream));
			task.talkCharaId_ = StreamUtil.ReadInt(stream);
			return task;
		}
	}
}
