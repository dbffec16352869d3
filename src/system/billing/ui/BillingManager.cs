using System;
using System.Collections.Generic;
using kairo.unity.util;
using store;

namespace system.billing.ui
{
	using ByteArrayInputStream = java.io.ByteArrayInputStream;
	using ByteArrayOutputStream = java.io.ByteArrayOutputStream;

	/// <summary>
	/// The game's billing: the products of the billing table (Init), their state, and the deliveries
	/// (apply tasks) that the app store's completed purchases become. The flow:
	///  - the store reports a completed purchase; RegistApplyTask turns it into a pending task and
	///    consumes it at the store (CheckNextConsume: the store still has some);
	///  - UpdateApplyTask hands each pending task to ExecuteApplyTask; a task that is taken stays
	///    running until Provisioning (delivered) or Cancel (refunded) settles it, and a task that is
	///    refused (false) stays pending for the next pass;
	///  - a task for a consumable product goes into the game being played, so it runs only while
	///    CheckPlayingGame says a game is being played.
	/// A derived class fills instance_ in its GetInstance and decides how a task is shown.
	///
	/// System data (Write / Load), kairo.unity.util.StreamUtil:
	///   int 1 (layout), int item count, (string product id, int state) per item,
	///   int task count, the pending tasks (ApplyTask.Write), a task still running counting as pending.
	/// Game data (WriteGame / LoadGame): int 1 (layout), int count, string order id per task delivered
	/// into that game; loading the game settles a pending task found there (it was already delivered).
	/// </summary>
	public abstract class BillingManager
	{
		private const int DATA_VERSION = 1;

		protected static BillingManager instance_;

		/** ストアのライセンスキー (Base64 の公開鍵) */
		protected SecureString BASE64_PUBLIC_KEY;

		/** items_, tasks_, savedStates_, gameDelivered_, playing_ を守る */
		private readonly object lock_ = new object();

		/** 実行と登録を一度に一つにする */
		private readonly object applyLock_ = new object();

		private BillingItem[] items_ = new BillingItem[0];

		/** 済んでいない課題 (古い順) */
		private readonly List<ApplyTask> tasks_ = new List<ApplyTask>();

		/** 読み込んだ商品の状態 (商品 ID → 状態). Init の前に読み込んでも残る */
		private readonly Dictionary<string, int> savedStates_ = new Dictionary<string, int>();

		/** 遊んでいるゲームに渡した課題の注文番号 */
		private readonly List<string> gameDelivered_ = new List<string>();

		/** NewGame / LoadGame の後: ゲームを遊んでいる */
		private bool playing_;

		/** このセッションでストアに商品を問い合わせた */
		private bool itemsUpdated_;

		protected BillingManager()
		{
		}

		/// <summary>The billing, once the derived class has created it; null before.</summary>
		public static BillingManager GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// Takes the product table (rows as BillingItem describes) and opens the store session. States
		/// loaded before are kept for the products of the new table.
		/// </summary>
		public void Init(string[][] table)
		{
			BillingItem[] items = new BillingItem[table.Length];
			for (int i = 0; i < table.Length; i++)
			{
				items[i] = new BillingItem(table[i]);
			}
			lock (lock_)
			{
				for (int i = 0; i < items.Length; i++)
				{
					int state;
					if (savedStates_.TryGetValue(items[i].productId_, out state))
					{
						items[i].state_ = state;
					}
				}
				items_ = items;
				itemsUpdated_ = false;
			}
			ConnectStore();
		}

		/// <summary>The product at index (row of the table; 0 is the first).</summary>
		public BillingItem GetItem(int index)
		{
			lock (lock_)
			{
				return items_[index];
			}
		}

