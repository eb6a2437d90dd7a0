// The menus and the account, one test a job: each starts from its level through the
// host's level builders, drives it with the host's commands and checks what the user sees.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using PlayerIOClient;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RuleTests;
using static Session;

public partial class JobTests
{
    /// <summary>
    /// Paths of main-menu objects that more than one test reads after signing up.
    /// </summary>
    const string Coin = "Canvas/BottomPanel/CoinDetails/Coin";
    const string Nick = "Canvas/BottomPanel/BasicDetails/Name";
    const string Pic = "Canvas/BottomPanel/BasicDetails/ProfilePic";

    [Fact]
    public void StartUp_SplashThenSignUp()
    {
        // All tests share the engine's static state, so this test resets it, registers the levels
        // and loads Splash itself before anything is checked.
        Engine.Reset();
        Levels.RegisterAll();
        Engine.LoadLevel("Splash");
        // After one second of engine time Splash must still be the level; the wait that follows
        // allows 2 more for the move to Authentication.
        Engine.RunFor(1);
        Assert.Equal("Splash", Level);
        Assert.True(Active("Canvas/Logo"));
        Assert.True(Until(() => Level == "Authentication", 2));
        // The level has already changed here, but the panel checks run one frame later so the new
        // level has run a frame first.
        Engine.Frame();
        // No stored account: the sign-up panel. Splash's store interface and timer stay on.
        Assert.True(Active("Canvas/SignUp/Nickname"));
        Assert.True(Active("PokerStoreInterface") && Active("LoginTimer"));
    }

    [Fact]
    public void GuestSignUp_InvalidNickname_TakenNickname()
    {
        Start();
        // The error is read with no wait, and it appears in the sign-up panel's own Error text,
        // not in the message box that the server refusal below uses.
        Run("type Canvas/SignUp/Nickname 1abcdef");
        Run("click Canvas/SignUp/Register");
        Assert.Equal("Nickname is invalid!", Text("Canvas/SignUp/Error"));
        // The second half of the test signs up again with this same name, so it has to be a name
        // that no account holds yet.
        string name = Unique("Job");
        Run("type Canvas/SignUp/Nickname " + name);
        Run("click Canvas/SignUp/Avatars/Avatar2");
        Run("click Canvas/SignUp/Register");
        Assert.True(Until(() => Level == "MainMenu"));
        Engine.Frame();
        Assert.Equal(name, Text(Nick));
        // Avatar2 chosen at sign-up must come back as the sprite of avatar texture 2 on the main
        // menu.
        Assert.Same(AvatarManager.GetAvatarTexture(2), GameObject.Find(Pic).GetComponent<Image>().sprite.texture);

        // Another new guest asking for that nickname is refused by the server.
        Start();
        Run("type Canvas/SignUp/Nickname " + name);
        Run("click Canvas/SignUp/Register");
        // Unlike the invalid nickname, this refusal needs a wait and arrives as a message box,
        // while the sign-up panel stays open.
        Assert.True(Until(() => Box() == "Unable to login!"));
        Assert.True(Active("Canvas/SignUp"));
    }

    [Fact]
    public void AfterLogoutTheStoredGuestLogsIn()
    {
        string name = SignUp();
        // The guest id is read before logging out so it can be compared with the connection's user
        // id after the automatic login.
        string guest = PlayerProfile.GuestId;
        Menu("Settings", "Settings");
        Run("click Canvas/Panel/Logout");
        Assert.True(Until(() => Level == "Authentication"));
        Engine.Frame();
        // With an account stored, Authentication shows no sign-up panel and logs that guest in,
        // showing this message meanwhile.
        Assert.False(Active("Canvas/SignUp"));
        Assert.Equal("Logging you in...", Text("Canvas/MessageBox/Text"));
        Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
        // A guest's user id is its guest id prefixed with "simple"; the leaderboard and Facebook
        // tests build ids the same way.
        Assert.Equal("simple" + guest, Constants.client.ConnectUserId);
        Assert.Equal(name, Text(Nick));
    }

