// The rules of the levels' screens and the table's seat rotation.
using System.Collections.Generic;
using PlayerIOClient;
using Soomla.Store;
using UnityEngine;
using Xunit;
using static RuleTests;

public class ScreenRuleTests
{
    [Fact]
    public void StoreShowsEachItemsPrice()
    {
        Boot();
        Load("Store");
        Store store = Object.FindObjectOfType<Store>();
        Assert.Equal(new[] { "$0.99", "$1.99", "$3.99", "$5.99", "$12.99", "$19.99" }, System.Array.ConvertAll(store.itemPriceLabels, l => l.text));
    }

    [Fact]
    public void PrivateTableButtonsShowAndHideTheirPanel()
    {
        Engine.Reset();
        // A straight 0 to 1 curve ends at exactly 1 and 0, so the scale checks can match exactly.
        AnimationStatics.PopupShowHideCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        GameObject panel = new GameObject("PrivateTablePanel");
        // Zero scale is the hidden state the show button starts from.
        panel.transform.localScale = new Vector3(0f, 0f, 1f);
        panel.AddComponent<PanelDisplay>();
        PrivateTableUI ui = panel.AddComponent<PrivateTableUI>();
        ui.BtnShowPrivateTablePanel();
        Assert.True(Engine.RunUntil(() => panel.transform.localScale.x == 1f, 2));
        ui.BtnHidePrivateTablePanel();
        Assert.True(Engine.RunUntil(() => panel.transform.localScale.x == 0f, 2));
    }

    [Fact]
    public void WelcomeOpensTableDetailsAndTheNextToggleClosesThem()
    {
        Boot();
        foreach (string level in new[] { "Game", "Tournament" })
        {
            // Game tables get 5 seats and tournaments 9.
            Dictionary<string, string> data = TableData(level == "Game" ? "5" : "9");
            Connection connection = Join(Constants.client, "", level == "Game" ? "PokerRoom" : "PokerTournamentRoom", data);
            if (level == "Game")
            {
                Game.gameConnection = connection;
                Game.joinData = data;
                Game.isCreator = false;
            }
            else
            {
                Tournament.gameConnection = connection;
                Tournament.joinData = data;
            }
            Load(level);
            TableDetailsPanel details = Object.FindObjectOfType<TableDetailsPanel>();
            Assert.True(Engine.RunUntil(() => details.animController.GetCurrentAnimatorStateInfo(0).IsName("Open"), 3));
            details.ToggelPanel();
            // A single toggle switches to Close at once, so there is no wait here.
            Assert.True(details.animController.GetCurrentAnimatorStateInfo(0).IsName("Close"));
            // Disconnected before the next level so the two tables never share a live connection.
            connection.Disconnect();
            Engine.Frame();
        }
    }

    [Fact]
    public void TournamentRaiseOpensThePanelThenSendsTheRaise_AndSeatsRotate()
    {
        Boot();
        Dictionary<string, string> data = TableData("9");
        Tournament.gameConnection = Join(Constants.client, "", "PokerTournamentRoom", data);
        Tournament.joinData = data;
        Load("Tournament");
        Tournament table = Object.FindObjectOfType<Tournament>();
        Engine.RunFor(0.2);
        // The tournament's own seat rotation: server seat 7 shows in the middle seat 4, and the
        // stand-in opponent at server seat 0 at (0 - 3) mod 9 = 6.
        table.SendMessage("BtnTakeSeat", "7");
        table.BtnBuyIn();
        // Nine seats run 0 to 8 with 4 in the middle, so seat 7 moves by -3.
        Assert.True(Engine.RunUntil(() => Name(table.seats, 4) == "Rulecase" && Name(table.seats, 6) != null, 5));
        Assert.Null(Name(table.seats, 0));
        // The opponent deals, posts the small blind and calls; then it is our turn.
        Assert.True(Engine.RunUntil(() => table.btnRaise.activeSelf, 12));
        Transform panel = table.raisePanel.transform;
        // The first press only opens the raise panel; the second sends the raise and hides the
        // button.
        table.BtnRaise();
        Assert.True(Engine.RunUntil(() => panel.localScale.x == 1f, 2));
        table.BtnRaise();
        Assert.False(table.btnRaise.activeSelf);
        Assert.True(Engine.RunUntil(() => panel.localScale.x == 0f, 2));
        // The opponent calls the raise, which ends the betting round: the flop is dealt.
        Assert.True(Engine.RunUntil(() => GameObject.Find("/Table/CommunityCards/Flop").transform.childCount == 3, 4));
        Tournament.gameConnection.Disconnect();
        Engine.Frame();
    }

