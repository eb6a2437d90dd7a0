/*
 * Runs the client side of a poker tournament table in Unity. It sends the local player's seat,
 * buy-in and betting actions over a PlayerIO connection, and turns each server message into
 * changes to local state and to the seat, card, token and pot visuals. OnMessage is the single
 * entry point for server events and passes each message type to its own handler. Server seat
 * numbers are shifted by seatRotation so the local player sits on the middle on-screen seat;
 * Player.seat, stacks and the seat objects all use this rotated index. activePlayers holds the ids
 * dealt into the current round and currentTurn indexes it: RoundStarted, NextTurn and NextRound
 * set it, and each move resets it to -1. The class also handles leaving the table and moving to
 * another room.
 */
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the live instance in _instance so the static sprite properties can reach the serialized
/// card sprites. Awake reads the static gameConnection and joinData fields, so both must be set
/// before this object wakes.
/// </summary>
public class Tournament : MonoBehaviour {

        /// <summary>
        /// Offset added to a server seat to get the on-screen seat index, modulo MAX_SEAT. Because
        /// it is static it keeps its value after this object is destroyed, and TookSeat passes the
        /// previous value to UpdatePlayerSeat when it changes.
        /// </summary>
        public static int seatRotation;
        /// <summary>
        /// Set from GameStatus, STARTING in StartingRound and PLAYING in RoundStarted; LeftSeat
        /// adjusts activePlayers only while the state is PLAYING.
        /// </summary>
        public enum TableState
        {
            WAITING,        //Waiting for minimum number of players
            PLAYING,        //Currently in a round, No new player can join/leave
            STARTING,       //New round is beginning in a moment
            ENDING          //Round is ending
        }
        /// <summary>
        /// Cast directly from the integer NextRound receives, so the member order must match the
        /// server's values 0 to 3.
        /// </summary>
        public enum Round
        {
            FIRST,
            FLOP,
            TURN,
            RIVER
        }

        int startWaitTime = 5000; //Time in millisecs to wait for a round to start
        int moveTimeLimit = 15000; //Time in millisecs for a move to take

        /// <summary>
        /// Awake replaces both from the room's seat count; middleSeat is where the local player is
        /// drawn once seated.
        /// </summary>
        int middleSeat = 3; //For the purpose of proper seat indexting
        int maxSeat = 9; //Max seats available 

        public static PlayerIOClient.Connection gameConnection;

        public static Client client;

        public static string roomId;
        public static string roomType;

        /// <summary>
        /// Room join settings. Awake reads the "seats" and "speed" keys, and JoinNewRoom passes the
        /// same data when changing rooms.
        /// </summary>
        public static Dictionary<string, string> joinData;

        /// <summary>
        /// Set in Awake and cleared in OnDisconnect; while it is null, CardSprites and
        /// CardBackSprite return null.
        /// </summary>
        static Tournament _instance = null;
        TableState curState;

        public Sprite[] cards;
        public Sprite cardBack;
        public GameObject tokenPrefab;
        public GameObject potPrefab;
        public Transform potParent;
        public GameObject[] seats;
        public GameObject btnCheck;
        public GameObject btnCall;
        public GameObject btnRaise;
        public GameObject btnFold;
        public GameObject btnChat;
        public GameObject btnHelp;
        public GameObject raisePanel;
        public GameObject buyInPanel;
        public GameObject uiPanel;
        public GameObject noticeTextBack;
        public Transform dealerBtnObj;
        /// <summary>
        /// One anchor per seat object, found in Awake; RoundStarted parents the dealer button to
        /// the anchor of the rotated dealer seat.
        /// </summary>
        Transform[] dealerBtnPos;
        public FadeEffect fadeEffect;
        public WinnerPanel winnerPanel;
        public PokerUI.MessageBox msgBox;
        public Animator exitPanelAnimController;
        public AnimationController dealCardAnimController;
        public Text fixedText;
        public InputField chatBox;
        public Text noticeText;
        public Countdown timer;
        public GameObject tableDetailsPanel;

        /// <summary>
        /// Every player known in the room, keyed by server id, seated or not; Player.seat holds the
        /// on-screen seat index or -1.
        /// </summary>
        Dictionary<int, Player> players = new Dictionary<int, Player>();
        /// <summary>
        /// Ids dealt into the current round, in the order RoundStarted received them. currentTurn
        /// indexes this list, so any removal must keep the index on the same player.
        /// </summary>
        List<int> activePlayers = new List<int>();
        /// <summary>
        /// Stays -1 until Welcome gives the local player's id; other handlers compare against it to
        /// tell own actions from others'.
        /// </summary>
        int selfId = -1;
        /// <summary>
        /// Chips each on-screen seat has put in front of it during the current betting round,
        /// indexed by rotated seat; MyTurn and BtnRaise compare it with curBet.
        /// </summary>
        int[] stacks;

        /// <summary>
        /// PotOps inserts new pots at index 0, so index 0 is always the newest pot and the one that
        /// receives collected chips.
        /// </summary>
        List<PokerPot> pots = new List<PokerPot>();
        int dealerButton = -1;

        //Game Stuff
        int currentTurn = -1;

        /// <summary>
        /// Defaults that hold until Welcome derives all of them from the server's big blind.
        /// </summary>
        int minBuyIn = 400;
        int maxBuyIn = 2000;
        int smallBlind = 20;
        int bigBlind = 40;
        /// <summary>
        /// Highest bet to match this betting round: the big blind in RoundStarted, 0 in NextRound,
        /// the raiser's new stack in Raise.
        /// </summary>
        int curBet = 4;

        /// <summary>
        /// Server seat number chosen in BtnTakeSeat and sent with the buy-in by BtnBuyIn.
        /// </summary>
        int seatForBuyIn = -1;

        Round curRound;

        bool isExitPanelOpen = false;
        /// <summary>
        /// True from JoinNewRoom until a join succeeds, so OnDisconnect stays in the scene instead
        /// of returning to the main menu.
        /// </summary>
        bool switchingRoom = false;
        
        bool tableDetailsShown = false;

        //Transforms
        Transform deck;
        Transform flopParent;
        Transform turnParent;
        Transform riverParent;
        /// <summary>
        /// The five shared card objects, Card1 to Card5 under the deck, reused every round.
        /// </summary>
        Transform[] communityCardTs;
        /// <summary>
        /// Two hole-card objects per seat: seat n uses entries 2n and 2n+1, which PotWon relies on
        /// to light the winner's cards.
        /// </summary>
        public Transform[] playerCardTs;
        /// <summary>
        /// Pot slots: the first five form an upper row at y 0.1, the last four a lower row at y
        /// -0.2; PotOps picks centered runs from them.
        /// </summary>
        Vector3[] potPos9 = new Vector3[] { new Vector3(-3.6f, 0.1f, -1f), new Vector3(-1.8f, 0.1f, -1f), new Vector3(0f, 0.1f, -1f), new Vector3(1.8f, 0.1f, -1f), new Vector3(3.6f, 0.1f, -1f), new Vector3(-2.4f, -0.2f, -1f), new Vector3(-1.2f, -0.2f, -1f), new Vector3(1.2f, -0.2f, -1f), new Vector3(2.4f, -0.2f, -1f) };

