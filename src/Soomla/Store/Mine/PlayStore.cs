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
			Market.Completed += OnCompleted;
			Market.Cancelled += OnCancelled;
			Market.Initialize(new SniperAssets());
		}
		
		public static void BuyCoins(int coins_)
		{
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
			Market.Buy(pack.ItemId);
		}
		
		static void OnCompleted(VirtualCurrencyPack pack)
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
		
		static void OnCancelled(VirtualCurrencyPack pack)
		{
			DebugChat.addLine("Purchase cancelled!");
		}
	}
}
