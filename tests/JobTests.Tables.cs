// The tables, the back key, the panels and the screen aspect, one test a job. The
// server stand-in shuffles at random and its opponent only checks or calls, so a showdown's winner
// cannot be chosen: where a result depends on it, the test checks the outcome that came.
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RuleTests;
using static Session;

public partial class JobTests
{
    [Fact]
    public void Tournament_TierAndSpeed_JoinsTheWaitingRoom_AllInToTheEnd()
    {
        string name = SignUp();
        // Someone waits (unseated) at a fast tier-0 tournament.
        string watcher = Unique("watch");
        Connection other = Join(Login(watcher), "", "PokerTournamentRoom", new Dictionary<string, string> { { "seats", "9" }, { "speed", "1" }, { "tier", "0" } });
        List<string> seen = new List<string>();
        other.OnMessage += (s, m) => seen.Add(m.Type);
        other.Send("Ready", watcher);

        Run("click \"Canvas/BottomPanel/Button Panel/Tournament\"");
        Assert.True(Until(() => Open("Canvas/TournamentPanel")));
        Assert.Equal("Buy In\n$2,000", Text("Canvas/TournamentPanel/BuyIn"));
        Run("toggle Canvas/TournamentPanel/Tier1 on");
        // 20,000 and its fee are more than our 11,000.
        Assert.Equal("Entry Fee\n$1,000", Text("Canvas/TournamentPanel/EntryFee"));
        Assert.False(GameObject.Find("Canvas/TournamentPanel/Join").GetComponent<Button>().interactable);
        Run("toggle Canvas/TournamentPanel/Tier0 on");
        Run("toggle Canvas/TournamentPanel/Speed1 on");
        Run("click Canvas/TournamentPanel/Join");
        Assert.True(Until(() => Level == "Tournament" && seen.Contains("UserJoined") && Text("Canvas/TableDetails/Text") != ""));

        // Seated with 2,000 opposite the stand-in, in the big blind; 30 s a move at this speed. We go
        // all in; a tie splits the pot and the next hand goes all in again.
        Sit(4, 2000);
        Assert.True(Until(() => Name(4) == name && Money(4) == 2000));
        Assert.True(Until(() => Active("Canvas/Buttons/Raise"), 10));
        Assert.InRange(int.Parse(Text("/Table/Seat4/Timer")), 16, 30);
        Assert.True(Until(() =>
        {
            if (Active("Canvas/Buttons/Raise") && Closed("Canvas/RaisePanel"))
                Run("click Canvas/Buttons/Raise");
            else if (Active("Canvas/Buttons/Raise"))
            {
                Run("slide Canvas/RaisePanel/Details/Slider 2000");
                Run("click Canvas/RaisePanel/Raise");
            }
            return !Closed("Canvas/WinnerPanel") || Text("Canvas/Notice/Text").EndsWith(" won the tournament!");
        }, 40));
        if (!Closed("Canvas/WinnerPanel"))
            Assert.Equal("4000", Text("Canvas/WinnerPanel/Amount"));
        else
            Assert.True(Until(() => Box() == "You are out of money!"));
        Tournament.gameConnection.Disconnect();
        other.Disconnect();
        Engine.Frame();
    }

    [Fact]
    public void PrivateTableByCode_EmptyUnknownFull_ThenItsOwnTable()
    {
        SignUp();
        Run("click \"Canvas/BottomPanel/Button Panel/PrivateTable\"");
        Assert.True(Until(() => Open("Canvas/PrivateTablePanel")));
        Run("click Canvas/PrivateTablePanel/Join");
        Assert.True(Until(() => Box() == "Please enter a valid code."));
        foreach (string[] code in new[] { new[] { "5555", "Room was not found!" }, new[] { "77", "The room is full!" } })
        {
            Run("click Canvas/MessageBox/OK");
            Run("type Canvas/PrivateTablePanel/Code " + code[0]);
            Run("click Canvas/PrivateTablePanel/Join");
            Assert.True(Until(() => Box() == code[1]));
        }
        Run("click Canvas/MessageBox/OK");

        // Table 99 has nine seats at tier 2: its own level, its blinds, a buy-in above our coins.
        Run("type Canvas/PrivateTablePanel/Code 99");
        Run("click Canvas/PrivateTablePanel/Join");
        Assert.True(Until(() => Level == "PrivateRoom_9" && Text("Canvas/TableDetails/Text") != ""));
        Assert.Equal("Blinds - $2,000/$4,000\n\nBuy in - $40,000/$800,000", Text("Canvas/TableDetails/Text"));
        Run("click /Table/Seat8/SitButton");
        Assert.True(Until(() => Box() == "Insufficient coins!"));
        Game.gameConnection.Disconnect();
        Engine.Frame();
    }