    [Fact]
    public void MainMenuShowsTheServersProfile_AndTheCoinsLostAtATable()
    {
        SignUp();
        // The lobby refresh: 10,000 to start and the day's reward of 1,000.
        Assert.True(Until(() => Text(Coin) == "$11,000", 2));
        Assert.Equal("Level - 1", Text("Canvas/BottomPanel/BasicDetails/LevelLabel"));
        Assert.Equal("Hands Played : 0", Text("Canvas/BottomPanel/GameDetails/HandPanel/HandPlayed"));
        Assert.Equal("Hands Won : 0", Text("Canvas/BottomPanel/GameDetails/HandPanel/HandWon"));
        Assert.Equal("$0", Text("Canvas/BottomPanel/GameDetails/AmountPanel/BestWonAmount"));
        // With no hands played, the first best-hand card shows the sprite named "none".
        Assert.Equal("none", GameObject.Find("Canvas/BottomPanel/GameDetails/BestHand/CardPanel/Card0").GetComponent<Image>().sprite.name);

        // We sit in the big blind opposite the stand-in dealer and go back to the lobby mid-hand.
        JoinPrivate("1357", "PrivateRoom");
        // A 400 buy-in in seat 2 puts us in the big blind, so the stack label shows the $40 blind
        // once the hand starts.
        Sit(2, 400);
        Assert.True(Until(() => Text("/Table/Seat2/Stack/Amount") == "$40", 10));
        Run("click Canvas/Buttons/Exit");
        Run("click Canvas/ExitPanel/Lobby");
        Assert.True(Until(() => Box() == "Are you sure?"));
        Run("click Canvas/MessageBox/Yes");
        Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
        // Leaving mid-hand loses the posted big blind, and the hand still counts as played.
        Assert.True(Until(() => Box() == "You lost $40 in your last match."));
        Assert.Equal("Hands Played : 1", Text("Canvas/BottomPanel/GameDetails/HandPanel/HandPlayed"));
        // 11,000 less the 40 blind gives the $10,960 shown after the lobby refresh.
        Assert.True(Until(() => Text(Coin) == "$10,960", 2));
    }

    [Fact]
    public void DailyRewardWindowOnceADay_AndLoginTimer()
    {
        SignUp();
        Assert.True(Until(() => Open("Canvas/RewardWindow")));
        Assert.Equal("Congratulations!\n You Earned 1000", Text("Canvas/RewardWindow/Text"));
        // The login timer shows hours, minutes and seconds as two digits each.
        Assert.Matches(@"^\d\d:\d\d:\d\d$", Text("Canvas/TopPanel/Timer"));
        Run("click Canvas/RewardWindow/Close");
        Assert.True(Until(() => Closed("Canvas/RewardWindow")));

        // The next refresh (back from Canje) pays no second reward; the button still shows it.
        Menu("Canje", "Canje");
        Run("click Canvas/Panel/Back");
        Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
        // After 1.2 more seconds the coins are still 11,000, so this refresh added no second
        // reward and the reward window stayed closed.
        Engine.RunFor(1.2);
        Assert.Equal("$11,000", Text(Coin));
        Assert.True(Closed("Canvas/RewardWindow"));
        // The reward window can still be opened by hand from the top panel.
        Run("click Canvas/TopPanel/DailyReward");
        Assert.True(Until(() => Open("Canvas/RewardWindow")));
    }

