/*
 * Persistent component that sits between the game's screens, the Soomla store and a PlayerIO
 * payment room. The first instance becomes _instance and survives scene loads; on Start it
 * subscribes to Soomla store events and then initializes the store. BuyItem starts a market
 * purchase and remembers one callback, which the purchase, cancel and error events later invoke
 * with a PurchaseStatus. JoinPurchaseRoom opens the payment-room connection, keeps it in
 * connection for reuse, and passes the join result on to whoever subscribed to the two public
 * actions.
 */
using UnityEngine;
using Soomla.Store;
using PlayerIOClient;
using System;
using System.Collections.Generic;

public class PokerStoreInterface : MonoBehaviour {
    public static PokerStoreInterface _instance = null;

    /// <summary>
    /// Only one callback is held: a new BuyItem replaces it, and it is not cleared after firing, so
    /// later store events still reach the last one.
    /// </summary>
    System.Action<string,PurchaseStatus,Dictionary<string,string>> purchaseCallback;
    public System.Action<Connection> onPurchaseRoomJoined;
    public System.Action<PlayerIOError> onPurchaseRoomJoinFailed;

    /// <summary>
    /// Kept open across scenes so a returning store screen can reuse it; it is closed in OnDestroy.
    /// </summary>
    public Connection connection = null;

    void Awake(){
        if(_instance == null){
            _instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start(){
        InitializeStore();
    }

	void OnDestroy () {
        if(connection != null && connection.Connected){
            connection.Disconnect();
        }
        RemoveEventsListener();
	}

    /// <summary>
    /// In-app Purchase Methods
    /// </summary>
    public void InitializeStore(){
        // Handlers are attached before initialization so that events raised during it are
        // received.
        AssignEventsListener();
        StoreManager.InitializeStore();
    }

    public void JoinPurchaseRoom(){
        // The result arrives through OnPurchaseRoomJoined or OnPurchaseRoomJoinFailed.
        RoomManager.CreateJoinRoom(Constants.client, "", "PaymentRoom", false, null, null, OnPurchaseRoomJoined, OnPurchaseRoomJoinFailed);
    }

    /// <summary>
    /// Passing no callback clears any earlier one, so later store events are reported to nobody.
    /// </summary>
    public void BuyItem(string itemId, System.Action<string,PurchaseStatus,Dictionary<string,string>> callback = null){
        StoreManager.PurchaseItem(itemId);
        purchaseCallback = callback;
    }

    public void CloseStore(){
        StoreManager.CloseStore();
    }

    public void OpenStore(){
        StoreManager.OpenStore();
    }

    public string GetItemPrice(string productId){
        return StoreManager.GetMarketPrice(productId);
    }

    public void ConsumeProduct(string itemId){
        StoreManager.ConsumeProduct(itemId);
    }

    #region Event Subscription/Subscribers
    public void AssignEventsListener(){
        StoreEvents.OnSoomlaStoreInitialized+= OnSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchaseStarted+= OnMarketPurchaseStarted;
        StoreEvents.OnMarketPurchase+= OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled+= OnMarketPurchaseCancelled;
        StoreEvents.OnMarketRefund+= OnMarketRefund;
        StoreEvents.OnRestoreTransactionsStarted+= OnRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished+= OnRestoreTransactionsFinished;
        StoreEvents.OnUnexpectedErrorInStore+= OnUnexpectedErrorInStore;
    }

    //Remove event listener
    public void RemoveEventsListener(){
        StoreEvents.OnSoomlaStoreInitialized-= OnSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchaseStarted-= OnMarketPurchaseStarted;
        StoreEvents.OnMarketPurchase-= OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled-= OnMarketPurchaseCancelled;
        StoreEvents.OnMarketRefund-= OnMarketRefund;
        StoreEvents.OnRestoreTransactionsStarted-= OnRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished-= OnRestoreTransactionsFinished;
        StoreEvents.OnUnexpectedErrorInStore-= OnUnexpectedErrorInStore;
    }

    //Store event callbacks; Prints logs for testing purpose
    void OnSoomlaStoreInitialized(){
        Debug.Log("Store Initialized");
    }

    void OnMarketPurchaseStarted(PurchasableVirtualItem pvi){
        Debug.Log("Market purchase started");
    }

    /// <summary>
    /// Passes the market's extra data on unchanged; the store screen reads the originalJson and
    /// signature keys from it.
    /// </summary>
    void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string,string> extra){
        if(purchaseCallback != null){
            purchaseCallback(pvi.ItemId,PurchaseStatus.PURCHASED, extra);
        }
        foreach(KeyValuePair<string,string> kv in extra){
            Debug.Log("Result\n");
            Debug.Log("Key: "+kv.Key);
        }
    }

    void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi){
        Debug.Log("Market purchase cancelled");
        // Cancel and error reports carry an empty item id and null data, so the callback must not
        // read either of them for these states.
        if(purchaseCallback != null){
            purchaseCallback(string.Empty, PurchaseStatus.CANCELED, null);
        }
    }

    void OnUnexpectedErrorInStore(string error){
        if(purchaseCallback != null){
            purchaseCallback(string.Empty, PurchaseStatus.FAILED, null);
        }
    }

    void OnMarketRefund(PurchasableVirtualItem pvi){
        Debug.Log("Market refund");

    }

    void OnRestoreTransactionsStarted(){
        Debug.Log("Market restore transactions started");
    }

    void OnRestoreTransactionsFinished(bool success){
        Debug.Log("Market restore transactions finished");
    }

    /// <summary>
    /// The connection is stored before subscribers run, so they can already read it from
    /// connection.
    /// </summary>
    void OnPurchaseRoomJoined(Connection conn){
        connection = conn;
        if(onPurchaseRoomJoined != null){
            onPurchaseRoomJoined(conn);
        }
    }

    void OnPurchaseRoomJoinFailed(PlayerIOError playerIOError){
        if(onPurchaseRoomJoinFailed != null){
            onPurchaseRoomJoinFailed(playerIOError);
        }
    }
    #endregion
}
