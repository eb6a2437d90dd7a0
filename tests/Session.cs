// Shared steps of the job tests: a fresh start through the host's level builders, and the host's
// own commands, typed as a user types them.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

static class Session
{
    // The job tests' private tables ("code:seats:speed:tier"; 77 has no seat, so it is full). The
    // server stand-in reads the setting once, when first touched: set before any test runs.
    [ModuleInitializer]
    internal static void SetPrivateTables()
    {
        Environment.SetEnvironmentVariable("POKER_PRIVATE_TABLES", "1234:5:0:0,1357:5:0:0,2468:5:1:0,99:9:0:2,77:0:0:0");
    }

    public static string Level
    {
        get { return Application.loadedLevelName; }
    }

    // Splash, then Authentication after its two seconds (and that level's Start).
    public static void Start()
    {
        Engine.Reset();
        Levels.RegisterAll();
        Engine.LoadLevel("Splash");
        Assert.True(Until(() => Level == "Authentication"));
        Engine.Frame();
    }

    // A fresh start and a new guest (a nickname nobody has) in the main menu, with the server's
    // data shown; returns the nickname.
    public static string SignUp()
    {
        Start();
        string name = RuleTests.Unique("Job");
        Run("type Canvas/SignUp/Nickname " + name);
        Run("click Canvas/SignUp/Register");
        Assert.True(Until(() => Level == "MainMenu" && Lobby.dataUpdated));
        return name;
    }

    // Runs one host command; it must neither fail nor be refused.
    public static void Run(string line)
    {
        StringWriter output = new StringWriter();
        Commands.Run(line, output);
        Assert.Equal("> " + line + Environment.NewLine, output.ToString());
    }

    public static bool Until(Func<bool> condition, double seconds = 5)
    {
        return Engine.RunUntil(condition, seconds);
    }

    public static bool Active(string path)
    {
        return GameObject.Find(path) != null;
    }

    // A panel that scales in and out: fully shown, or hidden.
    public static bool Open(string path)
    {
        return GameObject.Find(path).transform.localScale.x == 1f;
    }

    public static bool Closed(string path)
    {
        return GameObject.Find(path).transform.localScale.x == 0f;
    }

    public static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<Text>() != null ? go.GetComponent<Text>().text : go.GetComponent<TextMesh>().text;
    }

    // The message box's text while it is shown, else null.
    public static string Box()
    {
        return Open("Canvas/MessageBox") ? Text("Canvas/MessageBox/Text") : null;
    }

    public static void Menu(string button, string level)
    {
        Run("click \"Canvas/BottomPanel/Button Panel/" + button + "\"");
        Assert.True(Until(() => Level == level));
        Engine.Frame();
    }

    // From the main menu to a private table by its code; the table has welcomed us.
    public static void JoinPrivate(string code, string level)
    {
        Run("click \"Canvas/BottomPanel/Button Panel/PrivateTable\"");
        Assert.True(Until(() => Open("Canvas/PrivateTablePanel")));
        Run("type Canvas/PrivateTablePanel/Code " + code);
        Run("click Canvas/PrivateTablePanel/Join");
        Assert.True(Until(() => Level == level && Text("Canvas/TableDetails/Text") != ""));
    }

    public static void Sit(int seat, int amount)
    {
        Run("click /Table/Seat" + seat + "/SitButton");
        Assert.True(Until(() => Open("Canvas/BuyInPanel")));
        Run("slide Canvas/BuyInPanel/Details/Slider " + amount);
        Run("click Canvas/BuyInPanel/BuyIn");
    }

    // What a seat shows: the player's name (null when empty), hand money, and whether it wears the crown.
    public static string Name(int seat)
    {
        return Text("/Table/Seat" + seat + "/TextFrame/Name");
    }

    public static int Money(int seat)
    {
        return int.Parse(Text("/Table/Seat" + seat + "/TextFrame/Money").Trim('$').Replace(",", ""));
    }

    public static bool Crowned(int seat)
    {
        return GameObject.Find("/Table/Seat" + seat + "/Crown").transform.localScale.x > 0f;
    }

    public static string[] Crowns(int seats)
    {
        return Enumerable.Range(0, seats).Where(Crowned).Select(Name).ToArray();
    }
}