    [Fact]
    public void LeaderboardRanksTheWinners()
    {
        SignUp();
        // Twenty players, each at a table of their own, go all in against the stand-in opponent;
        // winners (ties too) enter the leaderboard. None winning has odds of about one in a million.
        Dictionary<string, int> won = new Dictionary<string, int>();
        List<Connection> tables = new List<Connection>();
        for (int i = 0; i < 20; i++)
        {
            string user = Unique("lead");
            // Each player logs in under a fresh name and gets a table of its own, so every table
            // pits one player against the server's opponent.
            Connection c = Join(Login(user), Unique("lead"), "PokerRoom", TableData("5"));
            c.OnMessage += (s, m) =>
            {
                // Raising 400, the whole buy-in taken at 595, on each dealt hand puts the player
                // all in.
                if (m.Type == "Hand")
                    c.Send("Raise", 400);
                else if (m.Type == "PotWon" && m.GetString(1) == "simple" + user)
                    won[user] = m.GetInt(2);
                else if (m.Type == "PotDraw")
                    won[user] = m.GetInt(1) + (m.GetString(4) == "simple" + user ? m.GetInt(3) : 0);
                // Disconnecting after the first result keeps each table to one hand; the wait at
                // 598 ends once every connection has closed.
                if (m.Type == "PotWon" || m.Type == "PotDraw")
                    c.Disconnect();
            };
            c.Send("Ready", user);
            c.Send("TakeSeat", 0, 400);
            tables.Add(c);
        }
        Assert.True(Until(() => tables.All(c => !c.Connected), 15));
        Assert.NotEmpty(won);

        Menu("Leaderboard", "Leaderboard");
        Transform rows = GameObject.Find("Canvas/List/Content").transform;
        // Field 0, the rank, is child 0 of the row's child 0; fields 1 and 2 (name and amount) are
        // children 0 and 1 of the row's child 2, so cell(r, 2) reads
        // rows.GetChild(r).GetChild(2).GetChild(1).
        Func<int, int, string> cell = (row, field) => rows.GetChild(row).GetChild(field == 0 ? 0 : 2).GetChild(field == 0 ? 0 : field - 1).GetComponent<Text>().text;
        // The list may fill after the level loads, so the test waits until every winner's name is
        // found in some row.
        Assert.True(Until(() => won.Keys.All(n => Enumerable.Range(0, rows.childCount).Any(r => cell(r, 1) == n))));
        // Numbered from 1, highest amount first; each winner with its winnings.
        long last = long.MaxValue;
        for (int r = 0; r < rows.childCount; r++)
        {
            // An amount such as "$1,200" becomes "1,200" after Trim and 1200 after the commas are
            // removed.
            long amount = long.Parse(cell(r, 2).Trim('$').Replace(",", ""));
            Assert.Equal((r + 1).ToString(), cell(r, 0));
            // last starts at long.MaxValue so the first row always passes; after that, amounts
            // must never rise down the list.
            Assert.True(amount <= last);
            last = amount;
            // Rows of players from other tests are checked only for rank and order.
            if (won.ContainsKey(cell(r, 1)))
                Assert.Equal(Constants.CurrencyString(won[cell(r, 1)]), cell(r, 2));
        }
        Run("click Canvas/Back");
        Assert.True(Until(() => Level == "MainMenu"));
    }

    [Fact]
    public void StorePaidPurchaseCreditsCoins_UnpaidIsCancelled()
    {
        SignUp();
        Menu("Store", "Store");
        // Items are clicked only once the initialize panel is hidden.
        Assert.True(Until(() => !Active("Canvas/InitializePanel")));
        // Only the next purchase is armed as paid, so Item0 is paid and Item1, bought right after,
        // ends cancelled.
        StoreInventory.ArmNextPurchaseAsPaidForTest();
        Run("click Canvas/Items/Item0");
        Assert.True(Until(() => Box() == "$100,000 Purchased."));
        Run("click Canvas/MessageBox/OK");
        Run("click Canvas/Items/Item1");
        Assert.True(Until(() => Box() == "Purchased Cancelled."));
        Run("click Canvas/MessageBox/OK");
        Run("click Canvas/Back");
        Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
        // 11,000 plus the 100,000 of the paid item gives $111,000; the cancelled item adds
        // nothing.
        Assert.True(Until(() => Text(Coin) == "$111,000", 2));
    }