    // Back to the lobby is in MainMenuShowsTheServersProfile_AndTheCoinsLostAtATable, chat in
    // ProfileHelpDetailsAndChatPanels_ChatBubbleAndHistory; out of money in the tournament test when we lose there.
    [Fact]
    public void TablePlay_BlindsDealRaiseStreetsShowdown_Fold_Timeout_StandUp()
    {
        string name = SignUp();
        JoinPrivate("1234", "PrivateRoom");
        Game game = Object.FindObjectOfType<Game>();
        System.Func<int, int, string> card = (seat, i) => game.playerCardTs[seat * 2 + i].GetComponent<SpriteRenderer>().sprite.name;
        Sit(2, 2000);
        // We show in the middle seat; the stand-in opponent takes seat 0 and deals first.
        Assert.True(Until(() => Name(2) == name && Money(2) == 2000 && (Name(0) ?? "").StartsWith("Bot")));
        string bot = Name(0);

        // Hand 1: blinds 20 and 40; our cards face up, the opponent's down. We raise to 200.
        Assert.True(Until(() => Text("/Table/Seat0/Stack/Amount") == "$20" && Text("/Table/Seat2/Stack/Amount") == "$40", 8));
        Assert.True(Until(() => card(2, 0) != "back" && card(2, 1) != "back", 2));
        Assert.Equal("back", card(0, 0));
        Assert.True(Until(() => Active("Canvas/Buttons/Raise"), 3));
        Run("click Canvas/Buttons/Raise");
        Assert.True(Until(() => !Closed("Canvas/RaisePanel")));
        Assert.Equal("$80", Text("Canvas/RaisePanel/Details/Min"));
        Assert.Equal("$2,000", Text("Canvas/RaisePanel/Details/Max"));
        Run("slide Canvas/RaisePanel/Details/Slider 200");
        Run("click Canvas/RaisePanel/Raise");
        Assert.True(Until(() => Text("/Table/Pots/Pot(Clone)/Amount") == "$400", 3));
        // Then check (or call) street by street to the showdown: the board and the opponent's cards
        // shown, the pot of 400 to the crowned winner, or split.
        Assert.True(Until(() =>
        {
            if (Active("Canvas/Buttons/Check"))
                Run("click Canvas/Buttons/Check");
            else if (Active("Canvas/Buttons/Call"))
                Run("click Canvas/Buttons/Call");
            return Crowns(5).Length > 0;
        }, 20));
        Assert.Equal(3, GameObject.Find("/Table/CommunityCards/Flop").transform.childCount);
        Assert.True(Until(() => card(0, 0) != "back" && GameObject.Find("/Table/CommunityCards/River").transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name != "back", 3));
        string[] winners = Crowns(5);
        Assert.True(Until(() => Money(0) + Money(2) == 4000, 2));
        Assert.Equal(winners.Length == 2 ? 2000 : winners[0] == name ? 2200 : 1800, Money(2));

        // Hand 2: we deal and act first, and fold: the opponent takes the blinds.
        int before = Money(2);
        Assert.True(Until(() => Active("Canvas/Buttons/Fold"), 12));
        Run("click Canvas/Buttons/Fold");
        Assert.True(Until(() => Crowns(5).SequenceEqual(new[] { bot }) && Money(2) == before - 20, 3));
        Assert.Equal("back", card(2, 0));

        // Hand 3: the opponent calls and we let our 15 seconds run out: out of the hand, greyed.
        Assert.True(Until(() => Active("Canvas/Buttons/Check"), 12));
        Assert.True(Until(() => !Active("Canvas/Buttons/Check"), 17));
        Assert.Equal(0.35f, GameObject.Find("/Table/Seat2/ProfileImgFrame/ProfileImg").GetComponent<SpriteRenderer>().color.r);
        Assert.True(Until(() => Crowns(5).SequenceEqual(new[] { bot }), 2));

        // The back key opens the exit panel; we stand up, and with no one seated the opponent goes.
        Run("back");
        Engine.Frame();
        Assert.True(game.exitPanelAnimController.GetCurrentAnimatorStateInfo(0).IsName("ExitPanelOpen"));
        Run("click Canvas/ExitPanel/StandUp");
        Assert.True(Until(() => Name(2) == null && Active("/Table/Seat2/SitButton"), 3));
        Assert.True(Until(() => Name(0) == null && Text("Canvas/Notice/Text") == "Waiting for players", 10));
        Game.gameConnection.Disconnect();
        Engine.Frame();
    }

