using UnityEngine;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Product type.
	/// Defines product type specifications.
	/// </summary>
	public enum ProductType
	{

		/// <summary>
		/// A consumable product can be bought more than once.
		/// This type is likely used by in-game currency soft currency,
		/// equipable items, etc.
		/// </summary>
		Consumable = 0,
		/// <summary>
		/// A non-consumable product is bought once.
		/// Examples are remove ads or unlock features.
		/// </summary>
		NonConsumable = 1,
		/// <summary>
		/// A subscription is typically auto-renewing and must be managed
		/// by its respective store, but you also need to receive
		/// access privileges to the purchase here on Unity.
		/// 
		/// Example implementations include
		/// Amazon "subscriptions" aka recurring digital goods https://developer.amazon.com/sdk/in-app-purchasing/documentation/initiating-recurring-fulfillment.html
		/// Apple "iOS auto renewable subscriptions" https://developer.apple.com/library/ios/documentation/StoreKit/Reference/SKProduct_Ref/index.html#//apple_ref/occ/instp/SKProduct/subscriptionPeriod
		/// Google Play SKU_TYPE_SUBS  https://developer.android.com/google/play/billing/billing_reference.html#billing-subscriptions
		/// Samsung Galaxy Apps "isConsumable: false, paymentType: subscription" https://developer.samsung.com/galaxy/in-app-purchase
		/// 
		/// Purchase info might not be available when a subscription is
		/// purchased on Google Play and Samsung Galaxy Apps stores.
		/// (MonoBehaviour)ProcessPurchase will return null receipt, because the information may not be available.
		/// You can check product info on the Google Play / Samsung Galaxy Apps user account page.
		/// </summary>
		Subscription = 2
	}
}