        public int START_WAIT_TIME
        {
            get
            {
                return startWaitTime;
            }
        }
        public int MOVE_TIME_LIMIT
        {
            get
            {
                return moveTimeLimit;
            }
        }
        public int MIDDLE_SEAT_NUMBER
        {
            get
            {
                return middleSeat;
            }
        }
        public int MAX_SEAT
        {
            get
            {
                return maxSeat;
            }
        }
        /// <summary>
        /// Static so card objects can reach the sprites without a reference to this object;
        /// TurnCardAnim indexes it with the server's card number.
        /// </summary>
        public static Sprite[] CardSprites
        {
            get
            {
                return _instance ? _instance.cards : null;
            }
        }

        public static Sprite CardBackSprite
        {
            get
            {
                return _instance ? _instance.cardBack : null;
            }
        }

        public Transform Deck
        {
            get
            {
                return deck;
            }
        }

        /// <summary>
        /// Reads the room settings first, so stacks is sized by the room's seat count rather than
        /// the default of 9.
        /// </summary>
        void Awake()
        {
            _instance = this;
            client = Constants.client;
            fadeEffect.FadeOut();
            maxSeat = int.Parse(joinData["seats"]); //Setting seat according to room
            // For 9 seats, 9/2f is 4.5 and the floor is 4; for 6 seats it is 3.
            middleSeat = Mathf.FloorToInt((maxSeat / 2f));
            // Speed "0" gives a 15-second turn and any other value 30; the countdown display is
            // set to the same length in seconds.
            if (joinData["speed"] == "0") //Normal
            {
                moveTimeLimit = 15000; //15 secs total
                timer.TotalTime = 15;
            }
            else
            {
                moveTimeLimit = 30000; //30 secs
                timer.TotalTime = 30;
            }

            // Handlers are attached before "Ready" is sent, so any reply to it reaches OnMessage.
            gameConnection.AddOnDisconnect(OnDisconnect);
            gameConnection.AddOnMessage(OnMessage);
            gameConnection.Send("Ready", PlayerProfile.UniqueId); //Send autherization message with uniqueID
            stacks = new int[MAX_SEAT];
            dealerBtnPos = new Transform[seats.Length];
            for (int i = 0; i < seats.Length; i++)
            {
                dealerBtnPos[i] = seats[i].transform.FindChild("DealerBtnPos");
            }
        }

