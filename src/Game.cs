/*
 * Runs the client side of one poker table. Awake reads the static join settings, attaches handlers
 * to the server connection and sends Ready. OnMessage then turns each server message into changes
 * to the players, active-turn list, pots, stacks and cards, and into SendMessage calls on the seat
 * objects. Button handlers send the local player's moves back and hide the turn buttons. Every
 * server seat number goes through (seat + seatRotation) mod MAX_SEAT before it indexes seats or
 * stacks, which keeps the local player at the middle seat. Switching rooms disconnects and rejoins
 * through RoomManager, and switchingRoom tells OnDisconnect which path to take.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;
using UnityEngine.UI;
using PokerUI;
using System;

/// <summary>
/// Holds one table's state. Awake stores this component in _instance so the static sprite
/// properties can reach it.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// GameStatus casts a server integer straight to this enum, so its implicit values 0 to 3 are
    /// the values the server must send.
    /// </summary>
    public enum TableState
    {
        WAITING,
        PLAYING,
        STARTING,
        ENDING,
    }

    /// <summary>
    /// GameStatus and NextRound cast server integers to this enum. GameStatus deals community cards
    /// for any round other than FIRST.
    /// </summary>
    public enum Round
    {
        FIRST = 0,
        FLOP = 1,
        TURN = 2,
        RIVER = 3,
    }

    /// <summary>
    /// Offset added to every server seat to get the on-screen seat. It is 0 until the local player
    /// sits, and then TookSeat sets it to MIDDLE_SEAT_NUMBER minus that seat. Example with 9 seats:
    /// middle 4, server seat 7, rotation -3; server seat 1 then shows at (1 - 3) % 9 = -2, wrapped
    /// to 7. Awake resets it because a static keeps its value across scene loads.
    /// </summary>
    public static int seatRotation = 0;
    /// <summary>
    /// Set in Awake and cleared in OnDisconnect. While it is null, CardSprites and CardBackSprite
    /// return null.
    /// </summary>
    private static Game _instance = null;

    // Server data
    public static Connection gameConnection;
    /// <summary>
    /// Overwritten from Constants.client in Awake and passed to RoomManager when switching rooms.
    /// </summary>
    public static Client client;
    /// <summary>
    /// JoinNewRoom overwrites this before disconnecting, so the rejoin in OnDisconnect targets the
    /// new room.
    /// </summary>
    public static string roomId;
    /// <summary>
    /// Passed to RoomManager when listing or creating rooms for a switch.
    /// </summary>
    public static string roomType;
    /// <summary>
    /// Awake reads the "seats" and "speed" keys from this, so both must be present before the scene
    /// loads or the dictionary lookup throws.
    /// </summary>
    public static Dictionary<string, string> joinData;

    #region Editor Variables

    // Graphics
    public Sprite[] cards;
    /// <summary>
    /// Face-down sprite used to reset every card at the start of each round.
    /// </summary>
    public Sprite cardBack;
    /// <summary>
    /// Token prefab handed to the PlayerSpot tween calls that animate chips between hand, stack and
    /// pot.
    /// </summary>
    public GameObject tokenPrefab;
    /// <summary>
    /// Instantiated under potParent once per pot, in GameStatus and in PotOps.
    /// </summary>
    public GameObject potPrefab;
    public Transform potParent;

    // Player seats
    public GameObject[] seats;

    // Buttons
    public GameObject btnCheck;
    /// <summary>
    /// MyTurn shows either this button or btnCheck, depending on whether the local stack already
    /// matches curBet.
    /// </summary>
    public GameObject btnCall;
    public GameObject btnRaise;
    public GameObject btnFold;
    public GameObject btnChat;
    public GameObject btnHelp;
    public GameObject btnInvite;

    // Panels
    public RectTransform raisePanel;
    /// <summary>
    /// BtnTakeSeat sets the slider bounds on this panel and BtnBuyIn reads the chosen value.
    /// </summary>
    public RectTransform buyInPanel;

    // Object References
    public GameObject uiPanel;
    public GameObject noticeTextBack;
    public Transform dealerBtnObj;
    /// <summary>
    /// One anchor per seat, found in Awake. The dealer button is reparented to the anchor of the
    /// rotated dealer seat.
    /// </summary>
    private Transform[] dealerBtnPos;
    public FadeEffect fadeEffect;
    public PokerUI.MessageBox msgBox;
    /// <summary>
    /// BtnBack switches between the open and close animation states, and isExitPanelOpen tracks
    /// which one played last.
    /// </summary>
    public Animator exitPanelAnimController;
    public Text fixedText;
    public InputField chatBox;
    public Text noticeText;
    /// <summary>
    /// Awake sets TotalTime from the speed setting. CountDownFrom is given seconds, so the
    /// millisecond limits are divided by 1000 first.
    /// </summary>
    public Countdown timer;
    public GameObject tableDetailsPanel;

    #endregion

    #region Instance Variables

    // Room play rules
    int startWaitTime = 5000;
    /// <summary>
    /// Value is in milliseconds. Awake replaces it with 15000 or 30000 depending on
    /// joinData["speed"].
    /// </summary>
    int moveTimeLimit = 15000;
    /// <summary>
    /// Awake recomputes this as floor(maxSeat / 2): 2 for a 5-seat table and 4 for a 9-seat table.
    /// </summary>
    int middleSeat = 3;
    /// <summary>
    /// Awake sets this from joinData["seats"]. It sizes stacks and playerCardTs and is the modulus
    /// in every seat rotation. The pot layout code only handles 5 and 9.
    /// </summary>
    int maxSeat = 5;

    /// <summary>
    /// Nothing shown changes this, so it stays 5000 ms. StartingRound counts down 5 seconds and
    /// StartingNewRound waits 4.
    /// </summary>
    public int START_WAIT_TIME
    {
        get { return startWaitTime; }
    }

    public int MOVE_TIME_LIMIT
    {
        get { return moveTimeLimit; }
    }

    public int MIDDLE_SEAT_NUMBER
    {
        get { return middleSeat; }
    }

    public int MAX_SEAT
    {
        get { return maxSeat; }
    }

    /// <summary>
    /// Pot slots for a 5-seat table. They are indexed by start5 + i, which stays within 0..4 for up
    /// to five pots.
    /// </summary>
    Vector3[] potPos5 = new Vector3[] { new Vector3(-3, 0, -1), new Vector3(-1.5f, 0, -1), new Vector3(0, 0, -1), new Vector3(1.5f, 0, -1), new Vector3(-3, 0, -1) };
    /// <summary>
    /// Pot slots for a 9-seat table. Entries 0-4 form the upper row, and entries 5-8 form a lower
    /// row used by pots six to nine through start4 + i.
    /// </summary>
    Vector3[] potPos9 = new Vector3[] { new Vector3(-3.6f, 0.1f, -1), new Vector3(-1.8f, 0.1f, -1), new Vector3(0, 0.1f, -1), new Vector3(1.8f, 0.1f, -1), new Vector3(3.6f, 0.1f, -1), new Vector3(-2.4f, -0.2f, -1), new Vector3(-1.2f, -0.2f, -1), new Vector3(1.2f, -0.2f, -1), new Vector3(2.4f, -0.2f, -1) };
    // Overall game stuff
    Dictionary<string, Player> players = new Dictionary<string, Player>();
    /// <summary>
    /// Ids of the players still in the hand, in server turn order. currentTurn indexes this list.
    /// </summary>
    List<string> activePlayers = new List<string>();     // Contains id of players
    /// <summary>
    /// Set by Welcome. Many handlers index players[selfId], so they need Welcome to have arrived
    /// first.
    /// </summary>
    string selfId = string.Empty;
    /// <summary>
    /// Set from GameStatus, StartingRound and RoundStarted. LeftSeat edits activePlayers only while
    /// this is PLAYING.
    /// </summary>
    TableState curState;

    /// <summary>
    /// Chips each on-screen seat has put in during the current betting round, indexed by rotated
    /// seat. RoundStarted sets the blinds, Call and Raise set newStack, and PotOps subtracts what
    /// moves to a pot. MyTurn compares it with curBet.
    /// </summary>
    int[] stacks;

    // Current round stuff
    List<PokerPot> pots = new List<PokerPot>();
    /// <summary>
    /// Server seat of the dealer. It is rotated only when the button object is placed.
    /// </summary>
    int dealerButton = -1;
    Round curRound;
    /// <summary>
    /// Index into activePlayers of the player to act, or -1 between moves. Check, Call, Raise, Fold
    /// and the pot results set it to -1 until NextTurn or NextRound supplies the next index.
    /// </summary>
    int currentTurn = -1;
    /// <summary>
    /// Welcome replaces these defaults from the server's big blind: small = big / 2, min = big ×
    /// 10, max = min × 20. Example: big 40 gives small 20, min 400 and max 8000.
    /// </summary>
    int minBuyIn = 400, maxBuyIn = 2000, smallBlind = 20, bigBlind = 40;
    /// <summary>
    /// Amount a stack must reach to stay in the betting round. It is bigBlind when the round
    /// starts, the raiser's newStack after a raise, and 0 after NextRound.
    /// </summary>
    int curBet = 4;
    bool isExitPanelOpen = false;

    /// <summary>
    /// Server seat picked in BtnTakeSeat and held until BtnBuyIn sends it.
    /// </summary>
    int seatForBuyIn = -1;

    // Room searching
    bool searchingRoom = false;
    /// <summary>
    /// OnDisconnect reads this to choose between rejoining roomId and returning to the main menu.
    /// </summary>
    bool switchingRoom = false;

    // Raise amount
    int raiseByAmt = 0;

    /// <summary>
    /// All undealt cards sit at this transform's local origin.
    /// </summary>
    Transform deck;
    /// <summary>
    /// Five community cards: indices 0-2 are the flop, 3 the turn and 4 the river. PotWon maps its
    /// card codes 2-6 onto these.
    /// </summary>
    Transform[] communityCardTs;
    /// <summary>
    /// Two hole cards per on-screen seat, at seat*2 and seat*2+1. PotWon relies on this layout to
    /// light the winner's cards.
    /// </summary>
    public Transform[] playerCardTs;
    Transform flopParent, turnParent, riverParent;

    #endregion
    /// <summary>
    /// Server card numbers index this array directly. It returns null when no table instance
    /// exists.
    /// </summary>
    public static Sprite[] CardSprites
    {
        get { return _instance ? _instance.cards : null; }
    }

    public static Sprite CardBackSprite
    {
        get { return _instance ? _instance.cardBack : null; }
    }

    public Transform Deck
    {
        get { return deck; }
    }

    private static Dictionary<string, int> updatedCoins;
    /// <summary>
    /// Start shows the invite button only when this is true and the current level is a private-room
    /// level.
    /// </summary>
    public static bool isCreator;

    // Other data
    private static Action setCoinUpdateCallback;

    /// <summary>
    /// Order matters here. Rotation and instance are reset first, the join data fixes the seat
    /// count and timer, handlers are attached before Ready is sent, and stacks is sized only after
    /// maxSeat is known.
    /// </summary>
    void Awake()
    {
        seatRotation = 0;
        _instance = this;
        client = Constants.client;

        fadeEffect.FadeOut(null, 1.0f);

        // int.Parse throws if the "seats" value is not an integer.
        maxSeat = int.Parse(joinData["seats"]);
        middleSeat = Mathf.FloorToInt(maxSeat / 2.0f);

        // A speed of "0" gives a 15-second move limit. Any other value gives 30 seconds.
        if (joinData["speed"] == "0")
        {
            moveTimeLimit = 15000;
            timer.TotalTime = 15;
        }
        else
        {
            moveTimeLimit = 30000;
            timer.TotalTime = 30;
        }

        gameConnection.AddOnDisconnect(OnDisconnect);
        gameConnection.AddOnMessage(OnMessage);
        gameConnection.Send("Ready", PlayerProfile.UniqueId);

        stacks = new int[MAX_SEAT];

        // Sized from the seats array rather than MAX_SEAT. FindChild returns null for a seat
        // without a DealerBtnPos child.
        dealerBtnPos = new Transform[seats.Length];

        for (int i = 0; i < seats.Length; ++i)
        {
            dealerBtnPos[i] = seats[i].transform.FindChild("DealerBtnPos");
        }
    }

    /// <summary>
    /// Hands the card sprites to PlayerSpot, shows the invite details for a private-room creator,
    /// and collects every card transform. Hole cards are pulled out of the seat hands into the
    /// deck.
    /// </summary>
    void Start()
    {
        PlayerSpot.cardBackSprite = CardBackSprite;
        PlayerSpot.cardSprites = CardSprites;

        if (isCreator)
        {
            if (LevelManager.CurrentLevelName == "PrivateRoom" || LevelManager.CurrentLevelName == "PrivateRoom_9")
            {
                btnInvite.SetActive(true);
                // The second child of the invite button holds the label that shows the private
                // room id.
                btnInvite.transform.GetChild(1).GetComponent<Text>().text = PlayerProfile.privateRoomId;

                GameObject.Find("Canvas/InviteDetails").GetComponent<PanelDisplay>().Show();
            }
        }

        // These are absolute scene paths. If any object is missing, Find returns null and
        // .transform throws.
        flopParent = GameObject.Find("/Table/CommunityCards/Flop").transform;
        turnParent = GameObject.Find("/Table/CommunityCards/Turn").transform;
        riverParent = GameObject.Find("/Table/CommunityCards/River").transform;

        deck = GameObject.Find("/Table/Deck").transform;
        communityCardTs = new Transform[5];
        communityCardTs[0] = deck.FindChild("Card1");
        communityCardTs[1] = deck.FindChild("Card2");
        communityCardTs[2] = deck.FindChild("Card3");
        communityCardTs[3] = deck.FindChild("Card4");
        communityCardTs[4] = deck.FindChild("Card5");

        // The loop runs to MAX_SEAT, so seats must hold at least that many entries, each with
        // Hand/Card1 and Hand/Card2.
        playerCardTs = new Transform[MAX_SEAT * 2];
        for (int i = 0; i < MAX_SEAT; ++i)
        {
            playerCardTs[i * 2] = seats[i].transform.FindChild("Hand/Card1");
            playerCardTs[i * 2 + 1] = seats[i].transform.FindChild("Hand/Card2");

            // Reparenting without keeping world position and then zeroing localPosition stacks
            // every hole card exactly on the deck.
            playerCardTs[i * 2].SetParent(deck, false);
            playerCardTs[i * 2 + 1].SetParent(deck, false);

            playerCardTs[i * 2].localPosition = Vector3.zero;
            playerCardTs[i * 2 + 1].localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Only the message handler is removed here. The disconnect handler is removed in OnDisconnect
    /// when switching rooms.
    /// </summary>
    void OnDestroy()
    {
        gameConnection.OnMessage -= OnMessage;
    }

    #region Game action functions

    /// <summary>
    /// Receives the on-screen seat as a string and converts it back to a server seat by subtracting
    /// seatRotation. Example: 9 seats, rotation -3, on-screen 7 gives (7 + 3) % 9 = 1. If parsing
    /// fails, TryParse leaves 0 and the method carries on with seat 0.
    /// </summary>
    void BtnTakeSeat(string seat)
    {
        if (!int.TryParse(seat, out seatForBuyIn))
        {
            Debug.LogError("Seat number is not int : " + seat);
        }

        // C# % keeps the sign of the left operand, so a negative result is wrapped by adding
        // MAX_SEAT on the next line.
        seatForBuyIn = (seatForBuyIn - seatRotation) % MAX_SEAT;
        if (seatForBuyIn < 0) seatForBuyIn += MAX_SEAT;

        // A player holding less than the minimum buy-in gets a message and the panel never opens.
        if (players[selfId].totalMoney < minBuyIn)
        {
            msgBox.Show("Insufficient coins!", null, MessageBoxType.NONE, true);
            return;
        }

        buyInPanel.transform.FindChild("Details/Min").GetComponent<Text>().text = Constants.CurrencyString(minBuyIn);
        // The Max label shows the smaller of maxBuyIn and the player's total coins.
        buyInPanel.transform.FindChild("Details/Max").GetComponent<Text>().text = Constants.CurrencyString(Mathf.Min(maxBuyIn, players[selfId].totalMoney));

        var slider = buyInPanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
        slider.minValue = minBuyIn;

        // When total coins fall below maxBuyIn, the slider starts at the minimum and is capped at
        // the total. Otherwise its current value is left alone.
        if (players[selfId].totalMoney < maxBuyIn)
        {
            slider.value = minBuyIn;
            slider.maxValue = players[selfId].totalMoney;
        }
        else
        {
            slider.maxValue = maxBuyIn;
        }

        buyInPanel.SendMessage("Show");
    }

    /// <summary>
    /// Sends the chosen seat and the floored slider amount, then stops every seat from accepting a
    /// sit. The SeatTaken and InvalidBuyIn handlers reopen the seats.
    /// </summary>
    public void BtnBuyIn()
    { 
        var slider = buyInPanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
        var buyInAmt = Mathf.FloorToInt(slider.value);
        gameConnection.Send("TakeSeat", seatForBuyIn, buyInAmt);

        foreach (var seat in seats)
        {
            seat.SendMessage("DisableSit");
        }

        buyInPanel.SendMessage("Hide");
    }

    /// <summary>
    /// Acts only when the player at currentTurn is the local player, then hides the turn buttons
    /// until MyTurn shows them again.
    /// </summary>
    public void BtnCheck()
    {
        if (activePlayers[currentTurn] == selfId)
        {
            gameConnection.Send("Check");
            DisableTurnButtons();
        }
    }

    public void BtnCall()
    {
        if (activePlayers[currentTurn] == selfId)
        {
            gameConnection.Send("Call");
            DisableTurnButtons();
        }
    }

    /// <summary>
    /// Works in two presses. A hidden panel (x scale 0) is opened and its bounds are set; a second
    /// press sends the floored slider value. Both bounds are capped at stack + handMoney. Example:
    /// curBet 40, raiseByAmt 40, handMoney 500, stack 0 gives min 80 and max min(540, 500) = 500.
    /// </summary>
    public void BtnRaise()
    {
        if (activePlayers[currentTurn] == selfId)
        {
            if (raisePanel.localScale.x == 0)
            {
                raisePanel.SendMessage("Show");
                var max = curBet + players[selfId].handMoney;

                max = Mathf.Min(max, stacks[players[selfId].seat] + players[selfId].handMoney);

                var min = curBet + raiseByAmt;
                min = Mathf.Min(min, stacks[players[selfId].seat] + players[selfId].handMoney);

                raisePanel.transform.FindChild("Details/Min").GetComponent<Text>().text = Constants.CurrencyString(min);
                raisePanel.transform.FindChild("Details/Max").GetComponent<Text>().text = Constants.CurrencyString(max);

                var slider = raisePanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
                slider.minValue = min;
                slider.maxValue = max;
            }
            else
            {
                var slider = raisePanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
                var raiseAmt = Mathf.FloorToInt(slider.value);

                gameConnection.Send("Raise", raiseAmt);
                raisePanel.SendMessage("Hide");
                DisableTurnButtons();
            }
        }
    }

    public void BtnFold()
    {
        if (activePlayers[currentTurn] == selfId)
        {
            gameConnection.Send("Fold");
            DisableTurnButtons();
        }
    }

    /// <summary>
    /// Hides the controls and asks the server to free the seat. The LeftSeat reply updates the seat
    /// display.
    /// </summary>
    void BtnStandUp()
    {
        DisablePublicButton();
        DisableTurnButtons();
        gameConnection.Send("LeaveSeat");
    }

    /// <summary>
    /// On YES, records the player's total money in PlayerProfile.coinsChange and disconnects.
    /// OnDisconnect then fades to the main menu, because switchingRoom is false.
    /// </summary>
    void BtnLobby()
    {
        msgBox.Show("Are you sure?", (res) =>
        {
            switch (res)
            {
                case MessageBoxResult.YES:
                    PlayerProfile.coinsChange = players[selfId].totalMoney;
                    gameConnection.Disconnect();
                    break;

                case MessageBoxResult.NO:
                    break;
            }
        }, MessageBoxType.YESNO, true);
    }

    /// <summary>
    /// Empty input is ignored. The box is cleared after each send.
    /// </summary>
    void BtnChat()
    {
        if (string.IsNullOrEmpty(chatBox.text)) return;
        gameConnection.Send("Chat", chatBox.text);
        chatBox.text = string.Empty;
    }

    void BtnBack()
    {
        if (isExitPanelOpen == false)
        {
            exitPanelAnimController.Play("ExitPanelOpen");
            isExitPanelOpen = true;
        }
        else
        {
            exitPanelAnimController.Play("ExitPanelClose");
            isExitPanelOpen = false;
        }
    }

    /// <summary>
    /// On YES, marks a switch in progress, shows uiPanel and starts at most one room poll. Results
    /// arrive at OnRoomListed or OnRoomListFailed.
    /// </summary>
    void BtnSwitch()
    {
        msgBox.Show("Are you sure?", (res) =>
        {
            switch (res)
            {
                case MessageBoxResult.YES:
                    switchingRoom = true;

                    uiPanel.SetActive(true);

                    if (!searchingRoom)
                    {
                        RoomManager.PollRoomList(this, client, roomType, joinData, OnRoomListed, OnRoomListFailed);
                        searchingRoom = true;
                    }

                    break;

                case MessageBoxResult.NO:
                    break;
            }
        }, MessageBoxType.YESNO, true);
    }

    void BtnInvite()
    {
        // Shares an invite text containing the private room id through the platform share call.
        Share.CallShare("Poker", "Poker Private Room", string.Format("Join me on Poker Game private table. Room Id: {0}", PlayerProfile.privateRoomId));
    }

    #endregion


    #region Message Received functions

    /// <summary>
    /// Dispatches on message type. Arguments are read by position, so each case must match the
    /// server's field order. PotWon and PotDraw hide any running timer first, and unknown types are
    /// only logged.
    /// </summary>
    void OnMessage(object sender, Message msg)
    {
        Debug.Log(msg);

        switch (msg.Type)
        {
            case "UserJoined":
                UserJoined(msg.GetString(0), msg.GetString(1));
                break;

            case "Welcome":
                Welcome(msg.GetString(0), msg.GetString(1), msg.GetInt(2));
                break;

            case "GameStatus":
                GameStatus(msg);
                break;

            case "TookSeat":
                TookSeat(msg.GetString(0), msg.GetInt(1), msg.GetInt(2));
                break;

            case "SeatTaken":
                SeatTaken();
                break;

            case "InvalidBuyIn":
                InvalidBuyIn();
                break;

            case "LeftSeat":
                LeftSeat(msg.GetString(0));
                break;

            case "UserLeft":
                UserLeft(msg.GetString(0));
                break;

            case "StartingRound":
                StartingRound();
                break;

            case "CantStart":
                CantStart();
                break;

            case "StopRoundStart":
                StopRoundStart();
                break;

            case "RoundStarted":
                RoundStarted(msg.GetString(0), msg.GetInt(1), msg.GetInt(2), msg.GetInt(3), msg.GetInt(4));
                break;

            case "Hand":
                Hand(msg.GetInt(0), msg.GetInt(1));
                break;

            case "FlopCards":
                FlopCards(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                break;

            case "TurnCard":
                TurnCard(msg.GetInt(0));
                break;

            case "RiverCard":
                RiverCard(msg.GetInt(0));
                break;

            case "Check":
                Check(msg.GetString(0));
                break;

            case "Call":
                Call(msg.GetString(0), msg.GetInt(1), msg.GetInt(2));
                break;

            case "Raise":
                Raise(msg.GetString(0), msg.GetInt(1), msg.GetInt(2), msg.GetInt(3));
                break;

            case "Fold":
                Fold(msg.GetString(0));
                break;

            case "PotOps":
                PotOps(msg.GetString(0));
                break;

            case "Timeout":
                Timeout(msg.GetString(0));
                break;

            case "NextTurn":
                NextTurn(msg.GetInt(0));
                break;

            case "NextRound":
                NextRound(msg.GetInt(0), msg.GetInt(1));
                break;

            case "HoleCards":
                HoleCards(msg.GetString(0));
                break;

            case "PotWon":
                timer.HideAnyActiveTimer();
                PotWon(msg.GetInt(0), msg.GetString(1), msg.GetInt(2), msg.GetInt(3), msg.GetInt(4), msg.GetInt(5), msg.GetInt(6), msg.GetInt(7), msg.GetString(8));
                break;

            case "PotDraw":
                timer.HideAnyActiveTimer();
                PotDraw(msg.GetInt(0), msg.GetInt(1), msg.GetString(2), msg.GetInt(3), msg.GetString(4));
                break;

            case "Chat":
                ChatReceived(msg.GetString(0), msg.GetString(1));
                break;

            case "OutOfMoney":
                OutOfMoney();
                break;

            default:
                Debug.Log("Unhandled message : " + msg.Type);
                break;
        }
    }

    /// <summary>
    /// Clears _instance and stops this component's coroutines. Without a pending switch it fades
    /// and loads MainMenu; during a switch it detaches itself and joins roomId, which JoinNewRoom
    /// has already updated.
    /// </summary>
    void OnDisconnect(object sender, string reason)
    {
        Debug.Log("Disconnected : " + reason);
        _instance = null;
        StopAllCoroutines();

        if (!switchingRoom)
        {
            fadeEffect.FadeIn(() =>
            {
                LevelManager.LoadLevel("MainMenu");
            }, null, 0.8f);
        }
        else
        {
            gameConnection.OnDisconnect -= OnDisconnect;
            RoomManager.JoinRoom(client, roomId, joinData, OnRoomJoinSuccess, OnRoomJoinFail);
        }
    }
    /// <summary>
    /// Adds a non-local player with no seat. Dictionary.Add throws if the id is already present.
    /// </summary>
    void UserJoined(string pId, string nick)
    {
        Player p = new Player(-1, nick, -1);
        players.Add(pId, p);
    }

    /// <summary>
    /// Derives blinds and buy-in limits from the server's big blind, registers the local player
    /// with profile coins as totalMoney, and records selfId. It must arrive before any handler that
    /// reads players[selfId].
    /// </summary>
    void Welcome(string pId, string nick, int bigBlind)
    {
        this.bigBlind = bigBlind;
        this.smallBlind = this.bigBlind / 2;
        this.minBuyIn = this.bigBlind * 10;
        this.maxBuyIn = minBuyIn * 20;

        Player p = new Player(-1, nick, PlayerProfile.Nickname, -1);
        players.Add(pId, p);
        p.totalMoney = PlayerProfile.Coins;

        selfId = pId;

        // Show table details
        fixedText.text = string.Format("Blinds - {0}/{1}\n\nBuy in - {2}/{3}", Constants.CurrencyString(smallBlind), Constants.CurrencyString(this.bigBlind), Constants.CurrencyString(minBuyIn), Constants.CurrencyString(maxBuyIn));
        tableDetailsPanel.SendMessage("ShowTableDetails");
    }

    /// <summary>
    /// Index 0 holds comma-separated "id:nick:seat:buyIn" entries and index 1 the table state. When
    /// playing, indices 2-7 hold the round, turn index, active ids, community cards, pot values and
    /// stacks.
    /// </summary>
    void GameStatus(Message msg)
    {
        curState = (TableState)msg.GetInt(1);

        // Player data
        string playerData = msg.GetString(0);
        string[] playerArr = playerData.Split(',');
        for (int i = 0; i < playerArr.Length; ++i)
        {
            // Empty entries, such as one left by a trailing comma, are skipped.
            if (string.IsNullOrEmpty(playerArr[i])) continue;
            string[] pData = playerArr[i].Split(':');
            string pId = pData[0];

            int seat, buyIn;
            // An entry is ignored when its seat or buy-in does not parse.
            if (int.TryParse(pData[2], out seat) && int.TryParse(pData[3], out buyIn))
            {
                Player p;

                if (!this.players.ContainsKey(pId))
                {
                    p = new Player(-1, pData[1], seat);
                    this.players.Add(pId, p);
                }
                else
                {
                    p = this.players[pId];
                }

                // A seat of -1 means not seated. Other seats go through TookSeat, which rotates
                // them and shows the buy-in.
                if (seat != -1)
                {
                    TookSeat(pId, seat, buyIn);
                }
            }
        }

        // Poker data
        if (curState == TableState.PLAYING)
        {
            GameMessageManager._instance.DisplayMessage("Wait for next round", false, 2);
            curRound = (Round)msg.GetInt(2);
            currentTurn = msg.GetInt(3);
            // Every id in field 4 is added as it stands, in server turn order.
            string[] aps = msg.GetString(4).Split(',');

            activePlayers.Clear();

            // Active players
            for (int i = 0; i < aps.Length; ++i)
            {
                activePlayers.Add(aps[i]);
            }

            // If not first round, also deal community cards
            if (curRound != Round.FIRST)
            {
                // Cards are turned in order: the first three ids give the flop, a fourth adds the
                // turn and a fifth adds the river.
                string[] ccs = msg.GetString(5).Split(',');
                if (ccs.Length > 0)
                {
                    FlopCards(int.Parse(ccs[0]), int.Parse(ccs[1]), int.Parse(ccs[2]));
                }

                if (ccs.Length > 3)
                {
                    TurnCard(int.Parse(ccs[3]));
                }

                if (ccs.Length > 4)
                {
                    RiverCard(int.Parse(ccs[4]));
                }
            }

            // Need to assign pots value before assigning seats val because floating message for profit needs total money
            string[] potsValue = msg.GetString(6).Split(',');

            // Pots are appended in message order. Values that fail to parse create no pot.
            for (int i = 0; i < potsValue.Length; ++i)
            {
                int pV;

                if (int.TryParse(potsValue[i], out pV))
                {
                    GameObject pot = Instantiate(potPrefab);
                    pot.transform.SetParent(potParent, false);
                    PokerPot pokerpot = pot.GetComponent<PokerPot>();
                    pokerpot.SetMoney(pV);
                    pots.Add(pokerpot);
                }
            }

            // Centres up to five pots in the row using integer division. Example: 2 pots gives
            // start5 = 1 and uses slots 1-2; 1 pot gives start5 = 2, the middle slot.
            int start5 = Mathf.Max((5 - pots.Count) / 2, 0);

            for (int i = 0; i < Mathf.Min(pots.Count, 5); ++i)
            {
                if (MAX_SEAT == 5)
                {
                    pots[i].transform.localPosition = potPos5[start5 + i];
                }
                else
                {
                    pots[i].transform.localPosition = potPos9[start5 + i];
                }
            }

            // Pots beyond five use the lower row of a 9-seat table. Example: 7 pots gives start4 =
            // (4 - 2) / 2 = 1, so pots 5 and 6 take potPos9[6] and [7], the two inner lower slots.
            if (MAX_SEAT == 9 && pots.Count > 5)
            {
                int start4 = (4 - (pots.Count - 5)) / 2;
                for (int i = 5; i < pots.Count; ++i)
                {
                    pots[i].transform.localPosition = potPos9[start4 + i];
                }
            }

            // Stacks
            string[] stacksData = msg.GetString(7).Split(',');
            // Entry i is written to stacks[i] and shown on seats[i]. Entries that do not parse are
            // skipped.
            for (int i = 0; i < stacksData.Length; ++i)
            {
                int sD;

                if (int.TryParse(stacksData[i], out sD))
                {
                    stacks[i] = sD;
                    seats[i].SendMessage("SetStackAmount", stacks[i]);
                }
            }
        }
        else if (curState == TableState.STARTING)
        {
            GameMessageManager._instance.DisplayMessage("Starting round...", false, 2);
        }
    }

    /// <summary>
    /// When the local player takes a seat for the first time, the rotation is recomputed and every
    /// other seated player is moved. After that, any seat is rotated and shown with its buy-in.
    /// Example on 5 seats: server seat 4 gives rotation 2 - 4 = -2 and on-screen seat (4 - 2) % 5 =
    /// 2, the middle.
    /// </summary>
    void TookSeat(string pId, int seat, int buyIn)
    {
        if (pId == selfId && players[selfId].seat == -1)
        {
            // UpdatePlayerSeat needs the old rotation to turn each displayed seat back into its
            // server seat.
            var oldRot = seatRotation;

            seatRotation = MIDDLE_SEAT_NUMBER - seat;

            foreach (var item in players)
            {
                // The local player is skipped because their seat is still -1 here and is set
                // below.
                if (item.Value.UniqueId == selfId)
                    continue;

                if (item.Value.seat != -1)
                {
                    UpdatePlayerSeat(oldRot, seatRotation, item.Value);
                }
            }
        }

        int newSeat = (seat + seatRotation) % MAX_SEAT;
        if (newSeat < 0) newSeat += MAX_SEAT;
        players[pId].seat = newSeat;
        seats[newSeat].SendMessage("TookSeat", players[pId]);
        SetMoney(players[pId], buyIn);
    }

    /// <summary>
    /// Undoes the DisableSit from BtnBuyIn so the player can pick another seat.
    /// </summary>
    void SeatTaken()
    {
        // Open seat for user who has no seat
        foreach (var seatItem in seats)
        {
            seatItem.SendMessage("EnableEmptyMsg");
            seatItem.SendMessage("OpenForSit");
        }
    }

    /// <summary>
    /// Same reopening of seats as SeatTaken, so the player can retry with a valid buy-in.
    /// </summary>
    void InvalidBuyIn()
    {
        foreach (var seatItem in seats)
        {
            seatItem.SendMessage("EnableEmptyMsg");
            seatItem.SendMessage("OpenForSit");
        }
    }

    /// <summary>
    /// Clears the leaving player's seat and, during play, removes them from the turn list while
    /// keeping currentTurn on the same player.
    /// </summary>
    void LeftSeat(string pId)
    {
        // If user is still in there, remove him. Otherwise just continue, since we dont need to remove empty seat
        if (players.ContainsKey(pId))
        {
            if (pId != selfId)
            {
                // Notify that the player left 
                if (activePlayers.Count < 2)
                {
                    GameMessageManager._instance.ShowDualMessage(string.Format("{0} left the seat", players[pId].Nickname), "Waiting for players", false);
                }
                else
                {
                    GameMessageManager._instance.DisplayMessage(string.Format("{0} left the seat", players[pId].Nickname), true, 2);
                }
            }

            // The seat is read before it is reset to -1 below.
            int seat = players[pId].seat;
            seats[seat].SendMessage("LeftSeat", players[pId]);

            // Open the spot for reentry if the user is not on the table
            if (players[selfId].seat == -1)
            {
                seats[seat].SendMessage("OpenForSit");
            }

            players[pId].seat = -1;

            // Take care of active players too
            if (curState == TableState.PLAYING)
            {
                // Records who was acting before removal, so the local controls can be hidden if
                // that player was the local one.
                string activePlayerIdBeforeDeletion = currentTurn == -1 ? string.Empty : activePlayers[currentTurn];
                // Check if the player has already folded
                int playerIndex = activePlayers.IndexOf(pId);

                if (playerIndex != -1)
                {
                    // Shifts the index so it keeps pointing at the same player. Example: [A,B,C]
                    // with turn 2 (C); B at index 1 leaves, turn becomes 1, and the list [A,C]
                    // still points at C. If the leaving player held the turn, the index now names
                    // the next player, wrapping to 0 past the end.
                    if (currentTurn > playerIndex)
                    {
                        currentTurn--;
                    }

                    activePlayers.RemoveAt(playerIndex);

                    if (currentTurn >= activePlayers.Count)
                    {
                        currentTurn = 0;
                    }

                    // If there are less than 2 players after removing current player, 
                    if (activePlayers.Count < 2)
                    {
                    // stop the timer
                    timer.StopCountdown();

                        // Disable buttons
                        if (activePlayerIdBeforeDeletion == selfId)
                        {
                            DisablePublicButton();
                            DisableTurnButtons();
                        }
                    }

                }
            }
        }

        // If the left players is self, then open all seats
        if (pId == selfId)
        {
            // Once the local player stands up, every seat becomes available to sit in.
            foreach (var seatItem in seats)
            {
                seatItem.SendMessage("EnableEmptyMsg");
                seatItem.SendMessage("OpenForSit");
            }
        }
    }

    /// <summary>
    /// Only drops the dictionary entry. Seat cleanup comes from LeftSeat.
    /// </summary>
    void UserLeft(string pId)
    {
        players.Remove(pId);
    }

    /// <summary>
    /// Starts the pre-round countdown and clears the active list that RoundStarted refills. It also
    /// hides crowns and slides every card back to the deck face-down.
    /// </summary>
    void StartingRound()
    {
        GameMessageManager._instance.DisplayMessage("Starting round...", false, 2);

        curState = TableState.STARTING;

        activePlayers.Clear();

        timer.CountDownFrom(START_WAIT_TIME / 1000);

        StartCoroutine(StartingNewRound());

        // Hide all crowns
        for (int i = 0; i < seats.Length; ++i)
        {
            seats[i].SendMessage("HideCrown");
        }

        for (int i = 0; i < playerCardTs.Length; ++i)
        {
            playerCardTs[i].SetParent(deck, false);
            playerCardTs[i].GetComponent<Tween>().StartTween(playerCardTs[i].localPosition, Vector3.zero, 0.2f);
            playerCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
        }

        for (int i = 0; i < communityCardTs.Length; ++i)
        {
            communityCardTs[i].SetParent(deck, false);
            communityCardTs[i].GetComponent<Tween>().StartTween(communityCardTs[i].localPosition, Vector3.zero, 0.2f);
            communityCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
        }
    }

    /// <summary>
    /// Performs the same table reset as StartingRound without changing state or starting a
    /// countdown.
    /// </summary>
    void CantStart()
    {
        GameMessageManager._instance.DisplayMessage("Waiting for players", false, 2);
        activePlayers.Clear();

        // Hide all crowns
        for (int i = 0; i < seats.Length; ++i)
        {
            seats[i].SendMessage("HideCrown");
        }

        for (int i = 0; i < playerCardTs.Length; ++i)
        {
            playerCardTs[i].SetParent(deck, false);
            playerCardTs[i].GetComponent<Tween>().StartTween(playerCardTs[i].localPosition, Vector3.zero, 0.2f);
            playerCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
        }

        for (int i = 0; i < communityCardTs.Length; ++i)
        {
            communityCardTs[i].SetParent(deck, false);
            communityCardTs[i].GetComponent<Tween>().StartTween(communityCardTs[i].localPosition, Vector3.zero, 0.2f);
            communityCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
        }
    }

    /// <summary>
    /// Stops the pre-round countdown started by StartingRound.
    /// </summary>
    void StopRoundStart()
    {
        GameMessageManager._instance.ShowDualMessage("Not enough players to start round!", "Waiting for players", false);
        timer.StopCountdown();
        DisablePublicButton();

    }

    /// <summary>
    /// Fills activePlayers in server order and resets each player for the round. It then takes the
    /// blinds from the players on the rotated blind seats, sets the betting amounts and the first
    /// turn, places the dealer button and deals.
    /// </summary>
    void RoundStarted(string playerData, int dealerBtn, int curTurn, int smallBlindPos, int bigBlindPos)
    {
        GameMessageManager._instance.DisplayMessage("Collecting blinds.", true, 2);

        curState = TableState.PLAYING;

        // Active players
        string[] apList = playerData.Split(',');
        for (int i = 0; i < apList.Length; ++i)
        {
            // Empty ids are skipped. Every other id must already exist in players and be seated,
            // because its seat indexes seats.
            if (string.IsNullOrEmpty(apList[i])) continue;
            activePlayers.Add(apList[i]);
            players[apList[i]].NewRound();

            seats[players[apList[i]].seat].SendMessage("SetStackAmount", 0);    // 0 is initial value for stack at each round
        }

        // Calculate the new positions of blind positions
        int newSmallBlindPos = (smallBlindPos + seatRotation) % MAX_SEAT;
        if (newSmallBlindPos < 0) newSmallBlindPos += MAX_SEAT;

        int newBigBlindPos = (bigBlindPos + seatRotation) % MAX_SEAT;
        if (newBigBlindPos < 0) newBigBlindPos += MAX_SEAT;

        // Take the blind stack and show the representation
        foreach (var item in players)
        {
            if (item.Value.seat == newSmallBlindPos)
            {
                TakeMoney(item.Value, smallBlind);
                stacks[item.Value.seat] = smallBlind;
                seats[item.Value.seat].SendMessage("SetStackAmount", smallBlind);

                seats[item.Value.seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(smallBlind, tokenPrefab);
            }
            else if (item.Value.seat == newBigBlindPos)
            {
                TakeMoney(item.Value, bigBlind);
                stacks[item.Value.seat] = bigBlind;
                seats[item.Value.seat].SendMessage("SetStackAmount", bigBlind);

                seats[item.Value.seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(bigBlind, tokenPrefab);
            }
        }

        // Both start at the big blind, so the first raise minimum is curBet + raiseByAmt = 2 × big
        // blind, for example 80 with a big blind of 40.
        curBet = bigBlind;
        raiseByAmt = bigBlind;

        // Set turn
        currentTurn = curTurn;
        // The timer is shown at the acting player's on-screen seat.
        timer.CountDownFrom(MOVE_TIME_LIMIT / 1000, players[activePlayers[currentTurn]].seat);

        if (activePlayers[currentTurn] == selfId)
        {
            MyTurn();
        }

        // Set dealer button
        dealerButton = dealerBtn;

        int newDealerPos = (dealerButton + seatRotation) % MAX_SEAT;
        if (newDealerPos < 0) newDealerPos += MAX_SEAT;

        dealerBtnObj.SetParent(dealerBtnPos[newDealerPos], false);

        DealCards();
    }

    /// <summary>
    /// Shows the local player's two hole cards on their seat.
    /// </summary>
    void Hand(int c1, int c2)
    {
        players[selfId].SetHand(c1, c2);
        seats[players[selfId].seat].SendMessage("SetCards");
    }

    /// <summary>
    /// Flips the first three community cards and slides them into a row at x = -1, 0 and 1 under
    /// the flop anchor.
    /// </summary>
    void FlopCards(int c1, int c2, int c3)
    {
        TurnCardAnim(communityCardTs[0], c1);
        TurnCardAnim(communityCardTs[1], c2);
        TurnCardAnim(communityCardTs[2], c3);

        // World position is kept so the slide starts from where the card lay on the deck.
        communityCardTs[0].SetParent(flopParent, true);
        communityCardTs[1].SetParent(flopParent, true);
        communityCardTs[2].SetParent(flopParent, true);

        for (int i = 0; i < 3; ++i)
        {
            communityCardTs[i].GetComponent<Tween>().StartTween(communityCardTs[i].localPosition, new Vector3(-1 + i * 1, 0, 0), 0.2f);
        }
    }

    /// <summary>
    /// Flips community card 3 and moves it onto the turn anchor, keeping world position so it
    /// slides from the deck.
    /// </summary>
    void TurnCard(int c1)
    {
        TurnCardAnim(communityCardTs[3], c1);

        communityCardTs[3].SetParent(turnParent, true);
        communityCardTs[3].GetComponent<Tween>().StartTween(communityCardTs[3].localPosition, Vector3.zero, 0.2f);
    }

    /// <summary>
    /// Flips community card 4 and moves it onto the river anchor in the same way.
    /// </summary>
    void RiverCard(int c1)
    {
        TurnCardAnim(communityCardTs[4], c1);

        communityCardTs[4].SetParent(riverParent, true);
        communityCardTs[4].GetComponent<Tween>().StartTween(communityCardTs[4].localPosition, Vector3.zero, 0.2f);
    }

    /// <summary>
    /// Messages that are not from the player at currentTurn are ignored. The turn stays at -1 until
    /// NextTurn.
    /// </summary>
    void Check(string who)
    {
        if (who != activePlayers[currentTurn]) return;

        timer.StopCountdown();

        currentTurn = -1;
    }

    /// <summary>
    /// newMoney is the caller's remaining hand money, so the chips put in are old minus new.
    /// Example: handMoney 500 and newMoney 460 move 40. TakeMoney also lowers totalMoney for the
    /// local player.
    /// </summary>
    void Call(string who, int newMoney, int newStack)
    {
        if (who != activePlayers[currentTurn]) return;

        int change = players[who].handMoney - newMoney;

        timer.StopCountdown();

        TakeMoney(players[who], change);
        stacks[players[who].seat] = newStack;
        seats[players[who].seat].SendMessage("SetStackAmount", newStack);

        seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(change, tokenPrefab);

        currentTurn = -1;
    }

    /// <summary>
    /// Works like Call. The raiser's new stack also becomes curBet, and newRaise becomes the
    /// increment used for the next minimum raise.
    /// </summary>
    void Raise(string who, int handMoney, int newStack, int newRaise)
    {
        if (who != activePlayers[currentTurn]) return;

        raiseByAmt = newRaise;

        int change = players[who].handMoney - handMoney;

        timer.StopCountdown();

        TakeMoney(players[who], change);
        stacks[players[who].seat] = newStack;
        seats[players[who].seat].SendMessage("SetStackAmount", newStack);
        curBet = newStack;

        seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(change, tokenPrefab);

        currentTurn = -1;
    }

    /// <summary>
    /// Hides the folder's cards and removes them from the turn list, wrapping the index to 0 past
    /// the end. Other players' folds are announced, and the turn is cleared until the server sends
    /// the next one.
    /// </summary>
    void Fold(string who)
    {
        if (who != activePlayers[currentTurn]) return;

        seats[players[who].seat].SendMessage("HideHand");

        activePlayers.Remove(who);

        if (currentTurn >= activePlayers.Count)
        {
            currentTurn = 0;
        }

        if (selfId == players[who].UniqueId)
        {
        }
        else
        {
            GameMessageManager._instance.DisplayMessage(string.Format("{0} folded their cards.", players[who].Nickname), false, 2);
        }

        timer.StopCountdown();

        currentTurn = -1;
    }

    /// <summary>
    /// Applies ';'-separated operations in order. An op starting with "0", or any op while no pot
    /// exists, inserts an empty pot at the front. "1:seat:amount" moves chips from that seat's
    /// stack into pots[0]. "2:seat:amount" returns chips from the stack to the player's hand. The
    /// pots are then laid out again.
    /// </summary>
    void PotOps(string data)
    {
        string[] ops = data.Split(new[] { ';' });
        for (int i = 0; i < ops.Length; ++i)
        {
            if (ops[i].StartsWith("0") || pots.Count == 0)
            {
                GameObject pot = Instantiate(potPrefab);
                pot.transform.SetParent(potParent, false);
                PokerPot pokerpot = pot.GetComponent<PokerPot>();
                pokerpot.SetMoney(0);

                // Inserting at index 0 makes the newest pot the one that later "1" ops in the same
                // message add to.
                pots.Insert(0, pokerpot);
            }

            if (ops[i].StartsWith("1"))
            {
                // 1:4 : 20
                var split = ops[i].Split(':');

                // The seat arrives as a server seat and is rotated before use.
                int seat = int.Parse(split[1]);
                int newSeat = (seat + seatRotation) % MAX_SEAT;
                if (newSeat < 0) newSeat += MAX_SEAT;

                int amount = int.Parse(split[2]);

                stacks[newSeat] -= amount;
                seats[newSeat].SendMessage("SetStackAmount", stacks[newSeat]);
                pots[0].AddMoney(amount, seats[newSeat].transform);

                seats[newSeat].GetComponent<PlayerSpot>().TweenTokensToPot(amount, tokenPrefab, pots[0].transform);
            }
            else if (ops[i].StartsWith("2"))
            {
                // 2:4 : 20
                var split = ops[i].Split(':');

                int seat = int.Parse(split[1]);
                int newSeat = (seat + seatRotation) % MAX_SEAT;
                if (newSeat < 0) newSeat += MAX_SEAT;

                int amount = int.Parse(split[2]);
                stacks[newSeat] -= amount;
                seats[newSeat].SendMessage("SetStackAmount", stacks[newSeat]);
                seats[newSeat].GetComponent<PlayerSpot>().TweenTokensStackToHand(amount, tokenPrefab);

                // The player is found by on-screen seat. Total money is raised only for the local
                // player, matching TakeMoney.
                string playerId = PlayerIDBySeat(newSeat);
                SetMoney(players[playerId], players[playerId].handMoney + amount);
                if (playerId == selfId)
                {
                    players[playerId].totalMoney += amount;
                }
            }
        }

        int start5 = Mathf.Max((5 - pots.Count) / 2, 0);

        // Same layout as GameStatus. The second-row loop here also stops at nine pots, the number
        // of potPos9 slots.
        for (int i = 0; i < Mathf.Min(pots.Count, 5); ++i)
        {
            if (MAX_SEAT == 5)
            {
                pots[i].transform.localPosition = potPos5[start5 + i];
            }
            else
            {
                pots[i].transform.localPosition = potPos9[start5 + i];
            }
        }

        if (MAX_SEAT == 9 && pots.Count > 5)
        {
            int start4 = (4 - (pots.Count - 5)) / 2;
            for (int i = 5; i < Mathf.Min(pots.Count, 9); ++i)
            {
                pots[i].transform.localPosition = potPos9[start4 + i];
            }
        }
    }

    /// <summary>
    /// Handles a timeout only for the player at currentTurn. That player is removed from the turn
    /// list; the local player's controls are hidden, and others' timeouts are announced.
    /// </summary>
    void Timeout(string who)
    {
        if (who != activePlayers[currentTurn]) return;

        seats[players[who].seat].SendMessage("TimeOut");

        if (who == selfId)
        {
            DisablePublicButton();
            DisableTurnButtons();
        }
        else
        {
            GameMessageManager._instance.DisplayMessage(string.Format("{0} timed out.", players[who].Nickname), true, 2);
        }

        activePlayers.Remove(who);

        timer.StopCountdown();
    }

    /// <summary>
    /// Parses ';'-separated "id,card1,card2" entries and shows those cards on each player's seat.
    /// Empty or unparseable entries are skipped.
    /// </summary>
    void HoleCards(string data)
    {
        string[] holes = data.Split(new[] { ';' });
        for (int i = 0; i < holes.Length; ++i)
        {
            if (string.IsNullOrEmpty(holes[i])) continue;

            string[] hole = holes[i].Split(',');
            string pId = hole[0];
            int c1, c2;
            if (int.TryParse(hole[1], out c1) && int.TryParse(hole[2], out c2))
            {
                players[pId].SetHand(c1, c2);
                seats[players[pId].seat].SendMessage("SetCards");
            }
        }
    }

    /// <summary>
    /// Pays pot potId to the winner, plays the tokens from that pot before it is zeroed, and moves
    /// the crown to the winner. c1-c5 are positions from 0 to 6: 0 and 1 are the winner's hole
    /// cards and 2-6 the community cards. Every card is greyed, then those positions are restored.
    /// Example: codes 0,2,3,4,5 light the winner's first hole card and the first four community
    /// cards. A c1 of -1 skips the greying.
    /// </summary>
    void PotWon(int potId, string who, int amt, int c1, int c2, int c3, int c4, int c5, string desc)
    {
        SetMoney(players[who], players[who].handMoney + amt);

        seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensFromPot(amt, tokenPrefab, pots[potId].transform);

        if (who == selfId)
        {
            players[who].totalMoney += amt;
        }
        pots[potId].SetMoney(0);

        // Show crown on the winner's seat
        for (int i = 0; i < seats.Length; ++i)
        {
            seats[i].SendMessage("HideCrown");
        }
        seats[players[who].seat].SendMessage("ShowCrown");

        // Used to grey out the cards from display
        if (c1 != -1)
        {
            // grey out community cards
            for (int i = 0; i < communityCardTs.Length; ++i)
            {
                communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, 1f);
            }
            // grey out user's card
            for (int i = 0; i < playerCardTs.Length; ++i)
            {
                playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, 1f);
            }

            // Bring the user's card back to regular color
            int seatNum = players[who].seat;
            List<int> cList = new List<int>();
            cList.Add(c1);
            cList.Add(c2);
            cList.Add(c3);
            cList.Add(c4);
            cList.Add(c5);

            if (cList.Contains(0))
            {
                playerCardTs[seatNum * 2].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
            if (cList.Contains(1))
            {
                playerCardTs[seatNum * 2 + 1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }

            // Bring back community cards
            if (cList.Contains(2))
            {
                communityCardTs[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
            if (cList.Contains(3))
            {
                communityCardTs[1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
            if (cList.Contains(4))
            {
                communityCardTs[2].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
            if (cList.Contains(5))
            {
                communityCardTs[3].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
            if (cList.Contains(6))
            {
                communityCardTs[4].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
            }
        }

        currentTurn = -1;
    }

    /// <summary>
    /// Splits pot potId evenly. Each ';' entry starts with a player id, and every listed player
    /// receives amt, with excessAmt added for excessId. Example: amt 100 and excess 10 give that
    /// player 110. All cards are greyed and every listed seat gets a crown.
    /// </summary>
    void PotDraw(int potId, int amt, string data, int excessAmt, string excessId)
    {
        Debug.Log(data);
        string[] draws = data.Split(new[] { ';' });

        for (int i = 0; i < communityCardTs.Length; ++i)
        {
            communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, 1f);
        }
        for (int i = 0; i < playerCardTs.Length; ++i)
        {
            playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(.5f, .5f, .5f, 1f);
                }

        for (int i = 0; i < draws.Length; ++i)
        {
            var split = draws[i].Split(',');
            string pId = split[0];

            int move = amt;

            if (excessId == pId)
        {
                move += excessAmt;
            }

            SetMoney(players[pId], players[pId].handMoney + move);

            seats[players[pId].seat].GetComponent<PlayerSpot>().TweenTokensFromPot(move, tokenPrefab, pots[potId].transform);
            if (pId == selfId)
            {
                players[pId].totalMoney += move;
        }
            // Show crown on the winner's seat
            seats[players[pId].seat].SendMessage("ShowCrown");
        }

        pots[potId].SetMoney(0);
        currentTurn = -1;
    }

    /// <summary>
    /// Shows a bubble on the sender's seat only when seated. The history line uses the local
    /// nickname and the sender's nickname.
    /// </summary>
    void ChatReceived(string playerId, string message)
    {
        if (players[playerId].seat != -1)
        {
            seats[players[playerId].seat].SendMessage("ShowMessage", message);
        }

        ChatManager.instance.FeedTextToChatHistory(string.Format(TextConstants.GAME_CHAT_FORMAT, players[selfId].Nickname, players[playerId].Nickname, message));
    }

    void OutOfMoney()
    {
        msgBox.Show("You are out of money!", null, MessageBoxType.NONE, true);
    }

    /// <summary>
    /// A turn of -1 means nobody is to act, so no timer or controls are started.
    /// </summary>
    void NextTurn(int curTurn)
    {
        currentTurn = curTurn;
        if (currentTurn != -1)
        {
            timer.CountDownFrom(MOVE_TIME_LIMIT / 1000, players[activePlayers[currentTurn]].seat);

            if (activePlayers[currentTurn] == selfId)
            {
                MyTurn();
            }
        }

        ShowNoticeText(string.Empty);
    }

    /// <summary>
    /// Starts a new betting round: curBet returns to 0 and every stack display is zeroed before the
    /// first actor's timer and controls start.
    /// </summary>
    void NextRound(int round, int turn)
    {
        curRound = (Round)round;
        currentTurn = turn;
        curBet = 0;     // CurBet 0 at start of new round

        for (int i = 0; i < MAX_SEAT; ++i)
        {
            seats[i].SendMessage("SetStackAmount", 0);    // 0 is initial value for stack at each round
        }

        if (currentTurn != -1)
        {
            timer.CountDownFrom(MOVE_TIME_LIMIT / 1000, players[activePlayers[currentTurn]].seat);

            if (activePlayers[currentTurn] == selfId)
            {
                MyTurn();
            }
        }

        ShowNoticeText(string.Empty);
    }


    /// <summary>
    /// Shows Check when the local stack already equals curBet and Call otherwise. Raise appears
    /// only when hand money exceeds curBet, and Fold is always available.
    /// </summary>
    void MyTurn()
    {
        if (PlayerPrefsManager.GetVibrationStatus())
            Handheld.Vibrate();

        // Make buttons active
        Debug.Log(curBet + " " + stacks[players[selfId].seat]);
        // Example: curBet 40 and a stack of 20 give diff 20, so Call is shown.
        int diff = curBet - stacks[players[selfId].seat];
        if (diff == 0)
        {
            btnCall.SetActive(false);
            btnCheck.SetActive(true);
        }
        else
        {
            btnCall.SetActive(true);
            btnCheck.SetActive(false);
        }

        if (players[selfId].handMoney > curBet)
        {
            btnRaise.SetActive(true);
        }

        btnFold.SetActive(true);
    }

    /// <summary>
    /// Hides all four move buttons. Raise is never hidden anywhere else, so this is what takes it
    /// away.
    /// </summary>
    void DisableTurnButtons()
    {
        btnCheck.SetActive(false);
        btnCall.SetActive(false);
        btnRaise.SetActive(false);
        btnFold.SetActive(false);
    }

    void DisablePublicButton()
    {

    }

    #endregion

    #region Helper functions

    /// <summary>
    /// Linear scan for the player at an on-screen seat. It returns the first match, or an empty
    /// string when the seat is empty.
    /// </summary>
    string PlayerIDBySeat(int seat)
    {
        foreach (var item in players)
        {
            if (item.Value.seat == seat)
            {
                return item.Key;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Sets hand money and updates the seat display only when the player is seated.
    /// </summary>
    void SetMoney(Player p, int amount)
    {
        p.handMoney = amount;
        if (p.seat != -1)
        {
            seats[p.seat].SendMessage("SetMoney", amount);
        }
    }

    /// <summary>
    /// Lowers hand money for any player and total money only for the local player, found by
    /// reference comparison with players[selfId].
    /// </summary>
    void TakeMoney(Player player, int amount)
    {
        player.handMoney -= amount;
        if (player == players[selfId])
        {
            player.totalMoney -= amount;
        }

        SetMoney(player, player.handMoney);
    }


    void ShowNoticeText(string msg)
    {
    }

    IEnumerator DisplayNoticeText()
    {
        yield return null;
    }

    /// <summary>
    /// Waits five seconds, then hides the loser's hand and resets their round state. If the local
    /// player lost, the winner's hand is set to -1 and shown.
    /// </summary>
    IEnumerator HideAfterSideshow(string winner, string loser)
    {
        // Wait for few seconds so they can see each others cards
        yield return new WaitForSeconds(5f);

        seats[players[loser].seat].SendMessage("HideHand");
        players[loser].NewRound();

        // If this is self, show back his card after he removed it
        if (loser == selfId)
        {
            players[winner].SetHand(-1, -1);
            seats[players[winner].seat].SendMessage("ShowHand");
        }
    }

    /// <summary>
    /// Restores full colour on cards greyed by PotWon or PotDraw, shows card backs, and returns any
    /// hole card not already on the deck. After START_WAIT_TIME minus one second (4 s), it tells
    /// every seat to become active.
    /// </summary>
    IEnumerator StartingNewRound()
    {
        for (int i = 0; i < communityCardTs.Length; ++i)
        {
            communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
        }

        for (int i = 0; i < playerCardTs.Length; ++i)
        {
            playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
        }

        for (int i = 0; i < playerCardTs.Length; ++i)
        {
            playerCardTs[i].GetComponent<SpriteRenderer>().sprite = cardBack;
            if (playerCardTs[i].parent != deck)
            {
                playerCardTs[i].SetParent(deck, true);
                playerCardTs[i].GetComponent<Tween>().StartTween(playerCardTs[i].localPosition, Vector3.zero, 0.2f);
            }
        }

        // Dividing by 1000.0f keeps the fraction, so 5000 ms gives a 4-second wait.
        yield return new WaitForSeconds(START_WAIT_TIME / 1000.0f - 1);

        foreach (var seat in seats)
        {
            seat.SendMessage("Active");
        }
    }

    /// <summary>
    /// Staggers dealing in turn order. Player i gets a first delay of 0.05·i and a second of
    /// 0.05·count + 0.05·i. Example with 3 players: player 1 uses 0.05 and 0.2.
    /// </summary>
    void DealCards()
    {
        for (int i = 0; i < activePlayers.Count; ++i)
        {
            int seatIndex = players[activePlayers[i]].seat;
            seats[seatIndex].GetComponent<PlayerSpot>().DealCards(0.05f * i, 0.05f * activePlayers.Count + 0.05f * i);
        }
    }

    /// <summary>
    /// Runs the flip as a coroutine on this component, so StopAllCoroutines in OnDisconnect also
    /// stops flips in progress.
    /// </summary>
    void TurnCardAnim(Transform card, int cardIndex, float duration = 5f)
    {
        StartCoroutine(card.GetComponent<CardUI>().TurnAndChange(CardSprites[cardIndex], duration));
    }

    /// <summary>
    /// Converts a displayed seat back to its server seat with the old rotation, applies the new
    /// rotation, and moves the seat display. Example on 5 seats: old rotation 0, new -2, seat 1
    /// gives (1 - 2) % 5 = -1, wrapped to 4.
    /// </summary>
    void UpdatePlayerSeat(int oldSeatRotation, int newSeatRotation, Player player)
    {
        // Get the actual physical seat
        int trueSeat = (player.seat - oldSeatRotation) % MAX_SEAT;

        // Get the new seat
        int newSeat = (newSeatRotation + trueSeat) % MAX_SEAT;
        if (newSeat < 0) newSeat += MAX_SEAT;

        seats[player.seat].SendMessage("LeftSeat", player);
        player.seat = newSeat;
        seats[player.seat].SendMessage("TookSeat", player);
    }

     /// <summary>
     /// Acts only while a game level is loaded. It joins the first listed room with at most
     /// MAX_SEAT users that is not the current room, and creates a new room when none qualifies.
     /// </summary>
     void OnRoomListed(RoomInfo[] rooms)
    {
        if (Application.loadedLevelName == "Game" || Application.loadedLevelName == "Game_9")
        {
            Debug.Log("Room Length: " + rooms.Length);

            for (int i = 0; i < rooms.Length; ++i)
            {
                if (rooms[i].OnlineUsers <= MAX_SEAT && rooms[i].Id != roomId)
                {
                    JoinNewRoom(rooms[i].Id);
                    return;
                }
            }

            RoomManager.CreateRoom(client, null, roomType, true, joinData, OnRoomCreated, OnRoomCrationFaied);
        }
    }

    void JoinNewRoom(string newRoomId)
    {
        Debug.Log("Joining new room : " + newRoomId);

        // The flag and the new id must be set before Disconnect, because that call ends up in
        // OnDisconnect, which decides between rejoining roomId and returning to the menu.
        switchingRoom = true;
        roomId = newRoomId;
        gameConnection.Disconnect();
        // Detaching the message handler stops the old connection from feeding this table while the
        // rejoin runs.
        gameConnection.OnMessage -= OnMessage;
    }

    /// <summary>
    /// Hides the searching panel and clears both flags so the player can try switching again.
    /// </summary>
    void OnRoomListFailed(PlayerIOError playerIOError)
    {
        uiPanel.SetActive(false);
        searchingRoom = false;
        switchingRoom = false;
    }

    void OnRoomCreated(string newRoomId)
    {
        JoinNewRoom(newRoomId);
    }

    /// <summary>
    /// Handles a failed room creation the same way as a failed room listing.
    /// </summary>
    void OnRoomCrationFaied(PlayerIOError playerIoError)
    {
        OnRoomListFailed(playerIoError);
    }

    /// <summary>
    /// Stores the new connection in the static gameConnection, which the next scene's Awake uses.
    /// It then loads the level matching this table's seat count.
    /// </summary>
    void OnRoomJoinSuccess(Connection connection)
    {
        StopAllCoroutines();

        switchingRoom = false;
        gameConnection = connection;

        if(MAX_SEAT == 5)
        {
            LevelManager.LoadLevel("Game");
        }
        else
        {
            LevelManager.LoadLevel("Game_9");
        }
    }

    /// <summary>
    /// Any failure to rejoin clears the switch flag and returns to the main menu.
    /// </summary>
    void OnRoomJoinFail(PlayerIOError playerIOError)
    {
        uiPanel.SetActive(false);
        switchingRoom = false;
        Debug.Log(playerIOError.Message);
        LevelManager.LoadLevel("MainMenu");
    }

    #endregion
}
