// Rule tests: the rules and branches the jobs rest on, through the game's own scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    [Theory]
    [InlineData(null, false)]
    [InlineData("abc12", false)]
    [InlineData("1abcde", false)]
    [InlineData("[Ab]12", true)]
    [InlineData("abcdé1", false)]
    public void NicknameValidation(string name, bool valid)
    {
        Assert.Equal(valid, SignUp.IsValidNickName(name));
    }

    // w r y g b c: the token colours in order; values past the sixth wrap round to white.
    [Theory]
    [InlineData(0, 10, "")]
    [InlineData(160, 10, "bgy")]
    [InlineData(1000, 10, "w")]
    [InlineData(600000, 10, "cb")]
    [InlineData(2000000, 3, "ccc")]
    public void TokenSplit(int amount, int maxTokens, string colours)
    {
        Color[] palette = { Color.white, Color.red, Color.yellow, Color.green, Color.blue, Color.cyan };
        // Each letter picks its palette colour, so "" expects an empty array for amount 0.
        Color[] expected = colours.Select(c => palette["wrygbc".IndexOf(c)]).ToArray();
        // maxTokens caps the count: 2000000 with a cap of 3 gives three cyan tokens.
        Assert.Equal(expected, TokenManager.GetTokensForAmount(amount, maxTokens));
    }

    [Fact]
    public void CurrencyStringsIgnoreTheDeviceCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE groups with '.' and marks decimals with ',', so output that follows the current
        // culture would fail these asserts.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("$1,234,567", Constants.CurrencyString(1234567));
            // 5,000,000,000 is past int.MaxValue (2,147,483,647), so the long overload is
            // exercised.
            Assert.Equal("$5,000,000,000", Constants.CurrencyString(5000000000L));
            // A fractional amount keeps two decimals: 1999.5 shows as "$1,999.50".
            Assert.Equal("$1,999.50", Constants.CurrencyString(1999.5));
        }
        finally
        {
            // The culture is process-wide, so it is put back even when an assert throws.
            CultureInfo.CurrentCulture = culture;
        }
    }

    // floor(log2(exp + 2)) exactly: exp 30 gives 5, where Log10 rounding gave 4.
    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 2)]
    [InlineData(6, 3)]
    [InlineData(29, 4)]
    [InlineData(30, 5)]
    public void LevelFromExp(int exp, int level)
    {
        // exp 6 gives log2(8) = 3 exactly; exp 29 gives log2(31) ≈ 4.95, which floors to 4.
        PlayerProfile.Exp = exp;
        Assert.Equal(level, PlayerProfile.Level);
    }

    [Theory]
    [InlineData(12, CardSuit.Clubs, CardRank.Ace)]
    [InlineData(13, CardSuit.Diamonds, CardRank.Two)]
    [InlineData(51, CardSuit.Spades, CardRank.Ace)]
    public void CardFromIndex(int index, CardSuit suit, CardRank rank)
    {
        // The cases fit suit = index / 13 and rank = index % 13, with Two first: 13 is Diamonds
        // Two.
        Card card = Card.FromIndex(index);
        Assert.Equal(index, card.Index);
        Assert.Equal(suit, card.Suit);
        Assert.Equal(rank, card.Rank);
    }

    // Positions are indexed 5:4, 4:3, 3:2, 16:10, 5:3, 16:9; anything else (portrait too) is 16:9.
    // The camera zooms out to 6 up to 3:2.
    [Theory]
    [InlineData(1280, 1024, 0, 6f)]
    [InlineData(1024, 768, 1, 6f)]
    [InlineData(960, 640, 2, 6f)]
    [InlineData(1280, 800, 3, 5f)]
    [InlineData(800, 480, 4, 5f)]
    [InlineData(1366, 768, 5, 5f)]
    [InlineData(720, 1280, 5, 6f)]
    public void AspectChoice(int width, int height, int position, float orthographicSize)
    {
        Engine.Reset();
        Screen.width = width;
        Screen.height = height;
        // The ratio is static, so it is cleared before and after the test to keep one case from
        // carrying into the next.
        AspectAdjustPosition.curAspectRatio = ScreenAspect.None;
        try
        {
            GameObject cam = new GameObject("Main Camera");
            cam.AddComponent<Camera>();
            cam.AddComponent<CameraAspect>();
            GameObject panel = new GameObject("Panel");
            panel.SetActive(false);
            AspectAdjustPosition adjust = panel.AddComponent<AspectAdjustPosition>();
            // Each x equals its ratio's index, so the asserted x names the ratio that was picked.
            adjust.pos5_4 = new Vector3(0f, 0f, 0f);
            adjust.pos4_3 = new Vector3(1f, 0f, 0f);
            adjust.pos3_2 = new Vector3(2f, 0f, 0f);
            adjust.pos16_10 = new Vector3(3f, 0f, 0f);
            adjust.pos5_3 = new Vector3(4f, 0f, 0f);
            adjust.pos16_9 = new Vector3(5f, 0f, 0f);
            // -1 matches no ratio, so a position left unchanged fails the assert.
            panel.transform.localPosition = new Vector3(-1f, 0f, 0f);
            panel.SetActive(true);
            Assert.Equal(position, panel.transform.localPosition.x);
            Assert.Equal(orthographicSize, cam.GetComponent<Camera>().orthographicSize);
        }
        finally
        {
            // Put back to 1280x720 for the tests that follow.
            Screen.width = 1280;
            Screen.height = 720;
            AspectAdjustPosition.curAspectRatio = ScreenAspect.None;
        }
    }

    [Fact]
    public void LeaderboardRankAndHundredPlus()
    {
        Boot();
        Load("Leaderboard");
        Leaderboard board = UnityEngine.Object.FindObjectOfType<Leaderboard>();
        Text rank = board.localPlayerObj.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        // The server's list: this new guest has no entry yet.
        Assert.True(Engine.RunUntil(() => !board.loadingImage.gameObject.activeSelf, 5));
        Assert.Equal("100+", rank.text);
        // A guest's key carries the "simple" prefix; a Facebook key is the unique id itself.
        board.SendMessage("OnLeaderboardRetrive", new[] { Entry("simpleother"), Entry("simple" + PlayerProfile.UniqueId) });
        // The rank is the 1-based place of the matching row: second in the list shows "2".
        Assert.Equal("2", rank.text);
        board.SendMessage("OnLeaderboardRetrive", new[] { Entry(PlayerProfile.UniqueId), Entry("simpleother") });
        Assert.Equal("1", rank.text);
        // No list at all (the service failed): the error text shows.
        Assert.False(board.errorText.gameObject.activeSelf);
        board.SendMessage("OnLeaderboardRetrive", null);
        Assert.True(board.errorText.gameObject.activeSelf);
    }

    [Fact]
    public void ChatHistoryKeepsAMessageHoldingColonsWhole()
    {
        Engine.Reset();
        GameObject root = new GameObject("ChatPanel");
        // Inactive until the header and prefabs are set, so the manager does not start without
        // them.
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        ChatManager chat = root.AddComponent<ChatManager>();
        chat.contentHeader = Child(root, "Content").AddComponent<RectTransform>();
        // Index 0 is the own bubble and index 1 is the other player's.
        chat.chatBubblePrefabs = new[] { Bubble("Own"), Bubble("Other") };
        root.SetActive(true);

        // Only the first two colons split the line; the rest, "5:30" included, stays in the
        // message.
        chat.FeedTextToChatHistory("Ann:Bob:meet at 5:30");
        chat.FeedTextToChatHistory("Ann:Ann:ok");
        // Bubbles are added under the header in feed order.
        ChatBubble other = chat.contentHeader.GetChild(0).GetComponent<ChatBubble>();
        ChatBubble own = chat.contentHeader.GetChild(1).GetComponent<ChatBubble>();
        Assert.Equal(new[] { "Other(Clone)", "Bob", "meet at 5:30" }, new[] { other.name, other.nameText.text, other.messageText.text });
        Assert.Equal(new[] { "Own(Clone)", "Ann", "ok" }, new[] { own.name, own.nameText.text, own.messageText.text });
    }

    // The register step fails when another player takes the guest id the GuestID room handed out
    // before the account is made: three tries, then false, once.
    [Fact]
    public void GuestRegistrationRegisterStepReportsFalseOnceAfterThreeFailures()
    {
        Engine.Reset();
        Engine.Frame();
        List<bool> results = new List<bool>();
        GuestRegistration.RegisterNewGuest(results.Add);
        Assert.True(Engine.RunUntil(() => results.Count > 0, 5));
        Assert.Equal(new[] { true }, results);
        // Substring(5) drops the "guest" prefix, so "guest41" gives "guest42", the id the next
        // registration is handed.
        string next = "guest" + (int.Parse(PlayerProfile.GuestId.Substring(5)) + 1);

        results.Clear();
        System.IO.TextWriter stdout = Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        Console.SetOut(log);
        try
        {
            GuestRegistration.RegisterNewGuest(results.Add);
            Engine.Frame();
            Engine.Frame();
            // The two frames let the GuestID room hand out the id before its account is made;
            // registering that exact name here makes every register try collide.
            Login(next);
            // 0.3 s covers all three register tries; if results were read earlier, they would
            // still be empty.
            Engine.RunFor(0.3);
        }
        finally
        {
            // Restored in finally so a failing assert cannot leave later tests writing into the
            // captured log.
            Console.SetOut(stdout);
        }
        Assert.Equal(new[] { false }, results);
        // Split yields one more piece than there are matches, so 4 pieces means exactly three
        // failure lines.
        Assert.Equal(3, log.ToString().Split("Failed to Register").Length - 1);
        // The taken name must never become this guest's id.
        Assert.NotEqual(next, PlayerProfile.GuestId);
    }

    // The stand-in's "guestregister" never refuses, so the guest step's failure handler is
    // called as the service would call it, with an error the service really gave.
    [Fact]
    public void GuestRegistrationGuestStepReportsFalseOnceAfterThreeFailures()
    {
        Engine.Reset();
        Engine.Frame();
        PlayerIOError error = null;
        // An unknown user with a wrong password gives a real service error to pass to the handler.
        PlayerIO.Authenticate(Constants.gameId, "public", new Dictionary<string, string> { { "username", Unique("nobody") }, { "password", "wrong" } },
            null, c => { }, e => error = e);
        Engine.Frame();
        Assert.NotNull(error);

        List<bool> results = new List<bool>();
        GuestRegistration.RegisterNewGuest(results.Add);
        // OnAuthFail is private and static, so it is reached by reflection with a null target.
        MethodInfo onAuthFail = typeof(GuestRegistration).GetMethod("OnAuthFail", BindingFlags.NonPublic | BindingFlags.Static);
        onAuthFail.Invoke(null, new object[] { error });
        onAuthFail.Invoke(null, new object[] { error });
        // Two failures report nothing; only the third calls back, and with false.
        Assert.Empty(results);
        onAuthFail.Invoke(null, new object[] { error });
        Assert.Equal(new[] { false }, results);
    }

    #region Helpers
    // Splash's persistent objects and a newly registered guest (as SignUp leaves it) as Constants.client.
    internal static void Boot()
    {
        Engine.Reset();
        Levels.RegisterAll();
        Engine.LoadLevel("Splash");
        Engine.Frame();
        bool? ok = null;
        GuestRegistration.RegisterNewGuest(r => ok = r);
        // It must both call back and report true.
        Assert.True(Engine.RunUntil(() => ok.HasValue, 5) && ok.Value);
        PlayerProfile.Nickname = "Rulecase";
        PlayerProfile.AvatarIndex = 0;
        PlayerProfile.Coins = 10000;
        PlayerProfile.profileTexture2D = AvatarManager.GetAvatarTexture(0);
    }

    // Loads a level and runs its Start.
    internal static void Load(string level)
    {
        Engine.LoadLevel(level);
        Engine.Frame();
        Engine.Frame();
    }

    internal static Client Login(string username)
    {
        Client client = null;
        // "register" creates the account when needed; a failed or late callback leaves client
        // null, and null is returned.
        PlayerIO.Authenticate(Constants.gameId, "public", new Dictionary<string, string> { { "register", "true" }, { "username", username }, { "password", "pw" } },
            null, c => client = c, e => { });
        Engine.Frame();
        return client;
    }

    internal static Connection Join(Client client, string roomId, string roomType, Dictionary<string, string> data)
    {
        Connection connection = null;
        // The same dictionary serves as room data and join data; the room is created visible.
        client.Multiplayer.CreateJoinRoom(roomId, roomType, true, data, data, c => connection = c, e => { });
        Assert.True(Engine.RunUntil(() => connection != null, 5));
        return connection;
    }

    internal static Dictionary<string, string> TableData(string seats)
    {
        return new Dictionary<string, string> { { "seats", seats }, { "speed", "0" }, { "tier", "0" } };
    }

    internal static string Unique(string prefix)
    {
        // "N" format is 32 hex digits with no dashes; the first 8 keep names short and unlikely to
        // repeat.
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    // The object at path under root, made where missing.
    internal static GameObject Child(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.FindChild(part);
            if (next == null)
            {
                next = new GameObject(part).transform;
                // false keeps the new child's local position, rotation and scale as made.
                next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    static GameObject Bubble(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.AddComponent<RectTransform>();
        ChatBubble bubble = prefab.AddComponent<ChatBubble>();
        bubble.nameText = Child(prefab, "Name").AddComponent<Text>();
        bubble.messageText = Child(prefab, "Message").AddComponent<Text>();
        return prefab;
    }

    // A Leaderboard row as the service's "Amount" index hands it over (rows only come from hands
    // won, which the stand-in deals at random, so a row is made here).
    static DatabaseObject Entry(string key)
    {
        // DatabaseObject's constructor is not public, so a row with key and a winamount of 100 is
        // built by reflection.
        return (DatabaseObject)Activator.CreateInstance(typeof(DatabaseObject), BindingFlags.Instance | BindingFlags.NonPublic, null,
            new object[] { key, new Dictionary<string, object> { { "winamount", 100L } } }, null);
    }
    #endregion
}
