/*
 * Describes the store catalog passed to SoomlaStore.Initialize: six single-use coin packs, each
 * bought through the platform market at a fixed configured price and grouped under one category.
 * No virtual currencies or currency packs are defined, so the arrays returned for those are empty.
 */
namespace Soomla.Store{
    public class PokerStoreAssets : IStoreAssets{
        /// <summary>
        /// The catalog version reported to Soomla.
        /// </summary>
        public int GetVersion(){return 0;}

        /// <summary>
        /// Lists the same six item ids as the goods below.
        /// </summary>
        public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new System.Collections.Generic.List<string>(new string[]{
                                                                                                                   "coins100k","coins250k","coins500k","coins1000k","coins2500k","coins5000k"
                                                                                                               }));


        /// <summary>
        /// The arguments are the name, description and item id, followed by the market product id
        /// and price; here the item id and the product id are the same string.
        /// </summary>
        public static VirtualGood _100K_COIN_PACK_GOOD = new SingleUseVG(
                                                            "100,000 Chips", "Buy 100,000 Chips", "coins100k",
                                                            new PurchaseWithMarket(new MarketItem("coins100k", 0.99)));

        public static VirtualGood _250K_COIN_PACK_GOOD = new SingleUseVG(
                                                            "250,000 Chips", "Buy 250,000 Chips", "coins250k",
                                                            new PurchaseWithMarket(new MarketItem("coins250k", 1.99)));

        public static VirtualGood _500K_COIN_PACK_GOOD = new SingleUseVG(
                                                            "500,000 Chips", "Buy 500,000 Chips", "coins500k",
                                                            new PurchaseWithMarket(new MarketItem("coins500k", 3.99)));


        /// <summary>
        /// Single-use goods keep a balance, which the store screen reduces by one through
        /// StoreManager.ConsumeProduct after the server answers.
        /// </summary>
        public static VirtualGood _1000k_COIN_PACK_GOOD = new SingleUseVG(
                                                            "1,000,000 Chips", "Buy 1,000,000 Chips", "coins1000k",
                                                            new PurchaseWithMarket(new MarketItem("coins1000k", 5.99)));


        public static VirtualGood _2500k_COIN_PACK_GOOD = new SingleUseVG(
                                                            "2,500,000 Chips", "Buy 2,500,000 Chips", "coins2500k",
                                                            new PurchaseWithMarket(new MarketItem("coins2500k", 12.99)));


        public static VirtualGood _5000k_COIN_PACK_GOOD = new SingleUseVG(
                                                            "5,000,000 Chips", "Buy 5,000,000 Chips", "coins5000k",
                                                            new PurchaseWithMarket(new MarketItem("coins5000k", 19.99)));

        /// <summary>
        /// Coin balances are not kept as a Soomla currency; the store screen takes the coin total
        /// from the server reply.
        /// </summary>
        public VirtualCurrency[] GetCurrencies(){
            return new VirtualCurrency[]{
            };
        }


        /// <summary>
        /// This order does not decide the order of the price labels; the store screen indexes its
        /// labels by Constants._ItemIds.
        /// </summary>
        public VirtualGood[] GetGoods(){
            return new VirtualGood[] { 
                _100K_COIN_PACK_GOOD, _250K_COIN_PACK_GOOD, _500K_COIN_PACK_GOOD, _1000k_COIN_PACK_GOOD, _2500k_COIN_PACK_GOOD,_5000k_COIN_PACK_GOOD
            };
        }

        public VirtualCurrencyPack[] GetCurrencyPacks(){
            return new VirtualCurrencyPack[]{
            };
        }
        public VirtualCategory[] GetCategories(){
            return new VirtualCategory[] {GENERAL_CATEGORY};
        }
    }
}
