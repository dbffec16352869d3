using System;
using java.lang;

namespace system.billing.ui
{
	/// <summary>
	/// One product of the billing table that BillingManager.Init takes, a row of seven texts:
	/// {code, flags, product id, name, description, price, note}.
	///  - flags: one character per flag; the second ('1') marks a consumable product, which can be
	///    bought again and is delivered into the game being played (tickets). Others stay owned.
	///  - product id: "&lt;provision type&gt;_&lt;value&gt;_..." ("ad_off_case0" gives "ad", 1;
	///    "ticket_10_case0_00" gives "ticket", 10). A second part that is not a number gives 1.
	///  - name: "name|unit for one|unit for more" ("券|张|张"), or the name alone.
	///  - price: the price text shown while the store gives none ("0" or "" = not known).
	/// </summary>
	public class BillingItem
	{
		/** 未購入 */
		public const int STATE_NONE = 0;
		/** 購入済み (消費しない商品が届いた) */
		public const int STATE_OWNED = 1;
		/** 支払い済みで届くのを待っている */
		public const int STATE_BOUGHT = 2;

		private const int COL_FLAGS = 1;
		private const int COL_PRODUCT = 2;
		private const int COL_NAME = 3;
		private const int COL_DESC = 4;
		private const int COL_PRICE = 5;

		private const int FLAG_CONSUMABLE = 1;

		internal string flags_;
		internal string productId_;
		internal string name_;
		internal string description_;
		internal string priceText_;

		/// <summary>The price text the store gave, or null.</summary>
		internal string storePriceText_;

		internal string provisionType_;
		internal int provisionValue_;

		internal int state_;

		internal BillingItem(string[] row)
		{
			flags_ = Column(row, COL_FLAGS);
			productId_ = row[COL_PRODUCT];
			name_ = Column(row, COL_NAME);
			description_ = Column(row, COL_DESC);
			priceText_ = Column(row, COL_PRICE);

			string[] parts = productId_.Split('_');
			provisionType_ = parts[0];
			provisionValue_ = 1;
			if (parts.Length > 1)
			{
				try
				{
					provisionValue_ = JInteger.ParseInt(parts[1]);
				}
				catch (System.Exception)
				{
					// "ad_off": the second part names the product, one of it is delivered.
					provisionValue_ = 1;
				}
			}
			state_ = STATE_NONE;
		}

		/// <summary>0 (STATE_NONE) while not owned; STATE_OWNED once delivered, STATE_BOUGHT while paid and on its way.</summary>
		public int GetState()
		{
			return state_;
		}

		public string GetProductId()
		{
			return productId_;
		}

		/// <summary>Bought again and again, delivered into the game being played; never owned.</summary>
		public bool IsConsumable()
		{
			return flags_.Length > FLAG_CONSUMABLE && flags_[FLAG_CONSUMABLE] == '1';
		}

		/// <summary>
		/// The name with the amount: "券 10张套装" for a name with units, the name alone otherwise.
		/// </summary>
		public string GetDisplayName()
		{
			string[] parts = name_.Split('|');
			if (parts.Length < 3)
			{
				return parts[0];
			}
			return parts[0] + " " + provisionValue_ + (provisionValue_ == 1 ? parts[1] : parts[2]);
		}

		public string GetDescription()
		{
			return description_;
		}

		/// <summary>The store's price text, else the table's; null when neither is known.</summary>
		public string GetPriceText()
		{
			if (!string.IsNullOrEmpty(storePriceText_))
			{
				return storePriceText_;
			}
			if (priceText_.Length == 0 || priceText_ == "0")
			{
				return null;
			}
			return priceText_;
		}

		private static string Column(string[] row, int col)
		{
			return (col < row.Length && row[col] != null) ? row[col] : "";
		}
	}
}