        /// <summary>
        /// Runs after Awake, so MAX_SEAT already matches the room, and the seats array must hold at
        /// least that many objects. Every hole-card object is moved under the deck at its origin,
        /// so all cards start stacked on the deck.
        /// </summary>
        void Start()
        {
            // PlayerSpot receives the sprites through static fields, which only works while
            // _instance is set.
            PlayerSpot.cardBackSprite = CardBackSprite;
            PlayerSpot.cardSprites = CardSprites;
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
            playerCardTs = new Transform[MAX_SEAT * 2];
            for (int i = 0; i < MAX_SEAT; i++)
            {
                playerCardTs[i * 2] = seats[i].transform.FindChild("Hand/Card1");
                playerCardTs[i * 2 + 1] = seats[i].transform.FindChild("Hand/Card2");
                playerCardTs[i * 2].SetParent(deck, false);
                playerCardTs[i * 2 + 1].SetParent(deck, false);
                playerCardTs[i * 2].localPosition = Vector3.zero;
                playerCardTs[i * 2 + 1].localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Detaches the message handler before disconnecting, so no further server messages reach
        /// this destroyed object.
        /// </summary>
        void OnDestroy()
        {
            gameConnection.OnMessage -= OnMessage;
            gameConnection.Disconnect();
        }

        /// <summary>
        /// Converts the tapped on-screen seat back to a server seat by undoing seatRotation, then
        /// fills the buy-in panel's labels and slider from minBuyIn and maxBuyIn.
        /// </summary>
        void BtnTakeSeat(string seat)
        {
            // If parsing fails, seatForBuyIn is 0 and the buy-in panel still opens, aimed at
            // the server seat behind on-screen seat 0.
            if (!int.TryParse(seat, out seatForBuyIn))
            {
                Debug.LogError("Seat number is not int : " + seat);
            }
            // Example with 9 seats and seatRotation -3: on-screen seat 4 gives (4+3)%9 = 7. C# %
            // keeps the sign of the left operand, so a negative result is raised by MAX_SEAT.
            seatForBuyIn = (seatForBuyIn - seatRotation) % MAX_SEAT;
            if (seatForBuyIn < 0)
            {
                seatForBuyIn += MAX_SEAT;
            }
            buyInPanel.transform.FindChild("Details/Min").GetComponent<Text>().text = minBuyIn.ToString();
            buyInPanel.transform.FindChild("Details/Max").GetComponent<Text>().text = maxBuyIn.ToString();
            Slider slider = buyInPanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
            slider.minValue = minBuyIn;
            slider.maxValue = maxBuyIn;
            buyInPanel.SendMessage("Show");
            Debug.Log("Show buyInPanel");
        }

        /// <summary>
        /// Sends the chosen server seat and the slider amount, floored to whole chips, and blocks
        /// every seat from taking taps. What happens next depends on the reply: TookSeat places the
        /// player, while SeatTaken and InvalidBuyIn reopen the seats.
        /// </summary>
        public void BtnBuyIn()
        {
            Slider slider = buyInPanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
            int money = Mathf.FloorToInt(slider.value);
            gameConnection.Send("TakeSeat", seatForBuyIn, money);
            foreach (GameObject go in seats)
            {
                go.SendMessage("DisableSit");
            }
            buyInPanel.SendMessage("Hide");
        }

        /// <summary>
        /// Acts only when the tracked turn belongs to the local player. Local state changes only
        /// when the matching "Check" message arrives in OnMessage; the same holds for Call and
        /// Fold.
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

        public void BtnRaise()
        {
            if (activePlayers[currentTurn] == selfId)
            {
                // The first press opens the raise panel and sets its slider limits; pressing again
                // while it is shown sends the slider value.
                if (raisePanel.transform.localScale.x == 0)
                {
                    raisePanel.SendMessage("Show");
                    int max = curBet + players[selfId].handMoney; //max = my max stack + the amount I already put
                    max = Mathf.Min(max, stacks[players[selfId].seat] + players[selfId].handMoney); //My max stack
                    // Example: curBet 40, bigBlind 40, own stack 20 and handMoney 380 give min 80
                    // and max min(420, 400) = 400, which is everything the player has in the
                    // round.
                    int min = curBet + bigBlind;
					Debug.Log(min + " " + max);
                    raisePanel.transform.FindChild("Details/Min").GetComponent<Text>().text = min.ToString();
                    raisePanel.transform.FindChild("Details/Max").GetComponent<Text>().text = max.ToString();
                    Slider slider = raisePanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
                    slider.minValue = min;
                    slider.maxValue = max;
                }
                else
                {
                    Slider slider = raisePanel.transform.FindChild("Details/Slider").GetComponent<Slider>();
                    int money = Mathf.FloorToInt(slider.value);
                    gameConnection.Send("Raise", money);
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
        /// Hides the action buttons at once and asks the server to free the seat; the seat visuals
        /// change only when LeftSeat arrives.
        /// </summary>
        void BtnStandUp()
        {
            DisablePublicButton();
            DisableTurnButtons();
            gameConnection.Send("LeaveSeat");
        }

        /// <summary>
        /// On YES, the local player's totalMoney is stored in PlayerProfile.coinsChange before
        /// disconnecting. No scene is loaded here, so leaving depends on OnDisconnect running with
        /// switchingRoom false.
        /// </summary>
        void BtnLobby()
        {
            msgBox.Show("Are you sure?", delegate (PokerUI.MessageBoxResult res) {
            switch (res)
            {
                case PokerUI.MessageBoxResult.YES:
                    {
                        PlayerProfile.coinsChange = players[selfId].totalMoney;
                        gameConnection.Disconnect();
                        break;
                    }
                case PokerUI.MessageBoxResult.NO:
                    {
                        break;
                    }
            }
        }, PokerUI.MessageBoxType.YESNO, true);
        }

        /// <summary>
        /// Empty input sends nothing. Otherwise the text goes to the server and the box is cleared;
        /// it appears on screen only through ChatReceived when a "Chat" message comes in.
        /// </summary>
        void BtnChat()
        {
            Debug.Log("BtnChat");
            if (string.IsNullOrEmpty(chatBox.text))
            {
                return;
            }
            gameConnection.Send("Chat", chatBox.text);
            chatBox.text = string.Empty;
        }

        /// <summary>
        /// Toggles the exit panel; isExitPanelOpen records which of the two clips played last.
        /// </summary>
        void BtnBack()
        {
            if (!isExitPanelOpen)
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

        void BtnSwitch()
        {
        }

        /// <summary>
        /// Reads each argument by position with GetInt or GetString, so the order here must match
        /// what the server sends for that type. Types with no case are logged and otherwise
        /// ignored.
        /// </summary>
        void OnMessage(object sender, Message msg)
        {
            Debug.Log(msg.Type);
            switch (msg.Type)
            {
                case "UserJoined":
                    {
                        UserJoined(msg.GetInt(0), msg.GetString(1));
                        break;
                    }
                case "Welcome":
                    {
                        Welcome(msg.GetInt(0), msg.GetString(1), msg.GetInt(2));
                        break;
                    }
                case "GameStatus":
                    {
                        GameStatus(msg);
                        break;
                    }
                case "TookSeat":
                    {
                        TookSeat(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                        break;
                    }
                case "SeatTaken":
                    {
                        SeatTaken();
                        break;
                    }
                case "InvalidBuyIn":
                    {
                        InvalidBuyIn();
                        break;
                    }
                case "LeftSeat":
                    {
                        LeftSeat(msg.GetInt(0));
                        break;
                    }
                case "UserLeft":
                    {
                        UserLeft(msg.GetInt(0));
                        break;
                    }
                case "StartingRound":
                    {
                        StartingRound(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                        break;
                    }
                case "BlindIncreased":
                    {
                        BlindIncreased(msg.GetInt(0));
                        break;
                    }
                case "StopRoundStart":
                    {
                        StopRoundStart();
                        break;
                    }
                case "RoundStarted":
                    {
                        RoundStarted(msg.GetString(0), msg.GetInt(1), msg.GetInt(2), msg.GetInt(3), msg.GetInt(4));
                        break;
                    }
                case "Hand":
                    {
                        Hand(msg.GetInt(0), msg.GetInt(1));
                        break;
                    }
                case "FlopCards":
                    {
                        FlopCards(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                        break;
                    }
                case "TurnCard":
                    {
                        TurnCard(msg.GetInt(0));
                        break;
                    }
                case "RiverCard":
                    {
                        RiverCard(msg.GetInt(0));
                        break;
                    }
                case "Check":
                    {
                        Check(msg.GetInt(0));
                        break;
                    }
                case "Call":
                    {
                        Call(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                        break;
                    }
                case "Raise":
                    {
                        Raise(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2));
                        break;
                    }
                case "Fold":
                    {
                        Fold(msg.GetInt(0));
                        break;
                    }
                case "PotOps":
                    {
                        PotOps(msg.GetString(0));
                        break;
                    }
                case "Timeout":
                    {
                        Timeout(msg.GetInt(0));
                        break;
                    }
                case "NextTurn":
                    {
                        NextTurn(msg.GetInt(0));
                        break;
                    }
                case "NextRound":
                    {
                        NextRound(msg.GetInt(0), msg.GetInt(1));
                        break;
                    }
                case "HoleCards":
                    {
                        HoleCards(msg.GetString(0));
                        break;
                    }
                case "PotWon":
                    {
                        // The running turn timer is hidden before a pot is paid out, for both
                        // PotWon and PotDraw.
                        timer.HideAnyActiveTimer();
                        PotWon(msg.GetInt(0), msg.GetInt(1), msg.GetInt(2), msg.GetInt(3), msg.GetInt(4), msg.GetInt(5), msg.GetInt(6), msg.GetInt(7), msg.GetString(8));
                        break;
                    }
                case "PotDraw":
                    {
                        timer.HideAnyActiveTimer();
                        PotDraw(msg.GetInt(0), msg.GetInt(1), msg.GetString(2), msg.GetInt(3), msg.GetInt(4));
                        break;
                    }
                case "Chat":
                    {
                        ChatReceived(msg.GetInt(0), msg.GetString(1));
                        break;
                    }
                case "OutOfMoney":
                    {
                        OutOfMoney();
                        break;
                    }
                    // Matched as an exact string, space included.
                    case "Tournament Over":
                    {
                        TounamentOver(msg.GetInt(0) , msg.GetInt(1));
                        break;
                    }
                default:
                    {
                        Debug.Log("Unhandled message : " + msg.Type);
                        break;
                    }
            }
        }

        /// <summary>
        /// Clearing _instance makes the static sprite properties return null, and stopping
        /// coroutines ends StartingNewRound and any card flips. During a room switch the scene is
        /// left alone, because OnRoomJoinSuccess loads it.
        /// </summary>
        void OnDisconnect(object sender, string reason)
        {
            Debug.Log("Disconnected : " + reason);
            _instance = null;
            StopAllCoroutines();
            if (!switchingRoom)
            {
                fadeEffect.FadeIn(delegate ()
                {
                    LevelManager.LoadLevel("MainMenu");
                }, null, 0.8f);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the id is already present, so each id can join only once while
        /// it is in the list.
        /// </summary>
        void UserJoined(int pId, string nick)
        {
            Player newPlayer = new Player(pId, nick);
            players.Add(pId, newPlayer);
        }

        /// <summary>
        /// Example: bigBlind 40 gives a small blind of 20, a minimum buy-in of 400 and a maximum of
        /// 8000. The local player's id is stored in selfId.
        /// </summary>
        void Welcome(int pId, string nick, int bigBlind)
        {
            this.bigBlind = bigBlind;
            smallBlind = this.bigBlind / 2;
            minBuyIn = this.bigBlind * 10;
            maxBuyIn = minBuyIn * 20;
            Player newPlayer = new Player(pId, nick, PlayerProfile.Nickname);
            players.Add(pId, newPlayer);
            selfId = pId;
            fixedText.text = string.Format("Blinds - {0}/{1}\n\nMin amount to play - {2}", Constants.CurrencyString(smallBlind), Constants.CurrencyString(this.bigBlind), Constants.CurrencyString(minBuyIn));
            tableDetailsPanel.SendMessage("ShowTableDetails");
        }

        /// <summary>
        /// Argument 0 is a comma-separated list of "id:nick:seat:stake" entries and argument 1 is
        /// the table state. Empty entries, and entries whose id, seat or stake do not parse, are
        /// skipped. Known ids keep their Player object, and seated players are placed through
        /// TookSeat so the seat rotation applies to them too.
        /// </summary>
        void GameStatus(Message msg)
        {
            curState = (TableState)msg.GetInt(1);
            string playerStr = msg.GetString(0);
            string[] playerArr = playerStr.Split(',');
            for (int i = 0; i < playerArr.Length; i++)
            {
                if (!string.IsNullOrEmpty(playerArr[i]))
                {
                    string[] pData = playerArr[i].Split(':');
                    int id, seat, curStake;
                    if (int.TryParse(pData[0], out id) && int.TryParse(pData[2], out seat) && int.TryParse(pData[3], out curStake))
                    {
                        Player p;
                        if (!players.ContainsKey(id))
                        {
                            p = new Player(id, pData[1], seat);
                            players.Add(id, p);
                        }
                        else
                        {
                            p = players[id];
                        }
                        if (seat != -1)
                        {
                            TookSeat(id, seat, curStake);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The seat arrives as a server seat. The first time the local player sits, seatRotation is
        /// recomputed to put them at MIDDLE_SEAT_NUMBER and every other seated player is moved to
        /// match. Example with 9 seats: sitting at server seat 7 gives a rotation of 4-7 = -3, and
        /// another player at server seat 1 becomes (1-3)%9 = -2, plus 9 = 7.
        /// </summary>
        void TookSeat(int pId, int seat, int buyIn)
        {
            // Tested before the seat is assigned below, so the rotation changes only when the
            // local player sits down from standing.
            if (pId == selfId && players[selfId].seat == -1)
            {
                int oldSeatRot = seatRotation;
                seatRotation = MIDDLE_SEAT_NUMBER - seat;
                foreach (KeyValuePair<int, Player> kvp in players)
                {
                    if (kvp.Value.Id != selfId && kvp.Value.seat != -1)
                    {
                        UpdatePlayerSeat(oldSeatRot, seatRotation, kvp.Value);
                    }
                }
            }
            int pSeat = (seat + seatRotation) % MAX_SEAT;
            if (pSeat < 0)
            {
                pSeat += MAX_SEAT;
            }
            // From here on Player.seat holds the on-screen index, not the server seat.
            players[pId].seat = pSeat;
            seats[pSeat].SendMessage("TookSeat", players[pId]);
            // buyIn becomes the player's handMoney and is shown at the seat.
            SetMoney(players[pId], buyIn);
        }

        /// <summary>
        /// Sends every seat object the messages that reopen it for sitting, undoing the DisableSit
        /// sent by BtnBuyIn, so the local player can choose again.
        /// </summary>
        void SeatTaken()
        {
            foreach (GameObject seat in seats)
            {
                seat.SendMessage("EnableEmptyMsg");
                seat.SendMessage("OpenForSit");
            }
        }

        /// <summary>
        /// Same reopening of all seats as SeatTaken, after a buy-in the server rejected.
        /// </summary>
        void InvalidBuyIn()
        {
            foreach (GameObject seat in seats)
            {
                seat.SendMessage("EnableEmptyMsg");
                seat.SendMessage("OpenForSit");
            }
        }

        void LeftSeat(int pId)
        {
            if (players.ContainsKey(pId))
            {
                // Only other players are announced; with fewer than two players in the round, the
                // "Waiting for players" message is kept on screen.
                if (pId != selfId)
                {
                    if (activePlayers.Count < 2)
                    {
                        GameMessageManager._instance.ShowDualMessage(string.Format("{0} left the seat", players[pId].Nickname), "Waiting for players", false);
                    }
                    else
                    {
                        GameMessageManager._instance.DisplayMessage(string.Format("{0} left the seat", players[pId].Nickname), true, 2f);
                    }                    
                }

                int seat = players[pId].seat;
                seats[seat].SendMessage("LeftSeat", players[pId]);
                // The freed seat is offered for sitting only while the local player has no seat.
                if (players[selfId].seat == -1)
                {
                    seats[seat].SendMessage("OpenForSit");
                }
                players[pId].seat = -1;
                // During play the leaver is removed from activePlayers while currentTurn stays on
                // the same player. Example: list [5,8,9] with currentTurn 2 (id 9) and id 5
                // leaving: currentTurn drops to 1 and the list becomes [8,9], still pointing at 9.
                // If the acting player leaves, the index is unchanged and now names the next
                // player, wrapping to 0 past the end.
                if (curState == TableState.PLAYING)
                {
                    // Captured before the removal, because afterwards the same index may name a
                    // different player.
                    int activePlayerIdBeforeDeletion = (currentTurn == -1) ? -1 : activePlayers[currentTurn];
                    int playerTurn = activePlayers.IndexOf(pId);
                    if (playerTurn != -1)
                    {
                        if (currentTurn > playerTurn)
                        {
                            currentTurn--;
                        }
                        activePlayers.RemoveAt(playerTurn);
                        if (currentTurn >= activePlayers.Count)
                        {
                            currentTurn = 0;
                        }
                        // With fewer than two players left the turn timer stops, and if it was the
                        // local player's turn their buttons are hidden.
                        if (activePlayers.Count < 2)
                        {
                            timer.StopCountdown();
                            if (activePlayerIdBeforeDeletion == selfId)
                            {
                                DisablePublicButton();
                                DisableTurnButtons();
                            }
                        }
                    }
                }
            }
            // When the local player stands, every seat is opened to sit again.
            if (pId == selfId)
            {
                foreach (GameObject seat in seats)
                {
                    seat.SendMessage("EnableEmptyMsg");
                    seat.SendMessage("OpenForSit");
                }
            }
        }

        /// <summary>
        /// Drops the player from the room list; Dictionary.Remove does nothing for an unknown id.
        /// </summary>
        void UserLeft(int pId)
        {
            players.Remove(pId);
        }

        /// <summary>
        /// Switches to STARTING, empties activePlayers before RoundStarted refills it, starts the
        /// pre-round countdown and pulls every hole and community card back onto the deck face
        /// down.
        /// </summary>
        void StartingRound(int sCurStake, int sMaxStake, int sMaxPot)
        {
			GameMessageManager._instance.DisplayMessage("Starting round...", false, 2f);
            curState = TableState.STARTING;
            activePlayers.Clear();
            // Integer division: 5000 ms gives a 5-second countdown.
            timer.CountDownFrom(START_WAIT_TIME / 1000);

            StartCoroutine(StartingNewRound());
            for (int i = 0; i < seats.Length; i++)
            {
                seats[i].SendMessage("HideCrown");
            }
            //Put away any leftover deal card icons
            for (int i = 0; i < playerCardTs.Length; i++)
            {
                playerCardTs[i].SetParent(deck, false);
                playerCardTs[i].GetComponent<Tween>().StartTween(playerCardTs[i].localPosition, Vector3.zero, 0.2f);
                playerCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
            }
            for (int i = 0; i < communityCardTs.Length; i++)
            {
                communityCardTs[i].SetParent(deck, false);
                communityCardTs[i].GetComponent<Tween>().StartTween(communityCardTs[i].localPosition, Vector3.zero, 0.2f);
                communityCardTs[i].GetComponent<CardUI>().ChangeSprite(cardBack);
            }
            // The table details panel opens on the first round start only for this object's
            // lifetime.
            if (!tableDetailsShown)
            {
                tableDetailsPanel.SendMessage("ShowTableDetails");
                tableDetailsShown = true;
            }
        }

        /// <summary>
        /// Same derivation as Welcome, but maxBuyIn keeps its earlier value and the amounts are
        /// written as plain numbers rather than through Constants.CurrencyString. Example: bigBlind
        /// 80 gives blinds 40/80 and a minimum of 800.
        /// </summary>
        void BlindIncreased(int bigBlind)
        {
            this.bigBlind = bigBlind;
            smallBlind = bigBlind / 2;
            minBuyIn = bigBlind * 10;
            fixedText.text = string.Format("Blinds - {0}/{1}\n\nMin amount to play - {2}", smallBlind, this.bigBlind, minBuyIn);
            tableDetailsPanel.SendMessage("ShowTableDetails");
        }

        /// <summary>
        /// Cancels the start countdown and shows the waiting message.
        /// </summary>
        void StopRoundStart()
        {
            GameMessageManager._instance.ShowDualMessage("Not enough players to start round!", "Waiting for players", false);
            timer.StopCountdown();
            DisablePublicButton();
        }

        /// <summary>
        /// playerData is a comma-separated id list whose order becomes activePlayers, and curTurn
        /// is an index into that list. Blind and dealer positions arrive as server seats and are
        /// rotated the same way as in TookSeat. Each active seat's displayed bet is reset to 0
        /// before the blinds are posted.
        /// </summary>
        void RoundStarted(string playerData, int dealerBtn, int curTurn, int smallBlindPos, int bigBlindPos)
        {
			GameMessageManager._instance.DisplayMessage("Collecting blinds.", true, 2f);
            curState = TableState.PLAYING;
            string[] plyrArr = playerData.Split(',');
            for (int i = 0; i < plyrArr.Length; i++)
            {
                int pId;
                // Entries that do not parse as ids, such as an empty one after a trailing comma,
                // are skipped.
                if (int.TryParse(plyrArr[i], out pId))
                {
                    activePlayers.Add(pId);
                    players[pId].NewRound();
                    seats[players[pId].seat].SendMessage("SetStackAmount", 0);
                }
            }
            int smallSeat = (smallBlindPos + seatRotation) % MAX_SEAT;
            if (smallSeat < 0)
            {
                smallSeat += MAX_SEAT;
            }
            int bigSeat = (bigBlindPos + seatRotation) % MAX_SEAT;
            if (bigSeat < 0)
            {
                bigSeat += MAX_SEAT;
            }
            // Each blind is taken from hand money, recorded in stacks for that seat and animated
            // as tokens moving from hand to stack.
            foreach (KeyValuePair<int, Player> kvp in players)
            {
                if (kvp.Value.seat == smallSeat)
                {
                    TakeMoney(kvp.Value, smallBlind);
                    stacks[kvp.Value.seat] = smallBlind;
                    seats[kvp.Value.seat].SendMessage("SetStackAmount", smallBlind);
                    seats[kvp.Value.seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(smallBlind, tokenPrefab);
                }
                else if (kvp.Value.seat == bigSeat)
                {
                    TakeMoney(kvp.Value, bigBlind);
                    stacks[kvp.Value.seat] = bigBlind;
                    seats[kvp.Value.seat].SendMessage("SetStackAmount", bigBlind);
                    seats[kvp.Value.seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(bigBlind, tokenPrefab);
                }
            }
            // The big blind becomes the amount to match, which MyTurn compares with each seat's
            // stack.
            curBet = bigBlind;

            currentTurn = curTurn;
            // The countdown is shown on the acting player's on-screen seat.
            timer.CountDownFrom(MOVE_TIME_LIMIT / 1000, players[activePlayers[currentTurn]].seat);
            if (activePlayers[currentTurn] == selfId)
            {
                MyTurn();
            }

            dealerButton = dealerBtn;
            int dpos = (dealerButton + seatRotation) % MAX_SEAT;
            if (dpos < 0)
            {
                dpos += MAX_SEAT;
            }
            dealerBtnObj.SetParent(dealerBtnPos[dpos], false);
            DealCards();
        }

        /// <summary>
        /// The local player's two hole cards, given as server card numbers that index CardSprites.
        /// </summary>
        void Hand(int c1, int c2)
        {
            players[selfId].SetHand(c1, c2);
            seats[players[selfId].seat].SendMessage("SetCards");
        }

        /// <summary>
        /// Each card flips to its face, then moves under the flop parent while keeping its world
        /// position, and tweens to x -1, 0 and 1 there.
        /// </summary>
        void FlopCards(int c1, int c2, int c3)
        {
            TurnCardAnim(communityCardTs[0], c1);
            TurnCardAnim(communityCardTs[1], c2);
            TurnCardAnim(communityCardTs[2], c3);
            //Put into respective parents to move with corresponding round of tokens
            communityCardTs[0].SetParent(flopParent, true);
            communityCardTs[1].SetParent(flopParent, true);
            communityCardTs[2].SetParent(flopParent, true);
            for (int i = 0; i < 3; i++)
            {
                communityCardTs[i].GetComponent<Tween>().StartTween(communityCardTs[i].localPosition, new Vector3(-1 + (i * 1), 0, 0), 0.2f);
            }
        }

        /// <summary>
        /// Same steps as FlopCards for a single card, centered under the turn parent; RiverCard
        /// does the same with the river parent.
        /// </summary>
        void TurnCard(int c1)
        {
            TurnCardAnim(communityCardTs[3], c1);
            //Put into respective parent to move with all other turn game tokens
            communityCardTs[3].SetParent(turnParent, true);
            communityCardTs[3].GetComponent<Tween>().StartTween(communityCardTs[3].localPosition, Vector3.zero, 0.2f);
        }

        void RiverCard(int c1)
        {
            TurnCardAnim(communityCardTs[4], c1);
            //Put into respective parent to move with all other river game tokens
            communityCardTs[4].SetParent(riverParent, true);
            communityCardTs[4].GetComponent<Tween>().StartTween(communityCardTs[4].localPosition, Vector3.zero, 0.2f);
        }

        /// <summary>
        /// Ignores a move from anyone but the tracked turn holder. currentTurn becomes -1 until
        /// NextTurn or NextRound names the next player.
        /// </summary>
        void Check(int who)
        {
            if (who != activePlayers[currentTurn])
            {
                return;
            }
            timer.StopCountdown();
            currentTurn = -1;
        }

        /// <summary>
        /// newMoney is the caller's hand money after the call, so diff is the amount moved to their
        /// stack; for example, 300 in hand and newMoney 260 gives 40. newStack is their total bet
        /// this round.
        /// </summary>
        void Call(int who, int newMoney, int newStack)
        {
            if (who != activePlayers[currentTurn])
            {
                return;
            }
            int diff = (players[who].handMoney - newMoney);
            timer.StopCountdown();
            TakeMoney(players[who], diff);
            stacks[players[who].seat] = newStack;
            seats[players[who].seat].SendMessage("SetStackAmount", newStack);
            seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(diff, tokenPrefab);
            currentTurn = -1;
        }

        /// <summary>
        /// Same bookkeeping as Call, except that curBet becomes the raiser's new stack, which every
        /// other player must now match.
        /// </summary>
        void Raise(int who, int handMoney, int newStack)
        {
            if (who != activePlayers[currentTurn])
            {
                return;
            }
            timer.StopCountdown();
            int diff = (players[who].handMoney - handMoney);
            TakeMoney(players[who], diff);
            stacks[players[who].seat] = newStack;
            seats[players[who].seat].SendMessage("SetStackAmount", newStack);
            curBet = newStack;
            seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensHandToStack(diff, tokenPrefab);
            currentTurn = -1;
        }

        /// <summary>
        /// Hides the folder's cards and removes them from activePlayers; the index that NextTurn
        /// sets later is applied to this shortened list.
        /// </summary>
        void Fold(int who)
        {
            if (who != activePlayers[currentTurn])
            {
                return;
            }
            seats[players[who].seat].SendMessage("HideHand");
            activePlayers.Remove(who);
            if (currentTurn >= activePlayers.Count)
            {
                currentTurn = 0;
            }
            if (selfId != players[who].Id)
            {
				GameMessageManager._instance.DisplayMessage(string.Format("{0} folded their cards.", players[who].Nickname), false, 2f);
            }
            timer.StopCountdown();
            currentTurn = -1;
        }

        /// <summary>
        /// data is a ';'-separated list whose order matters. An entry starting with 0 opens a new
        /// pot at index 0, "1:seat:amount" moves that seat's bet into pots[0], and "2:seat:amount"
        /// returns chips from the bet stack to the player's hand. Seats are server seats and are
        /// rotated. A pot is also created when none exist, so the first collect always has a pot to
        /// go into.
        /// </summary>
        void PotOps(string data)
        {
            string[] ops = data.Split(';');
            //Operations are dependent on sequence
            for (int i = 0; i < ops.Length; i++)
            {
                if (ops[i].StartsWith("0") || this.pots.Count == 0)
                {
                    GameObject pot = Instantiate<GameObject>(potPrefab);
                    pot.transform.SetParent(potParent, false);
                    PokerPot pp = pot.GetComponent<PokerPot>();
                    pp.SetMoney(0);
                    this.pots.Insert(0, pp);
                }
                if (ops[i].StartsWith("1")) //Collect tokens
                {
                    string[] collectArr = ops[i].Split(':');
                    int seatId = int.Parse(collectArr[1]);
                    int seatIndex = (seatId + seatRotation) % MAX_SEAT;
                    if (seatIndex < 0)
                    {
                        seatIndex += MAX_SEAT;
                    }
                    int collAmt = int.Parse(collectArr[2]);
                    // The bet stack shrinks by what was collected, so stacks keeps showing what is
                    // still in front of each seat.
                    stacks[seatIndex] -= collAmt;
                    seats[seatIndex].SendMessage("SetStackAmount", stacks[seatIndex]);
                    //Add to existing pot for now, as this has to be done after adding filled pot avove
                    this.pots[0].AddMoney(collAmt, seats[seatIndex].transform);
                    seats[seatIndex].GetComponent<PlayerSpot>().TweenTokensToPot(collAmt, tokenPrefab, this.pots[0].transform);
                }
                else if (ops[i].StartsWith("2")) //Return tokens
                {
                    string[] returnArr = ops[i].Split(':');
                    int seatId = int.Parse(returnArr[1]);
                    int seatIndex = (seatId + seatRotation) % MAX_SEAT;
                    if (seatIndex < 0)
                    {
                        seatIndex += MAX_SEAT;
                    }
                    int returnAmt = int.Parse(returnArr[2]);
                    stacks[seatIndex] -= returnAmt;
                    seats[seatIndex].SendMessage("SetStackAmount", stacks[seatIndex]);
                    seats[seatIndex].GetComponent<PlayerSpot>().TweenTokensStackToHand(returnAmt, tokenPrefab);
                    // The player is found by on-screen seat. Returned chips go back into hand
                    // money, and for the local player also into totalMoney.
                    int pId = PlayerIDBySeat(seatIndex);
                    SetMoney(players[pId], (players[pId].handMoney + returnAmt));
                    if (pId == selfId)
                    {
                        players[pId].totalMoney += returnAmt;
                    }
                }
            }

            // Up to five pots are centered in the upper row. Example with 3 pots: startCell is
            // (5-3)/2 = 1, so they take slots 1 to 3 at x -1.8, 0 and 1.8.
            int startCell = Mathf.Max((5 - this.pots.Count) / 2, 0);
            for (int i = 0; i < Mathf.Min(this.pots.Count, 5); i++)
            {
                this.pots[i].transform.localPosition = potPos9[startCell + i];
            }
            // On a 9-seat table, pots six to nine go to the lower row. With 7 pots, startCell is
            // (4-2)/2 = 1, so pots 5 and 6 take slots 6 and 7 at x -1.2 and 1.2.
            if (MAX_SEAT == 9 && this.pots.Count > 5)
            {
                startCell = (4 - (this.pots.Count - 5)) / 2;
                for (int i = 5; i < Mathf.Min(this.pots.Count, 9); i++)
                {
                    this.pots[i].transform.localPosition = potPos9[startCell + i];
                }
            }
        }

        /// <summary>
        /// The timed-out player is removed from activePlayers, the local player's buttons are
        /// hidden if it was their turn, and currentTurn keeps its value until the next turn
        /// message.
        /// </summary>
        void Timeout(int who)
        {
            if (who != activePlayers[currentTurn])
            {
                return;
            }
            seats[players[who].seat].SendMessage("TimeOut");
            if (who == selfId)
            {
                DisablePublicButton();
                DisableTurnButtons();
            }
            else
            {
				GameMessageManager._instance.DisplayMessage(string.Format("{0} timed out.", players[who].Nickname), true, 2f);
            }
            activePlayers.Remove(who);
            timer.StopCountdown();
        }

        /// <summary>
        /// Entries are ';'-separated "id,card1,card2"; empty entries are skipped and entries that
        /// do not parse are ignored.
        /// </summary>
        void HoleCards(string data)
        {
            string[] holes = data.Split(';');
            for (int i = 0; i < holes.Length; i++)
            {
                if (string.IsNullOrEmpty(holes[i]))
                {
                    continue;
                }
                int pId, c1, c2;
                string[] hand = holes[i].Split(',');
                if (int.TryParse(hand[0], out pId) && int.TryParse(hand[1], out c1) && int.TryParse(hand[2], out c2))
                {
                    players[pId].SetHand(c1, c2);
                    seats[players[pId].seat].SendMessage("SetCards");
                }
            }
        }

        /// <summary>
        /// The winner's hand money grows by amt and tokens move out of that pot; totalMoney changes
        /// only for the local player. The pot is emptied and the crown moves to the winner alone.
        /// </summary>
        void PotWon(int potId, int who, int amt, int c1, int c2, int c3, int c4, int c5, string desc)
        {
            SetMoney(players[who], (players[who].handMoney + amt));
            seats[players[who].seat].GetComponent<PlayerSpot>().TweenTokensFromPot(amt, tokenPrefab, pots[potId].transform);
            if (who == selfId)
            {
                players[who].totalMoney += amt;
            }
            pots[potId].SetMoney(0);
            for (int i = 0; i < seats.Length; i++)
            {
               seats[i].SendMessage("HideCrown");
            }
            seats[players[who].seat].SendMessage("ShowCrown");
            if (c1 != -1)
            {
                //c1 == -1 means everyone folded, no need to show cards.
                for (int i = 0; i < communityCardTs.Length; i++)
                {
                    communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
                for (int i = 0; i < playerCardTs.Length; i++)
                {
                    playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
                int seatNo = players[who].seat;
                // c1 to c5 are positions, not card numbers: 0 and 1 are the winner's two hole
                // cards and 2 to 6 the community cards in order. Every card is dimmed to half
                // brightness, then the matched ones are restored. For example, 0, 2, 3, 4, 5
                // lights the first hole card, the flop and the turn.
                List<int> matched = new List<int>();
                matched.Add(c1);
                matched.Add(c2);
                matched.Add(c3);
                matched.Add(c4);
                matched.Add(c5);
                if (matched.Contains(0))
                {
                    playerCardTs[seatNo * 2].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(1))
                {
                    playerCardTs[seatNo * 2 + 1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(2))
                {
                    communityCardTs[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(3))
                {
                    communityCardTs[1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(4))
                {
                    communityCardTs[2].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(5))
                {
                    communityCardTs[3].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                if (matched.Contains(6))
                {
                    communityCardTs[4].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Splits one pot among tied players. data holds ';'-separated entries whose first comma
        /// field is a player id. Each listed player gets amt, and the one matching excessId also
        /// gets excessAmt: with amt 50 and excessAmt 10 that player gets 60 and the others 50. All
        /// cards are dimmed, and each receiver gets a crown without any earlier crowns being
        /// cleared.
        /// </summary>
        void PotDraw(int potId, int amt, string data, int excessAmt, int excessId)
        {
            Debug.Log(data);
            string[] draws = data.Split(';');
            for (int i = 0; i < communityCardTs.Length; i++)
            {
                communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            for (int i = 0; i < playerCardTs.Length; i++)
            {
                playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            for (int i = 0; i < draws.Length; i++)
            {
                string[] info = draws[i].Split(',');
                int pId = -1;
                // If the id does not parse, TryParse sets pId to 0, not the -1 it started with, so
                // the lookup uses id 0.
                int.TryParse(info[0], out pId);
                int move = amt;
                if (pId == excessId)
                {
                    move += excessAmt;
                }
                SetMoney(this.players[pId], (this.players[pId].handMoney + move));
                seats[this.players[pId].seat].GetComponent<PlayerSpot>().TweenTokensFromPot(move, tokenPrefab, pots[potId].transform);
                if (pId == selfId)
                {
                    this.players[pId].totalMoney += move;
                }
                seats[this.players[pId].seat].SendMessage("ShowCrown");
            }
            pots[potId].SetMoney(0);
        }

        /// <summary>
        /// The speech bubble appears only for seated senders, but the chat history always records
        /// the message, formatted with the local and the sending player's nicknames.
        /// </summary>
        void ChatReceived(int playerId, string message)
        {
            if (players[playerId].seat != -1)
            {
                seats[players[playerId].seat].SendMessage("ShowMessage", message);
            }
            ChatManager.instance.FeedTextToChatHistory(string.Format(TextConstants.GAME_CHAT_FORMAT, players[selfId].Nickname, players[playerId].Nickname, message));
        }

        void OutOfMoney()
        {
            msgBox.Show("You are out of money!");
        }

        /// <summary>
        /// A local winner sees the winner panel and has amount added to totalMoney; otherwise the
        /// winner's nickname is announced.
        /// </summary>
        void TounamentOver(int who , int amount)
        {
            if (who == selfId)
            {
                winnerPanel.Show(amount);
                players[selfId].totalMoney += amount;
            }
            else
            {
				GameMessageManager._instance.DisplayMessage(string.Format("{0} won the tournament!", players[who].Nickname), false, 2f);
            }
        }

        //===============================================================================================
        //    OTHER FUNCTIONS
        //===============================================================================================
        void NextTurn(int curTurn)
        {
            //Total turns of all rounds
            currentTurn = curTurn;
            // curTurn indexes activePlayers, and -1 means no one is to act, so no timer starts and
            // no buttons are shown.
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
        /// Begins a betting stage: curBet returns to 0 and every seat's bet display is cleared.
        /// Then, as in NextTurn, the named player's timer starts and MyTurn runs if that player is
        /// the local one.
        /// </summary>
        void NextRound(int round, int turn)
        {
            curRound = (Round)round;
            Debug.Log(curRound);
            currentTurn = turn;
            curBet = 0;
            for (int i = 0; i < MAX_SEAT; i++)
            {
                seats[i].SendMessage("SetStackAmount", 0);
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
        /// Chooses Check or Call from what the local player still owes. Example: curBet 40 and own
        /// stack 20 give toCall 20, so Call shows, while toCall 0 shows Check. Raise appears only
        /// when hand money exceeds toCall plus one big blind; hand 100, toCall 20 and bigBlind 40
        /// qualifies because 100 &gt; 60.
        /// </summary>
        void MyTurn()
        {
            if (PlayerPrefsManager.GetVibrationStatus())
			{
				Handheld.Vibrate();
			}
            Debug.Log(curBet + " " + stacks[players[selfId].seat]);
            int toCall = curBet - stacks[players[selfId].seat];
            if (toCall == 0)
            {
                btnCall.SetActive(false);
                btnCheck.SetActive(true);
            }
            else
            {
                btnCall.SetActive(true);
                btnCheck.SetActive(false);
            }
            if (players[selfId].handMoney > (toCall + bigBlind))
            {
                btnRaise.SetActive(true);
            }
            btnFold.SetActive(true);
        }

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

        /// <summary>
        /// Takes an on-screen seat index and returns the first player id seated there, or -1 when
        /// the seat is empty.
        /// </summary>
        int PlayerIDBySeat(int seat)
        {
            foreach (KeyValuePair<int, Player> kvp in players)
            {
                if (kvp.Value.seat == seat)
                {
                    return kvp.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// handMoney is the player's chips at the table; the seat display is updated only while the
        /// player is seated.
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
        /// Moves chips out of hand money. totalMoney, which is kept only for the local player,
        /// drops by the same amount; the test compares against the stored Player by reference.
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
        /// After five seconds, hides the loser's hand and resets it with NewRound. If the local
        /// player lost, the winner's hand is set to -1, -1 before it is shown.
        /// </summary>
        IEnumerator HideAfterSideshow(int winner, int loser)
        {
            yield return new WaitForSeconds(5);
            seats[players[loser].seat].SendMessage("HideHand");
            players[loser].NewRound();
            if (loser == selfId)
            {
                players[winner].SetHand(-1, -1);
                seats[players[winner].seat].SendMessage("ShowHand");
            }
        }

        /// <summary>
        /// Restores full brightness to all cards dimmed by PotWon or PotDraw and turns the hole
        /// cards face down on the deck. It then waits one second less than the start delay, 4
        /// seconds for 5000 ms, before marking every seat active.
        /// </summary>
        IEnumerator StartingNewRound()
        {
            for (int i = 0; i < communityCardTs.Length; i++)
            {
                communityCardTs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            for (int i = 0; i < playerCardTs.Length; i++)
            {
                playerCardTs[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
            for (int i = 0; i < playerCardTs.Length; i++)
            {
                playerCardTs[i].GetComponent<SpriteRenderer>().sprite = cardBack;
                if (playerCardTs[i].parent != deck)
                {
                    playerCardTs[i].SetParent(deck, true);
                    playerCardTs[i].GetComponent<Tween>().StartTween(playerCardTs[i].localPosition, Vector3.zero, 0.2f);
                }
            }
            yield return new WaitForSeconds(START_WAIT_TIME / 1000f - 1f);
            foreach (GameObject seat in seats)
            {
                seat.SendMessage("Active");
            }
        }

        /// <summary>
        /// Staggers dealing by position in activePlayers: player i gets the delays 0.05*i and
        /// 0.05*count + 0.05*i, so every second value comes after all the first ones. Example with
        /// 3 players: 0, 0.05 and 0.10, then 0.15, 0.20 and 0.25.
        /// </summary>
        void DealCards()
        {
            for (int i = 0; i < activePlayers.Count; i++)
            {
                int seatIndex = players[activePlayers[i]].seat;
                seats[seatIndex].GetComponent<PlayerSpot>().DealCards(0.05f * i, 0.05f * activePlayers.Count + 0.05f * i);
            }
        }

        /// <summary>
        /// The flip coroutine runs on this object, so StopAllCoroutines in OnDisconnect also stops
        /// it; cardIndex is the server card number used to index CardSprites.
        /// </summary>
        void TurnCardAnim(Transform card, int cardIndex, float duration = 5f)
        {
            StartCoroutine(card.GetComponent<CardUI>().TurnAndChange(CardSprites[cardIndex], duration));
        }

        /// <summary>
        /// Maps a display seat from the old rotation to the new one through its server-relative
        /// seat. Example with 9 seats: old rotation 0, new rotation -3 and seat 2 give (-3+2)%9 =
        /// -1, plus 9 = 8. The old seat object is told the player left before the new one is told
        /// they sat.
        /// </summary>
        void UpdatePlayerSeat(int oldSeatRotation, int newSeatRotation, Player player)
        {
            int playerRelSeat = (player.seat - oldSeatRotation) % MAX_SEAT;
            int newPlayerSeat = (newSeatRotation + playerRelSeat) % MAX_SEAT;
            if (newPlayerSeat < 0)
            {
                newPlayerSeat += MAX_SEAT;
            }
            seats[player.seat].SendMessage("LeftSeat", player);
            player.seat = newPlayerSeat;
            seats[player.seat].SendMessage("TookSeat", player);
        }
		
		/// <summary>
		/// Acts only while the "Game" scene is loaded. If exactly one room is listed, a new room is
		/// created. Separately, the first listed room other than the current one with no more users
		/// than MAX_SEAT is joined, so a single listing can start both.
		/// </summary>
		void OnRoomListed(RoomInfo[] rooms)
        {
            if (Application.loadedLevelName == "Game") //To ensure no duplicate calls
            {
                Debug.Log("Room Length: " + rooms.Length);
                if (rooms.Length == 1) //If all are full.
                {
                    RoomManager.CreateRoom(client, null, roomType, true, null, OnRoomCreated, OnRoomCrationFaied);
                }
                for (int i = 0; i < rooms.Length; i++)
                {
                    if (rooms[i].OnlineUsers <= MAX_SEAT && rooms[i].Id != roomId)
                    {
                        JoinNewRoom(rooms[i].Id);
                        break;
                    }
                }
            }
        }

        void JoinNewRoom(string newRoomId)
        {
            roomId = newRoomId;
            // The old connection is dropped before joining. switchingRoom keeps OnDisconnect from
            // going to the main menu.
            switchingRoom = true;
            gameConnection.Disconnect();
            RoomManager.JoinRoom(client, roomId, joinData, OnRoomJoinSuccess, OnRoomJoinFail);
        }

        void OnRoomListFailed(PlayerIOError playerIOError)
        {
        }

        /// <summary>
        /// Joins the room the service has just created, through the same switch path.
        /// </summary>
        void OnRoomCreated(string roomId)
        {
            JoinNewRoom(roomId);
        }

        void OnRoomCrationFaied(PlayerIOError playerIoError)
        {
        }
        /// <summary>
        /// Stores the new connection in Game.gameConnection, stops running coroutines, clears
        /// switchingRoom and reloads the "Game" scene.
        /// </summary>
        void OnRoomJoinSuccess(Connection connection)
        {
            Game.gameConnection = connection;
            StopAllCoroutines();
            switchingRoom = false;
            LevelManager.LoadLevel("Game");
        }

        /// <summary>
        /// Hides uiPanel and logs the error; switchingRoom stays true.
        /// </summary>
        void OnRoomJoinFail(PlayerIOError playerIOError)
        {
            uiPanel.SetActive(false);
            Debug.Log(playerIOError.Message);
        }
}