    [Fact]
    public void BackKeyOnEachLevel()
    {
        Start();
        Run("back");
        Assert.True(Until(() => Box() == "Are you sure?"));
        Run("click Canvas/MessageBox/No");
        Assert.True(Until(() => Closed("Canvas/MessageBox")));
        Run("type Canvas/SignUp/Nickname " + Unique("Job"));
        Run("click Canvas/SignUp/Register");
        Assert.True(Until(() => Level == "MainMenu" && Open("Canvas/RewardWindow")));
        // An open dialog closes first; then the main menu goes back to Authentication, which logs in again.
        Run("back");
        Assert.True(Until(() => Closed("Canvas/RewardWindow")));
        Run("back");
        Assert.True(Until(() => Level == "Authentication"));
        Assert.True(Until(() => Level == "MainMenu"));
        foreach (string level in new[] { "Leaderboard", "Store", "Settings", "Canje" })
        {
            Menu(level, level);
            Assert.True(Until(() => !Active("Canvas/InitializePanel")));
            Run("back");
            Assert.True(Until(() => Level == "MainMenu"));
        }
        JoinPrivate("2468", "PrivateRoom");
        Run("back");
        Engine.Frame();
        Animator exit = GameObject.Find("Canvas/ExitPanel").GetComponent<Animator>();
        Assert.True(exit.GetCurrentAnimatorStateInfo(0).IsName("ExitPanelOpen"));
        Run("back");
        Engine.Frame();
        Assert.True(exit.GetCurrentAnimatorStateInfo(0).IsName("ExitPanelClose"));
        Game.gameConnection.Disconnect();
        Engine.Frame();
    }

    [Fact]
    public void ProfileHelpDetailsAndChatPanels_ChatBubbleAndHistory()
    {
        string name = SignUp();
        Animator profile = GameObject.Find("Canvas/ProfilePanel").GetComponent<Animator>();
        Run("click Canvas/BottomPanel/BasicDetails/ProfilePic");
        Assert.True(profile.GetCurrentAnimatorStateInfo(0).IsName("OpenProfilePanel"));
        Run("click Canvas/BottomPanel/BasicDetails/ProfilePic");
        Assert.True(profile.GetCurrentAnimatorStateInfo(0).IsName("CloseProfilePanel"));

        JoinPrivate("2468", "PrivateRoom");
        Animator details = GameObject.Find("Canvas/TableDetails").GetComponent<Animator>();
        Run("click Canvas/Buttons/Details");
        Run("click Canvas/Buttons/Details");
        Assert.True(details.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Run("click Canvas/Buttons/Help");
        Assert.True(Until(() => Open("Canvas/HelpPanel")));
        Run("click Canvas/HelpPanel/Close");
        Assert.True(Until(() => Closed("Canvas/HelpPanel")));

        // Seated, our message shows in our seat's bubble and in the history as our own.
        Sit(2, 400);
        Assert.True(Until(() => Name(2) == name));
        Run("click Canvas/Buttons/Chat");
        Assert.True(Until(() => Open("Canvas/ChatPanel")));
        Run("type Canvas/ChatPanel/Input hello table");
        Run("click Canvas/ChatPanel/Send");
        Assert.True(Until(() => Text("/Table/Seat2/ChatBubble/Text") == "hello table"));
        Transform history = GameObject.Find("Canvas/ChatPanel/Content").transform;
        ChatBubble bubble = history.GetChild(history.childCount - 1).GetComponent<ChatBubble>();
        Assert.Equal(new[] { "OwnBubble(Clone)", name, "hello table" }, new[] { bubble.name, bubble.nameText.text, bubble.messageText.text });
        Run("click Canvas/ChatPanel/Close");
        Assert.True(Until(() => Closed("Canvas/ChatPanel")));
        Game.gameConnection.Disconnect();
        Engine.Frame();
    }

    [Fact]
    public void FourThirdsScreen_PanelsAndCameraAtLevelStart()
    {
        Screen.width = 1024;
        Screen.height = 768;
        AspectAdjustPosition.curAspectRatio = ScreenAspect.None;
        try
        {
            SignUp();
            Assert.Equal(6f, GameObject.Find("MainCamera").GetComponent<Camera>().orthographicSize);
            Assert.Equal(new Vector3(0f, -50f, 0f), GameObject.Find("Canvas/BottomPanel").transform.localPosition);
            Menu("Store", "Store");
            Assert.Equal(6f, GameObject.Find("MainCamera").GetComponent<Camera>().orthographicSize);
            Assert.Equal(new Vector3(0f, -50f, 0f), GameObject.Find("Canvas/Items").transform.localPosition);
        }
        finally
        {
            Screen.width = 1280;
            Screen.height = 720;
            AspectAdjustPosition.curAspectRatio = ScreenAspect.None;
        }
    }
}