    [Fact]
    public void Settings_NoChange_InvalidName_SaveNameAndAvatar_SwitchKept()
    {
        string name = SignUp();
        Menu("Settings", "Settings");
        Assert.Equal(name, GameObject.Find("Canvas/Panel/Nickname").GetComponent<InputField>().text);
        Assert.Equal("Id: " + PlayerProfile.GuestId, Text("Canvas/Panel/Id"));
        // Switching vibration off and saving with the name and avatar unchanged still reports
        // nothing to update, yet 668 finds the switch kept off.
        Run("toggle Canvas/Panel/Vibration off");
        Run("click Canvas/Panel/Save");
        Assert.True(Until(() => Box() == "Nothing to update."));
        Run("click Canvas/MessageBox/OK");
        // A two-letter nickname is refused through the message box here, not through a panel error
        // text.
        Run("type Canvas/Panel/Nickname ab");
        Run("click Canvas/Panel/Save");
        Assert.True(Until(() => Box() == "Nickname is invalid!"));
        Run("click Canvas/MessageBox/OK");

        string newName = Unique("New");
        Run("type Canvas/Panel/Nickname " + newName);
        Run("click Canvas/Panel/ProfilePic");
        Assert.True(Until(() => Open("Canvas/AvatarPanel")));
        Run("click Canvas/AvatarPanel/Avatar4");
        Run("click Canvas/AvatarPanel/Close");
        Run("click Canvas/Panel/Save");
        Assert.True(Until(() => Box() == "Changes Saved."));
        Run("click Canvas/Panel/Back");
        Assert.True(Until(() => Level == "MainMenu"));
        Engine.Frame();
        Assert.Equal(newName, Text(Nick));
        Assert.Same(AvatarManager.GetAvatarTexture(4), GameObject.Find(Pic).GetComponent<Image>().sprite.texture);
        Menu("Settings", "Settings");
        // global:: picks the Toggle in the global namespace, since UnityEngine.UI also brings a
        // Toggle into scope.
        Assert.False(GameObject.Find("Canvas/Panel/Vibration").GetComponent<global::Toggle>().IsOn);
    }

    [Fact]
    public void CanjeIssuesACouponThroughParseServer_NotBeyondTheCoins()
    {
        SignUp();
        Menu("Canje", "Canje");
        // The 11,000 after sign-up is the starting 10,000 plus the day's reward.
        Assert.Equal("Coins $11,000", Text("Canvas/Panel/Points"));
        // Asking for 20,000 against 11,000 coins is refused before any coupon is made.
        Run("type Canvas/Panel/Coins 20000");
        Run("click Canvas/Panel/Redeem");
        Assert.True(Until(() => Box() == "Insufficient money!"));
        Run("click Canvas/MessageBox/OK");
        Run("type Canvas/Panel/Coins 2500");
        Run("click Canvas/Panel/Redeem");
        // The coupon comes back from the server, so this wait is allowed 10 rather than the
        // default.
        Assert.True(Until(() => Box() != null && Box().StartsWith("Valid for 2500.\nCupon: "), 10));
        // 11,000 less the 2,500 redeemed leaves $8,500.
        Assert.Equal("Coins $8,500", Text("Canvas/Panel/Points"));

        // The coupon is stored on the server under the id shown.
        string id = Box().Split('\n')[1].Substring(7);
        // Without these variables the test uses a local Parse Server address and the application
        // id "poker".
        string url = Environment.GetEnvironmentVariable("PARSE_SERVER_URL") ?? "http://127.0.0.1:1337/parse";
        // A Parse Server REST GET on /classes/App_tokens/<objectId>, with the application id
        // header, returns that stored object as JSON.
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url + "/classes/App_tokens/" + id);
        request.Headers.Add("X-Parse-Application-Id", Environment.GetEnvironmentVariable("PARSE_APP_ID") ?? "poker");
        using (HttpClient http = new HttpClient())
        using (JsonDocument coupon = JsonDocument.Parse(http.Send(request).EnsureSuccessStatusCode().Content.ReadAsStream()))
        {
            Assert.Equal(2500, coupon.RootElement.GetProperty("points").GetInt32());
            Assert.Equal(PlayerProfile.UniqueId, coupon.RootElement.GetProperty("app_user").GetString());
        }

