// Stand-in for the Soomla store (in-app billing). No market exists here, so every purchase is
// answered unpaid: Buy reports it cancelled. Only a test's call to Complete reports one completed.
using System;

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

	public class VirtualCurrencyPack
	{
		public string ItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType)
		{
			ItemId = itemId;
		}
	}

	public class VirtualGood { }

	public class VirtualCategory { }

	public static class Market
	{
		static IStoreAssets assets;
		public static event Action<VirtualCurrencyPack> Completed, Cancelled;

		public static void Initialize(IStoreAssets assets_)
		{
			assets = assets_;
		}

		public static void Buy(string itemId)
		{
			Cancelled?.Invoke(Find(itemId));
		}

		public static void Complete(string itemId)
		{
			Completed?.Invoke(Find(itemId));
		}

		static VirtualCurrencyPack Find(string itemId)
		{
			return Array.Find(assets.GetCurrencyPacks(), p => p.ItemId == itemId);
		}
	}
}