		/// <summary>The product with this id, or null.</summary>
		public BillingItem FindItem(string productId)
		{
			lock (lock_)
			{
				for (int i = 0; i < items_.Length; i++)
				{
					if (items_[i].productId_ == productId)
					{
						return items_[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Asks the store for the products' price texts: once a session, or again when force is set.
		/// Throws when the store cannot be asked.
		/// </summary>
		public void UpdateBillingItems(bool force)
		{
			BillingItem[] items;
			lock (lock_)
			{
				if (itemsUpdated_ && !force)
				{
					return;
				}
				items = items_;
			}
			ConnectStore();
			for (int i = 0; i < items.Length; i++)
			{
				items[i].storePriceText_ = AppStore.GetPriceText(items[i].productId_);
			}
			lock (lock_)
			{
				itemsUpdated_ = true;
			}
		}

		/// <summary>
		/// Asks the store to take the payment for item. True when it was paid: the purchase is then
		/// registered as a task with a notice, delivered by the next UpdateApplyTask. False when it
		/// ended unpaid, or the item is owned already.
		/// </summary>
		public bool RequestPurchase(BillingItem item)
		{
			if (!item.IsConsumable() && item.state_ != BillingItem.STATE_NONE)
			{
				return false;
			}
			ConnectStore();
			if (AppStore.RequestPurchase(item.productId_) != AppStore.RESULT_OK)
			{
				return false;
			}
			RegistApplyTask(true);
			return true;
		}

		/// <summary>Whether the store has completed purchases or refunds that are not registered yet.</summary>
		public bool CheckNextConsume()
		{
			ConnectStore();
			return AppStore.GetCompletedPurchases().Length > 0 || AppStore.GetRefunds().Length > 0;
		}

		/// <summary>
		/// Turns the store's completed purchases into pending tasks (and its refunds into cancel tasks),
		/// then takes them over at the store. notice: the tasks show a notice when delivered. A purchase
		/// of a product that is not in the table stays at the store.
		/// </summary>
		public void RegistApplyTask(bool notice)
		{
			ConnectStore();
			lock (applyLock_)
			{
				AppStore.Purchase[] purchases = AppStore.GetCompletedPurchases();
				for (int i = 0; i < purchases.Length; i++)
				{
					if (Regist(purchases[i], ApplyTask.TYPE_PROVISION, notice))
					{
						AppStore.Consume(purchases[i].orderId_);
					}
				}
				AppStore.Purchase[] refunds = AppStore.GetRefunds();
				for (int i = 0; i < refunds.Length; i++)
				{
					if (Regist(refunds[i], ApplyTask.TYPE_CANCEL, notice))
					{
						AppStore.AcknowledgeRefund(refunds[i].orderId_);
					}
				}
			}
		}

		/// <summary>After a connection by a signed-in player: the store's purchases are registered.</summary>
		public void ConnectRegistMarketPurchase()
		{
			if (CheckNextConsume())
			{
				RegistApplyTask(true);
			}
		}

		/// <summary>
		/// Hands each pending task to ExecuteApplyTask, oldest first; a task refused (false) stays
		/// pending for the next pass. A task for the game being played runs only while CheckPlayingGame.
		/// withForms false is the start-up pass, while the boot screens come and go: only the tasks
		/// that show nothing run then (no notice, no gift talk); the others wait for a later pass.
		/// </summary>
		public void UpdateApplyTask(bool withForms)
		{
			lock (applyLock_)
			{
				ApplyTask[] pending = TakePending();
				bool playing = false;
				bool playingAsked = false;
				for (int i = 0; i < pending.Length; i++)
				{
					ApplyTask task = pending[i];
					if (!withForms && (task.notice_ || (task.IsGift() && task.talkText_ != null)))
					{
						continue;
					}
					if (task.inGame_)
					{
						if (!playingAsked)
						{
							playing = CheckPlayingGame();
							playingAsked = true;
						}
						if (!playing)
						{
							continue;
						}
					}
					lock (lock_)
					{
						if (task.state_ != ApplyTask.STATE_PENDING)
						{
							continue;
						}
						task.state_ = ApplyTask.STATE_RUNNING;
					}
					bool taken = false;
					try
					{
						taken = ExecuteApplyTask(task);
					}
					finally
					{
						if (!taken)
						{
							lock (lock_)
							{
								if (task.state_ == ApplyTask.STATE_RUNNING)
								{
									task.state_ = ApplyTask.STATE_PENDING;
								}
							}
						}
					}
				}
				TakePending();
			}
		}

		/// <summary>
		/// Runs a task: delivers it (Provisioning) or takes it back (Cancel). False leaves it pending.
		/// </summary>
		public virtual bool ExecuteApplyTask(ApplyTask task)
		{
			if (task.type_ == ApplyTask.TYPE_CANCEL)
			{
				Cancel(task);
			}
			else
			{
				Provisioning(task);
			}
			return true;
		}

		/// <summary>
		/// The task has been delivered: it is done, a product that is not consumed is owned from now
		/// on, and a delivery into the game is noted in the game's data.
		/// </summary>
		public virtual void Provisioning(ApplyTask task)
		{
			lock (lock_)
			{
				if (task.state_ == ApplyTask.STATE_DONE)
				{
					return;
				}
				task.state_ = ApplyTask.STATE_DONE;
				tasks_.Remove(task);
				BillingItem item = FindItemLocked(task.productId_);
				if (item != null && !item.IsConsumable())
				{
					item.state_ = BillingItem.STATE_OWNED;
				}
				if (task.inGame_ && task.orderId_ != null)
				{
					gameDelivered_.Add(task.orderId_);
				}
			}
		}

		/// <summary>The task (a refund) has been taken back: it is done, and the product is not owned any more.</summary>
		public virtual void Cancel(ApplyTask task)
		{
			lock (lock_)
			{
				if (task.state_ == ApplyTask.STATE_DONE)
				{
					return;
				}
				task.state_ = ApplyTask.STATE_DONE;
				tasks_.Remove(task);
				BillingItem item = FindItemLocked(task.productId_);
				if (item != null && !item.IsConsumable())
				{
					// Bought again after the refund: still on its way.
					item.state_ = HasTaskLocked(item.productId_, ApplyTask.TYPE_PROVISION) ? BillingItem.STATE_BOUGHT : BillingItem.STATE_NONE;
				}
			}
		}

		/// <summary>Whether a game is being played: one was started (NewGame) or loaded (LoadGame).</summary>
		public virtual bool CheckPlayingGame()
		{
			lock (lock_)
			{
				return playing_;
			}
		}

		/// <summary>
		/// Asks the store for the purchases the player's account still owns and registers each owned
		/// product the game does not know as a delivery. message: what to tell the player. True when
		/// something was restored.
		/// </summary>
		public bool CallRestoreFlow(out string message)
		{
			int count = 0;
			try
			{
				ConnectStore();
				lock (applyLock_)
				{
					AppStore.Purchase[] owned = AppStore.RestorePurchases();
					for (int i = 0; i < owned.Length; i++)
					{
						BillingItem item = FindItem(owned[i].productId_);
						if (item == null || item.IsConsumable() || item.state_ != BillingItem.STATE_NONE)
						{
							continue;
						}
						if (Regist(owned[i], ApplyTask.TYPE_PROVISION, true))
						{
							count++;
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Info("无法恢复购买。", e);
				message = KairoText.LT("无法连接到商店，恢复失败。");
				return false;
			}
			if (count == 0)
			{
				message = KairoText.LT("没有找到可以恢复的购买记录。");
				return false;
			}
			message = KairoText.LT("已恢复<0>件购买的商品。", count);
			return true;
		}

		/// <summary>The app ends: the store session is closed and no game is being played.</summary>
		public void Finish()
		{
			lock (lock_)
			{
				playing_ = false;
			}
			AppStore.Disconnect();
		}

		// ----------------------------------------------------------------- persistence

		/// <summary>Reads the system data written by Write; null or empty: nothing owned, nothing pending.</summary>
		public void Load(byte[] data)
		{
			Dictionary<string, int> states = new Dictionary<string, int>();
			List<ApplyTask> tasks = new List<ApplyTask>();
			if (data != null && data.Length > 0)
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(data);
				int version = StreamUtil.ReadInt(stream);
				if (version != DATA_VERSION)
				{
					throw new System.IO.IOException("billing data of layout " + version + " (this build reads " + DATA_VERSION + ")");
				}
				for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
				{
					string productId = StreamUtil.ReadString(stream);
					states[productId] = StreamUtil.ReadInt(stream);
				}
				for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
				{
					tasks.Add(ApplyTask.Read(stream));
				}
				stream.Close();
			}
			lock (lock_)
			{
				savedStates_.Clear();
				foreach (KeyValuePair<string, int> e in states)
				{
					savedStates_[e.Key] = e.Value;
				}
				for (int i = 0; i < items_.Length; i++)
				{
					int state;
					items_[i].state_ = states.TryGetValue(items_[i].productId_, out state) ? state : BillingItem.STATE_NONE;
				}
				tasks_.Clear();
				tasks_.AddRange(tasks);
			}
		}

		/// <summary>The system data: item states and pending tasks (layout in the class comment).</summary>
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			lock (lock_)
			{
				StreamUtil.WriteInt(os, DATA_VERSION);
				// Products of the table, and states loaded for products the table no longer has.
				Dictionary<string, int> states = new Dictionary<string, int>(savedStates_);
				for (int i = 0; i < items_.Length; i++)
				{
					states[items_[i].productId_] = items_[i].state_;
				}
				StreamUtil.WriteInt(os, states.Count);
				foreach (KeyValuePair<string, int> e in states)
				{
					StreamUtil.WriteString(os, e.Key);
					StreamUtil.WriteInt(os, e.Value);
				}
				StreamUtil.WriteInt(os, tasks_.Count);
				for (int i = 0; i < tasks_.Count; i++)
				{
					tasks_[i].Write(os);
				}
			}
			return os.ToByteArray();
		}

		/// <summary>A game starts: it is being played; take keeps what was delivered into the last one.</summary>
		public void NewGame(bool take)
		{
			lock (lock_)
			{
				playing_ = true;
				if (!take)
				{
					gameDelivered_.Clear();
				}
			}
		}

		/// <summary>
		/// A game is loaded: it is being played, and a pending task that had already been delivered
		/// into it (its data says so) is settled without delivering it again.
		/// </summary>
		public void LoadGame(byte[] data)
		{
			List<string> delivered = new List<string>();
			if (data != null && data.Length > 0)
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(data);
				int version = StreamUtil.ReadInt(stream);
				if (version != DATA_VERSION)
				{
					throw new System.IO.IOException("billing game data of layout " + version + " (this build reads " + DATA_VERSION + ")");
				}
				for (int i = StreamUtil.ReadInt(stream); i > 0; i--)
				{
					delivered.Add(StreamUtil.ReadString(stream));
				}
				stream.Close();
			}
			lock (lock_)
			{
				playing_ = true;
				gameDelivered_.Clear();
				gameDelivered_.AddRange(delivered);
				for (int i = tasks_.Count - 1; i >= 0; i--)
				{
					ApplyTask task = tasks_[i];
					if (task.state_ == ApplyTask.STATE_PENDING && task.inGame_ && task.orderId_ != null && delivered.Contains(task.orderId_))
					{
						task.state_ = ApplyTask.STATE_DONE;
						tasks_.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>The game data: the order ids delivered into the game being played.</summary>
		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			lock (lock_)
			{
				StreamUtil.WriteInt(os, DATA_VERSION);
				StreamUtil.WriteInt(os, gameDelivered_.Count);
				for (int i = 0; i < gameDelivered_.Count; i++)
				{
					StreamUtil.WriteString(os, gameDelivered_[i]);
				}
			}
			return os.ToByteArray();
		}

		// ----------------------------------------------------------------- internals

		/// <summary>Opens the store session with the licence key unless it is open.</summary>
		private void ConnectStore()
		{
			if (!AppStore.IsConnected())
			{
				AppStore.Connect(SecureString.ToString(BASE64_PUBLIC_KEY));
			}
		}

		/// <summary>
		/// A pending task for a purchase (or refund) of the store. False when its product is not in the
		/// table (it is left at the store). A purchase registered before is not registered twice.
		/// </summary>
		private bool Regist(AppStore.Purchase purchase, int type, bool notice)
		{
			BillingItem item = FindItem(purchase.productId_);
			if (item == null)
			{
				Log.Info("商店报告的商品不在商品表中: " + purchase.productId_);
				return false;
			}
			lock (lock_)
			{
				for (int i = 0; i < tasks_.Count; i++)
				{
					if (tasks_[i].orderId_ == purchase.orderId_ && tasks_[i].type_ == type)
					{
						return true;
					}
				}
				tasks_.Add(new ApplyTask(type, purchase.orderId_, item, notice));
				if (type == ApplyTask.TYPE_PROVISION && !item.IsConsumable() && item.state_ == BillingItem.STATE_NONE)
				{
					item.state_ = BillingItem.STATE_BOUGHT;
				}
			}
			return true;
		}

		/// <summary>Drops the settled tasks and gives the pending ones, oldest first.</summary>
		private ApplyTask[] TakePending()
		{
			lock (lock_)
			{
				List<ApplyTask> pending = new List<ApplyTask>();
				for (int i = tasks_.Count - 1; i >= 0; i--)
				{
					if (tasks_[i].state_ == ApplyTask.STATE_DONE)
					{
						tasks_.RemoveAt(i);
					}
				}
				for (int i = 0; i < tasks_.Count; i++)
				{
					if (tasks_[i].state_ == ApplyTask.STATE_PENDING)
					{
						pending.Add(tasks_[i]);
					}
				}
				return pending.ToArray();
			}
		}

		private BillingItem FindItemLocked(string productId)
		{
			for (int i = 0; i < items_.Length; i++)
			{
				if (items_[i].productId_ == productId)
				{
					return items_[i];
				}
			}
			return null;
		}

		private bool HasTaskLocked(string productId, int type)
		{
			for (int i = 0; i < tasks_.Count; i++)
			{
				if (tasks_[i].productId_ == productId && tasks_[i].type_ == type && tasks_[i].state_ != ApplyTask.STATE_DONE)
				{
					return true;
				}
			}
			return false;
		}
	}
}
