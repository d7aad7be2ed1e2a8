/*
 * Defines the store catalogue handed to Soomla through IStoreAssets. It declares two virtual
 * currencies, coins and a full-version marker, and four market-sold packs, each granting one unit
 * of its currency. No goods or categories are defined, and GetVersion returns 0.
 */
using UnityEngine;
using Soomla.Store;

namespace Soomla.Store.Mine
{
	public class SniperAssets : IStoreAssets {
	    public const string COIN_ITEM_ID = "currency_coin";
		public const string COIN_50_PRODUCT_ID = "play_store_coins_50";
		public const string COIN_100_PRODUCT_ID = "play_store_coins_100";
		public const string COIN_500_PRODUCT_ID = "play_store_coins_500";
		
		public static VirtualCurrency COIN_CURRENCY =	new VirtualCurrency("Coin", string.Empty, COIN_ITEM_ID);
		/// <summary>
		/// The fourth argument is the amount granted per purchase, 1 for every pack, so the 50, 100
		/// and 500 packs differ only by product ID and price.
		/// </summary>
		public static VirtualCurrencyPack COINS_50_PACK =new VirtualCurrencyPack("COIN Pack 50", "Buy coins", "coins_50", 1, COIN_ITEM_ID, new PurchaseWithMarket(COIN_50_PRODUCT_ID, 0.79));
		public static VirtualCurrencyPack COINS_100_PACK =new VirtualCurrencyPack("COIN Pack 100", "Buy coins", "coins_100", 1, COIN_ITEM_ID, new PurchaseWithMarket(COIN_100_PRODUCT_ID, 0.99));
		public static VirtualCurrencyPack COINS_500_PACK =new VirtualCurrencyPack("COIN Pack 500", "Buy coins", "coins_500", 1, COIN_ITEM_ID, new PurchaseWithMarket(COIN_500_PRODUCT_ID, 1.99));
		
		public const string FULL_VERSION_ITEM_ID = "currency_full_version";
		public const string FULL_VERSION_PRODUCT_ID = "play_store_full_version";
		
		public static VirtualCurrency FULL_VERSION_CURRENCY = new VirtualCurrency("Full version", string.Empty, FULL_VERSION_ITEM_ID);
		public static VirtualCurrencyPack FULL_VERSION_PACK = new VirtualCurrencyPack("Full version", string.Empty, "full_version", 1, FULL_VERSION_ITEM_ID, new PurchaseWithMarket(FULL_VERSION_PRODUCT_ID, 0.79));
		
	    public int GetVersion()
	    {
	        return 0;
	    }

	    public VirtualCurrency[] GetCurrencies()
	    {
	        return new VirtualCurrency[]{COIN_CURRENCY, FULL_VERSION_CURRENCY};
	    }

	    public VirtualGood[] GetGoods()
	    {
	        return new VirtualGood[]{};
	    }

	    public VirtualCurrencyPack[] GetCurrencyPacks()
	    {
	        // The 100-coin pack is listed first, ahead of the 50 pack.
	        return new VirtualCurrencyPack[]{COINS_100_PACK, COINS_50_PACK, COINS_500_PACK, FULL_VERSION_PACK};
	    }

	    public VirtualCategory[] GetCategories()
	    {
	        return new VirtualCategory[]{};
	    }
	}
}