    [Fact]
    public void MusicToggleSetsTheVolumeFromItsNewState()
    {
        Boot();
        Load("Settings");
        // global:: picks the game's own Toggle type.
        global::Toggle music = Object.FindObjectOfType<Settings>().musicToggle;
        // The first click mutes from the default on state and stores false; the second restores
        // volume 1 and true.
        music.button.onClick.Invoke();
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(PlayerPrefsManager.GetMusicStatus());
        music.button.onClick.Invoke();
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(PlayerPrefsManager.GetMusicStatus());
    }

    [Fact]
    public void ConsumingABoughtPackTakesOne()
    {
        Engine.Reset();
        Engine.Frame();
        StoreManager.InitializeStore();
        string item = Constants._5000k_COIN_PACK_ITEM_ID;
        int before = StoreInventory.GetItemBalance(item);
        // The next purchase is marked as paid, so the balance rises without a real payment.
        StoreInventory.ArmNextPurchaseAsPaidForTest();
        StoreManager.PurchaseItem(item);
        Engine.Frame();
        Assert.Equal(before + 1, StoreInventory.GetItemBalance(item));
        StoreManager.ConsumeProduct(item);
        // Consuming takes exactly one, back to the starting balance.
        Assert.Equal(before, StoreInventory.GetItemBalance(item));
    }

    [Fact]
    public void ANewChatMessageKeepsItsBubbleForTheFullTime()
    {
        Engine.Reset();
        GameObject seat = new GameObject("Seat");
        seat.SetActive(false);
        // The children PlayerSpot looks up are all made before the seat is activated.
        foreach (string path in new[] { "Hand", "Text", "SitButton", "ProfileImgFrame/ProfileImg", "TextFrame/Name", "TextFrame/Money", "Stack", "Timer", "Crown" })
            Child(seat, path);
        GameObject bubble = Child(seat, "ChatBubble");
        TextMesh text = Child(bubble, "Text").AddComponent<TextMesh>();
        bubble.SetActive(false);
        seat.AddComponent<PlayerSpot>();
        seat.SetActive(true);
        Engine.Frame();

        seat.SendMessage("ShowMessage", "first");
        Engine.RunFor(1);
        seat.SendMessage("ShowMessage", "second");
        // The first message's 5 s end 4 s from here.
        Engine.RunFor(4.5);
        Assert.True(bubble.activeSelf);
        Assert.Equal("second", text.text);
        // The second message's 5 s end 6 s after the first was sent, inside this 1.5 s window.
        Assert.True(Engine.RunUntil(() => !bubble.activeSelf, 1.5));
    }

    [Fact]
    public void SeatsRotateSoTheLocalPlayerSitsInTheMiddle()
    {
        Boot();
        Dictionary<string, string> data = TableData("5");
        string roomId = Unique("rules");
        string otherName = Unique("other");
        Connection other = Join(Login(otherName), roomId, "PokerRoom", data);
        other.Send("Ready", otherName);
        other.Send("TakeSeat", 3, 400);
        Game.gameConnection = Join(Constants.client, roomId, "PokerRoom", data);
        Game.joinData = data;
        Game.isCreator = false;
        Load("Game");
        Game game = Object.FindObjectOfType<Game>();
        // Before we sit, seats show as the server numbers them: the other at 3, the stand-in opponent at 0.
        Assert.True(Engine.RunUntil(() => Name(game.seats, 3) == otherName && Name(game.seats, 0) != null, 5));

        // Server seat 4 turns into the middle seat 2, so those seated move by -2 (mod 5): 3 to 1, 0 to 3.
        game.SendMessage("BtnTakeSeat", "4");
        game.BtnBuyIn();
        Assert.True(Engine.RunUntil(() => Name(game.seats, 2) == "Rulecase" && Name(game.seats, 1) == otherName, 5));
        Assert.StartsWith("Bot", Name(game.seats, 3));
        // One who sits down later is rotated too: server seat 1 shows at 4.
        other.Send("LeaveSeat");
        other.Send("TakeSeat", 1, 400);
        // (1 - 2) mod 5 = 4.
        Assert.True(Engine.RunUntil(() => Name(game.seats, 4) == otherName, 5));
        // Seat 1, left by the other player, empties, and seat 0 stays empty.
        Assert.Null(Name(game.seats, 0));
        Assert.Null(Name(game.seats, 1));
        other.Disconnect();
        Game.gameConnection.Disconnect();
        Engine.Frame();
    }

    // The name a displayed seat shows, or null when it is empty.
    static string Name(GameObject[] seats, int seat)
    {
        GameObject name = seats[seat].transform.FindChild("TextFrame/Name").gameObject;
        // An inactive name marks an empty seat.
        return name.activeSelf ? name.GetComponent<TextMesh>().text : null;
    }
}
