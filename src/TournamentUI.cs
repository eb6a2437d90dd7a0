/*
 * Main-menu tournament screen. The tier and speed choices persist in PlayerPrefs. The tier sets
 * the displayed buy-in, entry fee and prize, and totalFees, the coins needed to enter. Joining
 * checks coins, builds joinData, and polls the room list. It then joins the first room with fewer
 * than nine users or creates one, and once connected it fades in and loads the Tournament scene.
 * The searching and joining flags block a second search while one is pending, and each failure
 * path clears its flag and hides the overlay.
 */
using System.Collections.Generic;
using PlayerIOClient;
using PokerUI;
using UnityEngine;
using UnityEngine.UI;

public class TournamentUI : MonoBehaviour
{
    public GameObject manager;
    public PanelDisplay popUp;
    public PanelDisplay tournamentInfoPopUp;
    public Button joinButton;
    public GameObject uiOverlay;
    public FadeEffect fadeEffect;
    public MessageBox msgBox;
    public Text buyIn;
    public Text entryFee;
    public Text winningAmount;
    public Text tourneyAmt;
    public UnityEngine.UI.Toggle[] tierToggles;
    public UnityEngine.UI.Toggle[] speedToggles;

    bool searching;
    bool joining;
    RoomInfo[] rooms;
    int totalFees;
    Dictionary<string, string> joinData = new Dictionary<string, string>();
    /// <summary>
    /// Indexed by tier 0 to 3. Tier 1, for example, costs a 20000 buy-in plus 5%, which gives 21000
    /// in totalFees.
    /// </summary>
    int[] buyInAmount = new int[] { 2000, 20000, 200000, 2000000 };
    float[] entryFeePercentage = new float[] { 0.1f, 0.05f, 0.05f, 0.01f };

    static int curTier
    {
        get { return PlayerPrefs.GetInt("TournamentTier", 0); }
        set { PlayerPrefs.SetInt("TournamentTier", value); }
    }

    static int selectedSpeed
    {
        get { return PlayerPrefs.GetInt("TournamentSpeed", 0); }
        set { PlayerPrefs.SetInt("TournamentSpeed", value); }
    }

    void Awake()
    {
        if (curTier != 0)
        {
            tierToggles[0].isOn = false;
        }
        else
        {
            SetTournamentDetails(curTier);
        }

        tierToggles[curTier].isOn = true;

        if (selectedSpeed == 0)
        {
            speedToggles[0].isOn = true;
            speedToggles[1].isOn = false;
        }
        else
        {
            speedToggles[0].isOn = false;
            speedToggles[1].isOn = true;
        }
    }

    public void BtnJoinTournamentRoom()
    {
        // Tier 0 players short of coins are offered the store through the manager. Higher tiers
        // send "Show" to this object's own components.
        if (PlayerProfile.Coins < totalFees)
        {
            if (curTier == 0)
            {
                msgBox.Show("Insufficient money!\nBuy more coins?", (MessageBoxResult res) =>
                {
                    if (res == MessageBoxResult.YES)
                    {
                        manager.SendMessage("BtnStore");
                    }
                }, MessageBoxType.YESNO, true);
            }
            else
            {
                SendMessage("Show");
            }
            return;
        }

        // Rebuilt on each press, so the next search uses the current speed and tier. seats is
        // always "9", matching the nine-user room limit below.
        joinData = new Dictionary<string, string>();
        joinData.Add("seats", "9");
        joinData.Add("speed", selectedSpeed.ToString());
        joinData.Add("tier", curTier.ToString());

        // A press while a search or join is pending starts no new poll.
        if (!searching && !joining)
        {
            RoomManager.PollRoomList(this, Constants.client, "PokerTournamentRoom", joinData, OnRoomsListed, OnRoomListFailed);
            searching = true;
            uiOverlay.SetActive(true);
        }
    }

    public void BtnShowTournamentInfo()
    {
        tournamentInfoPopUp.Show();
    }

