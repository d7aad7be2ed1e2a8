/*
 * Turns shop requests into store purchases and credits the results. BuyCoins and BuyFullVersion
 * both go through Buy, whose first call subscribes OnCompleted and OnCancelled to the market
 * events before the store is initialised, and which then requests the pack by its item id. The
 * outcome arrives later through those events: OnCompleted checks which SniperAssets pack was
 * bought and credits ShopControll.instance, and OnCancelled only writes a line to DebugChat.
 */
using System.Collections.Generic;

namespace Soomla.Store.Mine
{
	/// <summary>
	/// The game's bridge to the store. The store is initialised with SniperAssets on the first
	/// purchase; a completed purchase grants the pack's coins or the full version.
	/// </summary>
	public class PlayStore
	{
		static bool isStarted = false;
		
		static void Ini()
		{
			if (isStarted)
			{
				return;
			}
			isStarted = true;
			StoreEvents.OnMarketPurchase += OnCompleted;
			StoreEvents.OnMarketPurchaseCancelled += OnCancelled;
			SoomlaStore.Initialize(new SniperAssets());
		}
		
		public static void BuyCoins(int coins_)
		{
			// Any other amount buys nothing and reports nothing.
			if (coins_ == 50)
			{
				Buy(SniperAssets.COINS_50_PACK);
			}
			else if (coins_ == 100)
			{
				Buy(SniperAssets.COINS_100_PACK);
			}
			else if (coins_ == 500)
			{
				Buy(SniperAssets.COINS_500_PACK);
			}
		}
		
		public static void BuyFullVersion()
		{
			Buy(SniperAssets.FULL_VERSION_PACK);
		}
		
		static void Buy(VirtualCurrencyPack pack)
		{
			Ini();
			StoreInventory.BuyItem(pack.ItemId);
		}
		
		static void OnCompleted(PurchasableVirtualItem pack, string payload, Dictionary<string, string> extra)
		{
			if (pack == SniperAssets.FULL_VERSION_PACK)
			{
				ShopControll.instance.SetFullVersion();
			}
			else if (pack == SniperAssets.COINS_50_PACK)
			{
				ShopControll.instance.GetFreeCoins(50);
			}
			else if (pack == SniperAssets.COINS_100_PACK)
			{
				ShopControll.instance.GetFreeCoins(100);
			}
			else if (pack == SniperAssets.COINS_500_PACK)
			{
				ShopControll.instance.GetFreeCoins(500);
			}
		}
		
		static void OnCancelled(PurchasableVirtualItem pack)
		{
			DebugChat.addLine("Purchase cancelled!");
		}
	}
}
