/*
 * Static wrapper that passes store calls on to Soomla, using the PokerStoreAssets catalog and item
 * ids.
 */
using Soomla.Store;

public class StoreManager {
    public static void InitializeStore(){
        PokerStoreAssets storeAssets = new PokerStoreAssets();
        SoomlaStore.Initialize(storeAssets);
    }

    public static void PurchaseItem(string itemId){
        StoreInventory.BuyItem(itemId);
    }

    public static void OpenStore(){
        SoomlaStore.StartIabServiceInBg();
    }

    public static void CloseStore(){
        SoomlaStore.StopIabServiceInBg();
    }

    public static void ConsumeProduct(string itemId){
        // Takes one unit only when the balance is positive, so consuming an item that is not held
        // does nothing.
        if(StoreInventory.GetItemBalance(itemId) > 0){
            StoreInventory.TakeItem(itemId, 1);
        }
    }

    //Return marketPrice as per-item's market currency;
    //if Not provided Return Cost& Currency as Configured
    public static string GetMarketPrice(string itemId){//Retrun Cost followed by MarketCurrency
        // The item must be purchasable through the market, or these casts throw. An empty market
        // string falls back to the configured price, such as 0.99, formatted by
        // Constants.CurrencyString.
        PurchaseWithMarket purchaseVG = (PurchaseWithMarket)((PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId)).PurchaseType;
        if(!string.IsNullOrEmpty(purchaseVG.MarketItem.MarketPriceAndCurrency)){
            return purchaseVG.MarketItem.MarketPriceAndCurrency;
        }
        else{
            return Constants.CurrencyString(purchaseVG.MarketItem.Price);
        }
    }
}