    public void BtnHideTournamentInfo()
    {
        tournamentInfoPopUp.Hide();
    }

    public void OnTournamentTypeChange(int index)
    {
        if (tierToggles[index].isOn)
        {
            curTier = index;
            SetTournamentDetails(index);

            if (PlayerProfile.Coins < totalFees)
            {
                joinButton.interactable = false;
            }
            else
            {
                joinButton.interactable = true;
            }
        }
    }

    public void OnSpeedChange(int speed)
    {
        selectedSpeed = speed;
    }

    void JoinCreateGame()
    {
        searching = false;
        joining = false;

        Tournament.joinData = joinData;

        // Rooms are checked in list order. The room id and type go into Tournament before the join
        // completes.
        for (int i = 0; i < rooms.Length; i++)
        {
            if (rooms[i].OnlineUsers < 9)
            {
                Tournament.roomId = rooms[i].Id;
                Tournament.roomType = rooms[i].RoomType;
                RoomManager.JoinRoom(Constants.client, rooms[i].Id, joinData, OnRoomJoinSuccess, OnRoomJoinFailed);
                joining = true;
                break;
            }
        }

        // With no room under nine users, a new PokerTournamentRoom is created; OnRoomCreated then
        // joins it with the same joinData.
        if (!joining)
        {
            RoomManager.CreateRoom(Constants.client, null, "PokerTournamentRoom", true, joinData, OnRoomCreated, OnRoomCreationFailed);
            joining = true;
        }
    }

    void OnRoomsListed(RoomInfo[] roomInfos)
    {
        rooms = roomInfos;

        // JoinCreateGame clears searching, so a room list arriving after a join has begun is only
        // stored in rooms.
        if (Application.loadedLevelName == "MainMenu" && searching)
        {
            JoinCreateGame();
        }
    }

    void OnRoomListFailed(PlayerIOError playerIOError)
    {
        searching = false;
        uiOverlay.SetActive(false);
    }

    void OnRoomCreated(string roomId)
    {
        Tournament.roomId = roomId;
        Tournament.roomType = "PokerTournamentRoom";
        RoomManager.JoinRoom(Constants.client, roomId, joinData, OnRoomJoinSuccess, OnRoomJoinFailed);
    }

    void OnRoomCreationFailed(PlayerIOError playerIOError)
    {
        Debug.Log("OnRoomCreationFailed : " + playerIOError.Message);
        joining = false;
        uiOverlay.SetActive(false);
    }

    void OnRoomJoinSuccess(Connection connection)
    {
        BtnHideTournamentInfo();
        popUp.Hide();

        // The connection is stored in Tournament only after the fade-in finishes, just before the
        // scene load.
        fadeEffect.FadeIn(() =>
        {
            Tournament.gameConnection = connection;
            LevelManager.LoadLevel("Tournament");
        });
    }

    void OnRoomJoinFailed(PlayerIOError playerIOError)
    {
        Debug.Log("OnRoomJoinFailed : " + playerIOError.Message);
        joining = false;
        uiOverlay.SetActive(false);
    }

    void SetTournamentDetails(int index)
    {
        buyIn.text = "Buy In\n" + Constants.CurrencyString(buyInAmount[index]);
        // For tier 3: the buy-in is 2000000 and the fee is 2000000 × 0.01 = 20000. The prize shown
        // is nine buy-ins, 18000000, and totalFees is 2020000.
        entryFee.text = "Entry Fee\n" + Constants.CurrencyString(Mathf.RoundToInt(buyInAmount[index] * entryFeePercentage[index]));
        winningAmount.text = "Winning Amount\n" + Constants.CurrencyString(buyInAmount[index] * 9);
        // The display rounds the fee with RoundToInt, while totalFees truncates the sum with an
        // int cast.
        totalFees = (int)(buyInAmount[index] + buyInAmount[index] * entryFeePercentage[index]);
        tourneyAmt.text = Constants.CurrencyString(buyInAmount[index] * 9);
    }
}
