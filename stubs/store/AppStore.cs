// Plain stand-in for the platform's in-app purchase service (the device's app-store billing), which
// system.billing.ui.BillingManager talks to. It is not a store: there is no catalogue, no account and
// no payment here, and it owns nothing.
//   - Every purchase request ends unpaid, as if the buyer had cancelled (RESULT_USER_CANCELED).
//   - Restoring purchases finds nothing.
//   - Product details are not known: GetPriceText gives null, and the game shows its own price text.
//   - The ONLY way a product becomes owned is a test's own call GrantForTest(productId): it leaves a
//     completed purchase that is not consumed yet, which the next BillingManager.RegistApplyTask turns
//     into a delivery (an apply task). RefundForTest(productId) likewise leaves a refund, which the
//     next RegistApplyTask turns into a cancel task. ResetForTest forgets both.
//     Nothing in the program calls these three: no player command, setting, data file or
//     environment variable reaches them.
// A session is opened with the app's licence key (Connect) and closed when the app ends
// (Disconnect); the other calls throw InvalidOperationException while no session is open.
// What it does is printed to UnityEngine.Player.Out, prefixed "[store]".
using System;
using System.Collections.Generic;

namespace store
{
	public static class AppStore
	{
		/// <summary>The purchase was paid (never answered by this stand-in).</summary>
		public const int RESULT_OK = 0;

		/// <summary>The purchase ended unpaid: the buyer cancelled.</summary>
		public const int RESULT_USER_CANCELED = 1;

		/// <summary>A completed purchase (or a refund of one) as the store reports it.</summary>
		public sealed class Purchase
		{
			public readonly string productId_;

			public readonly string orderId_;

			internal Purchase(string productId, string orderId)
			{
				productId_ = productId;
				orderId_ = orderId;
			}
		}

		private static readonly object lock_ = new object();

		private static bool connected_;

		/// <summary>Completed purchases the app has not consumed yet (only GrantForTest adds any).</summary>
		private static readonly List<Purchase> completed_ = new List<Purchase>();

		/// <summary>Refunds the app has not acknowledged yet (only RefundForTest adds any).</summary>
		private static readonly List<Purchase> refunds_ = new List<Purchase>();

		private static int nextOrder_;

		/// <summary>Opens the session with the app's licence key (any non-empty text is taken).</summary>
		public static void Connect(string publicKey)
		{
			if (string.IsNullOrEmpty(publicKey))
			{
				throw new ArgumentException("the store needs the app's licence key");
			}
			lock (lock_)
			{
				connected_ = true;
			}
		}

		/// <summary>Closes the session.</summary>
		public static void Disconnect()
		{
			lock (lock_)
			{
				connected_ = false;
			}
		}

		public static bool IsConnected()
		{
			lock (lock_)
			{
				return connected_;
			}
		}

		/// <summary>The store's price text of a product: null, as no product details are known here.</summary>
		public static string GetPriceText(string productId)
		{
			CheckConnected();
			return null;
		}

		/// <summary>Asks the buyer to pay for a product: the request always ends unpaid (cancelled).</summary>
		public static int RequestPurchase(string productId)
		{
			CheckConnected();
			UnityEngine.Player.Out.WriteLine("[store] purchase of " + productId + " asked: not paid (cancelled)");
			return RESULT_USER_CANCELED;
		}

		/// <summary>The completed purchases that are not consumed yet, oldest first.</summary>
		public static Purchase[] GetCompletedPurchases()
		{
			CheckConnected();
			lock (lock_)
			{
				return completed_.ToArray();
			}
		}

		/// <summary>The app has taken the purchase over: it is no longer reported. False for an unknown order.</summary>
		public static bool Consume(string orderId)
		{
			CheckConnected();
			lock (lock_)
			{
				return Remove(completed_, orderId);
			}
		}

		/// <summary>The refunds that are not acknowledged yet, oldest first.</summary>
		public static Purchase[] GetRefunds()
		{
			CheckConnected();
			lock (lock_)
			{
				return refunds_.ToArray();
			}
		}

		/// <summary>The app has taken the refund over: it is no longer reported. False for an unknown order.</summary>
		public static bool AcknowledgeRefund(string orderId)
		{
			CheckConnected();
			lock (lock_)
			{
				return Remove(refunds_, orderId);
			}
		}

		/// <summary>The purchases the buyer's account still owns: none.</summary>
		public static Purchase[] RestorePurchases()
		{
			CheckConnected();
			UnityEngine.Player.Out.WriteLine("[store] restore asked: no purchase found");
			return new Purchase[0];
		}

		/// <summary>
		/// For tests only: the product counts as bought and paid, as a completed purchase that is not
		/// consumed yet. Returns its order id.
		/// </summary>
		public static string GrantForTest(string productId)
		{
			if (string.IsNullOrEmpty(productId))
			{
				throw new ArgumentException("a product id is needed");
			}
			lock (lock_)
			{
				Purchase p = new Purchase(productId, "test-order-" + (++nextOrder_));
				completed_.Add(p);
				return p.orderId_;
			}
		}

		/// <summary>For tests only: a refund of the product is reported. Returns its order id.</summary>
		public static string RefundForTest(string productId)
		{
			if (string.IsNullOrEmpty(productId))
			{
				throw new ArgumentException("a product id is needed");
			}
			lock (lock_)
			{
				Purchase p = new Purchase(productId, "test-refund-" + (++nextOrder_));
				refunds_.Add(p);
				return p.orderId_;
			}
		}

		/// <summary>For tests only: forgets every grant and refund not taken over yet.</summary>
		public static void ResetForTest()
		{
			lock (lock_)
			{
				completed_.Clear();
				refunds_.Clear();
			}
		}

		private static bool Remove(List<Purchase> list, string orderId)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].orderId_ == orderId)
				{
					list.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		private static void CheckConnected()
		{
			lock (lock_)
			{
				if (!connected_)
				{
					throw new InvalidOperationException("the store session is not open");
				}
			}
		}
	}
}
