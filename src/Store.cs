/*
 * Drives the coin store screen. On Awake it listens to the persistent PokerStoreInterface for
 * payment-room join results, reuses an open connection if one exists, and hides the connecting
 * panel once joined. A purchase goes through the market first; on success the receipt and
 * signature are sent to the server as a Bought message, and the server's Status reply sets the new
 * coin total and ends the purchase. isPurchasing is static, so Awake resets it on each visit.
 */
using UnityEngine;
using PlayerIOClient;
using UnityEngine.UI;
using System.Collections.Generic;
using PokerUI;

public class Store : MonoBehaviour {
    public MessageBox messageBox;
    public FadeEffect fadeEffect;
    public GameObject initializePanel;
    public Text[] itemPriceLabels;

    Connection connection = null;
    /// <summary>
    /// The item id of the last successful market purchase, consumed once the server replies.
    /// </summary>
    string consumeProduct = string.Empty;
    bool joinFailed = false;

    void Awake(){
        isPurchasing = false;
        AddCallbacks();
        // The connection outlives this scene, so a second visit skips the join and uses the open
        // connection directly.
        if(PokerStoreInterface._instance.connection == null){
            PokerStoreInterface._instance.JoinPurchaseRoom();
        }
        else{
            OnPurchaseRoomJoined(PokerStoreInterface._instance.connection);
        }
    }

    void Start(){
        SetItemsPrice();
    }

    void OnDestroy(){
        // Only this screen's message handler is detached; the connection itself belongs to
        // PokerStoreInterface and stays open.
        if(connection != null && connection.Connected){
            connection.OnMessage -= OnMessageHandler;
        }
    }

    void AddCallbacks(){
        PokerStoreInterface._instance.onPurchaseRoomJoined += OnPurchaseRoomJoined;
        PokerStoreInterface._instance.onPurchaseRoomJoinFailed += OnPurchaseRoomJoinFailed;
    }

    void RemoveCallbacks(){
        PokerStoreInterface._instance.onPurchaseRoomJoined -= OnPurchaseRoomJoined;
        PokerStoreInterface._instance.onPurchaseRoomJoinFailed -= OnPurchaseRoomJoinFailed;
    }

    #region Button Events
    public void BtnBack(){
        // Leaving is blocked while a purchase is in progress or the connection panel is still
        // shown for a join in progress, so a server reply is not lost.
        if(isPurchasing || initializePanel.activeSelf && !joinFailed){
            return;
        }
        if(connection != null){
            connection.OnMessage -= OnMessageHandler;
        }
        RemoveCallbacks();
        fadeEffect.FadeIn(()=>{
            LevelManager.LoadLevel("MainMenu");
        }, null);
    }

    public static bool isPurchasing = false;
    public void BtnPurchaseProduct(int itemIndex){
        // isPurchasing blocks BtnBack until the purchase callback or the server reply clears it.
        messageBox.Show(TextConstants.STORE_PURCHASE_PROCESSING, null, MessageBoxType.WAIT, false);
        isPurchasing = true;
        PokerStoreInterface._instance.BuyItem(Constants._ItemIds[itemIndex], delegate(string productId, PurchaseStatus purchaseState, Dictionary<string, string> data) {
            switch(purchaseState){
                case PurchaseStatus.PURCHASED:
                    consumeProduct = productId;
                    // The receipt and signature come from the market data keys originalJson and
                    // signature; the dictionary indexer throws if either key is missing.
                    SendPurchasedItemToServer(data["originalJson"], data["signature"]);
                    break;
                case PurchaseStatus.CANCELED:
                    messageBox.Show(TextConstants.STORE_PURCHASE_CANCELLED);
                    isPurchasing = false;
                    break;
                case PurchaseStatus.FAILED:
                    messageBox.Show(TextConstants.STORE_PURCHASE_FAILED);
                    isPurchasing = false;
                    break;
            }
        });
    }
    #endregion

    //Purchase Server Response handler
    void OnMessageHandler(object sender, Message msg){
        switch (msg.Type){
            case "Status":
                OnResponseFromServer(msg.GetInt(0), msg.GetBoolean(1));
                break;
        }
    }

    void SetMessageToInitializePanel(string msg){
        // Relies on the panel's second child holding the Text that shows the status.
        initializePanel.transform.GetChild(1).GetComponent<Text>().text = msg;
    }

    //Purchase Room Join Callbacks
    void OnPurchaseRoomJoined(Connection conn){
        connection = conn;
        connection.OnMessage += OnMessageHandler;
        initializePanel.SetActive(false);
    }

    void OnPurchaseRoomJoinFailed(PlayerIOError playerIOError){
        joinFailed = true;
        SetMessageToInitializePanel(TextConstants.STORE_FAILED_TO_CONNECT);
    }

    #region Server/Client Interaction
    void OnResponseFromServer(int coins, bool status){
        if(status){
            // The difference is shown as the purchased amount: holding 50,000 with 150,000
            // returned shows 100,000.
            int diff = coins - PlayerProfile.Coins;
            PlayerProfile.Coins = coins;
            messageBox.Show(string.Format(TextConstants.STORE_PURCHASE_SUCCESSFUL,Constants.CurrencyString(diff)));
            isPurchasing = false;
        }
        else{
            messageBox.Show(TextConstants.STORE_PURCHASE_FAILED);
            isPurchasing = false;
        }
        // Runs on both outcomes, so the bought item's balance drops by one whenever it is
        // positive, even when the server rejects the purchase.
        PokerStoreInterface._instance.ConsumeProduct(consumeProduct);
    }

    void SendPurchasedItemToServer(string receipt, string sig){
        connection.Send("Bought", receipt, sig);
    }
    #endregion

    void SetItemsPrice(){
        // itemPriceLabels must have at least as many entries as Constants._ItemIds, matched by
        // index.
        for(int i=0;i<Constants._ItemIds.Length;i++){
            itemPriceLabels[i].text = PokerStoreInterface._instance.GetItemPrice(Constants._ItemIds[i]);
        }
    }
}
