// Stands in for the Soomla store SDK (SoomlaStore, StoreInfo, StoreInventory, StoreEvents): a
// billing service that reaches no market and answers every purchase as cancelled, unless a test
// armed the next one as paid.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketRefund = delegate { };
        public static Action OnRestoreTransactionsStarted = delegate { };
        public static Action<bool> OnRestoreTransactionsFinished = delegate { };
        public static Action<string> OnUnexpectedErrorInStore = delegate { };
    }

    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            // Only goods reach StoreInfo here; Soomla also registers the currencies, currency
            // packs and categories that the assets list.
            foreach (VirtualGood good in storeAssets.GetGoods())
                StoreInfo.Items[good.ItemId] = good;
            SynchronizationContext.Current.Post(_ => StoreEvents.OnSoomlaStoreInitialized(), null);
        }

        public static void StartIabServiceInBg()
        {
        }

        public static void StopIabServiceInBg()
        {
        }
    }

    public static class StoreInfo
    {
        internal static Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();

        public static VirtualItem GetItemByItemId(string itemId)
        {
            // An unknown id throws KeyNotFoundException here, where Soomla throws
            // VirtualItemNotFoundException.
            return Items[itemId];
        }
    }

    public static class StoreInventory
    {
        static Dictionary<string, int> balances = new Dictionary<string, int>();
        static bool nextPaid;

        // Test-only: the next BuyItem is answered as paid.
        public static void ArmNextPurchaseAsPaidForTest()
        {
            nextPaid = true;
        }

        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
            StoreEvents.OnMarketPurchaseStarted(item);
            bool paid = nextPaid;
            nextPaid = false;
            SynchronizationContext.Current.Post(_ =>
            {
                if (!paid)
                {
                    StoreEvents.OnMarketPurchaseCancelled(item);
                    return;
                }
                string productId = ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId;
                string token = Guid.NewGuid().ToString("N");
                string receipt = "{\"orderId\":\"" + token + "\",\"productId\":\"" + productId + "\"}";
                string signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                lock (StoreReceipts.Issued)
                    StoreReceipts.Issued[receipt] = new string[] { signature, productId };
                balances[itemId] = GetItemBalance(itemId) + 1;
                // The order token goes where Soomla passes the developer payload given to BuyItem.
                StoreEvents.OnMarketPurchase(item, token, new Dictionary<string, string>
                    { { "originalJson", receipt }, { "signature", signature } });
            }, null);
        }

        public static int GetItemBalance(string itemId)
        {
            int balance;
            // Unknown ids give 0 here, where Soomla throws VirtualItemNotFoundException.
            return balances.TryGetValue(itemId, out balance) ? balance : 0;
        }

        public static void TakeItem(string itemId, int amount)
        {
            balances[itemId] = GetItemBalance(itemId) - amount;
        }
    }

    // For the multiplayer stand-in's PaymentRoom: checks a receipt this store issued, once.
    internal static class StoreReceipts
    {
        internal static Dictionary<string, string[]> Issued = new Dictionary<string, string[]>();

        public static string Redeem(string receipt, string signature)
        {
            string[] issued;
            lock (Issued)
            {
                if (receipt == null || !Issued.TryGetValue(receipt, out issued) || issued[0] != signature)
                    return null;
                Issued.Remove(receipt);
            }
            return issued[1];
        }
    }
}