        // An amount refused while a coupon is being saved leaves that coupon's
        // value alone.
        Run("click Canvas/MessageBox/OK");
        Run("type Canvas/Panel/Coins 1000");
        Run("click Canvas/Panel/Redeem");
        Run("type Canvas/Panel/Coins 20000");
        Run("click Canvas/Panel/Redeem");
        // The second, refused amount leaves the pending coupon's value at 1000, and only that 1000
        // leaves the coins: 8,500 less 1,000 gives 7,500.
        Assert.True(Until(() => Box() != null && Box().StartsWith("Valid for 1000.\nCupon: "), 10));
        Assert.Equal("Coins $7,500", Text("Canvas/Panel/Points"));
    }

    [Fact]
    public void FacebookLink_NewUserTakesTheGuest_ExistingUserKeepsItsOwn()
    {
        string fbId = Unique("7");
        // These variables are set before signing up and cleared in the finally block, so later
        // tests in the process find none.
        Environment.SetEnvironmentVariable("FB_USER_ID", fbId);
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ana");
        try
        {
            string name = SignUp();
            string guest = PlayerProfile.GuestId;
            Run("click \"Canvas/BottomPanel/Button Panel/Facebook Panel/Facebook\"");
            Assert.True(Until(() => !Active("Canvas/BottomPanel/Button Panel/Facebook Panel") && Lobby.dataUpdated));
            Assert.True(Until(() => Closed("Canvas/FbLoginPanel")));
            // After linking, the profile's unique id is the Facebook id prefixed with "fb".
            Assert.Equal("fb" + fbId, PlayerProfile.UniqueId);
            DatabaseObject moved = null, left = null;
            Constants.client.BigDB.Load("PlayerObjects", "fb" + fbId, r => moved = r, null);
            Constants.client.BigDB.Load("PlayerObjects", "simple" + guest, r => left = r, null);
            Assert.True(Until(() => moved != null));
            Assert.Equal(name, moved.GetString("nickname"));
            // The guest's player object is checked for absence once the Facebook one has loaded.
            Assert.Null(left);

            // The guest account went with the link: logging out leads to sign-up. A second guest
            // links to the now existing Facebook user, named from Facebook, and stays stored.
            Menu("Settings", "Settings");
            Run("click Canvas/Panel/Logout");
            Assert.True(Until(() => Level == "Authentication"));
            Engine.Frame();
            Assert.True(Active("Canvas/SignUp"));
            Run("type Canvas/SignUp/Nickname " + Unique("Job"));
            Run("click Canvas/SignUp/Register");
            Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
            Run("click \"Canvas/BottomPanel/Button Panel/Facebook Panel/Facebook\"");
            Assert.True(Until(() => !Active("Canvas/BottomPanel/Button Panel/Facebook Panel") && Lobby.dataUpdated && Text(Nick) == "Ana"));
            // Unlike the first guest, the second one linked to an existing Facebook user and stays
            // stored as a guest account.
            Assert.True(PlayerProfile.AnyGuestAccountFound);
        }
        finally
        {
            // Logging out of Facebook and clearing the variables runs even when an assertion
            // fails, so the next test starts without a Facebook user.
            FB.Logout();
            Environment.SetEnvironmentVariable("FB_USER_ID", null);
            Environment.SetEnvironmentVariable("FB_USER_NAME", null);
        }
    }
}
