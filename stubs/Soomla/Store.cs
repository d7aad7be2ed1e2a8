// Stand-in for the Soomla store (in-app billing). No market exists here, so every purchase is
// answered unpaid: BuyItem reports it cancelled. Only a test's call to CompletePurchase reports one
// completed.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualCurrencyPack[] GetCurrencyPacks();
	}

	public class VirtualCurrency
	{
		public VirtualCurrency(string name, string description, string itemId) { }
	}

	public class PurchaseWithMarket
	{
		public PurchaseWithMarket(string productId, double price) { }
	}

	public class PurchasableVirtualItem
	{
		public string ItemId;
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType)
		{
			ItemId = itemId;
		}
	}

	public class VirtualGood { }

	public class VirtualCategory { }

	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
	}

	public static class SoomlaStore
	{
		static IStoreAssets assets;

		public static void Initialize(IStoreAssets assets_)
		{
			assets = assets_;
		}

		/// <summary>
		/// The stand-in's own member, for tests only: reports the item's purchase completed.
		/// </summary>
		public static void CompletePurchase(string itemId)
		{
			StoreEvents.OnMarketPurchase(Find(itemId), string.Empty, new Dictionary<string, string>());
		}

		internal static PurchasableVirtualItem Find(string itemId)
		{
			return Array.Find(assets.GetCurrencyPacks(), p => p.ItemId == itemId);
		}
	}

	public static class StoreInventory
	{
		public static void BuyItem(string itemId)
		{
			StoreEvents.OnMarketPurchaseCancelled(SoomlaStore.Find(itemId));
		}
	}
}
