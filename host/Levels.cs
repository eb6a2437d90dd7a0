// The example host's stand-in for the game's Unity scenes: one builder per level, creating just the
// objects, children and components that level's scripts find or hold, wired as the scene would be,
// with blank placeholder art.
using System;
using UnityEngine;
using UnityEngine.UI;
using PokerUI;
using UIToggle = UnityEngine.UI.Toggle;

public static class Levels
{
    /// <summary>
    /// Sets the number of avatar textures, sign-up sprites, avatar buttons and avatar frames below,
    /// so indices 0 to 5 are used throughout.
    /// </summary>
    const int AvatarCount = 6;
    /// <summary>
    /// Filled on first read of Cards, which also sets cardBack; cardBack stays null until that
    /// read.
    /// </summary>
    static Sprite[] cards;
    static Sprite cardBack;

    /// <summary>
    /// Builders are passed as delegates, so nothing is created until Engine runs them. Game and
    /// PrivateRoom build the same 5-seat table, and Game_9 and PrivateRoom_9 the same 9-seat one.
    /// </summary>
    public static void RegisterAll()
    {
        Engine.RegisterLevel("Splash", BuildSplash);
        Engine.RegisterLevel("Authentication", BuildAuthentication);
        Engine.RegisterLevel("MainMenu", BuildMainMenu);
        Engine.RegisterLevel("Leaderboard", BuildLeaderboard);
        Engine.RegisterLevel("Store", BuildStore);
        Engine.RegisterLevel("Settings", BuildSettings);
        Engine.RegisterLevel("Canje", BuildCanje);
        Engine.RegisterLevel("Tournament", () => BuildTable(9, true));
        Engine.RegisterLevel("PrivateRoom", () => BuildTable(5, false));
        Engine.RegisterLevel("PrivateRoom_9", () => BuildTable(9, false));
        Engine.RegisterLevel("Game", () => BuildTable(5, false));
        Engine.RegisterLevel("Game_9", () => BuildTable(9, false));
    }

    #region Levels
    static void BuildSplash()
    {
        // The splash camera gets no BackButtonManager.
        InitializeComponent init = MainObject(false).AddComponent<InitializeComponent>();
        init.coreEvents = Engine.Prefab("CoreEvents");
        init.storeEvents = Engine.Prefab("StoreEvents");
        init.storeInterface = Engine.Prefab("PokerStoreInterface");
        // The store interface prefab gets its PokerStoreInterface here, so InitializeComponent
        // holds a prefab that already has it.
        init.storeInterface.AddComponent<PokerStoreInterface>();

        Make<LoginTimer>(null, "LoginTimer");
        AvatarManager avatars = Make<AvatarManager>(null, "AvatarManager");
        // Every avatar texture and the mask are blank 8×8 textures; later levels read them through
        // AvatarManager.
        avatars.avatarTextures = new Texture2D[AvatarCount];
        for (int i = 0; i < AvatarCount; i++)
            avatars.avatarTextures[i] = new Texture2D(8, 8);
        avatars.maskTexture = new Texture2D(8, 8);

        AnimationStatics statics = Make<AnimationStatics>(null, "AnimationStatics");
        // Each Curve call takes time/value pairs, so this one rises from 0 at time 0 to 1 at time
        // 1.
        statics.crownShowHide = Curve(0f, 0f, 1f, 1f);
        statics.crownWobbleCurve = Curve(0f, 0.5f, 0.25f, 1f, 0.75f, 0f, 1f, 0.5f);
        // Overshoots to 1.1 at time 0.7 and settles at 1 at time 1, the same curve HelpPanel gets
        // in BuildTable.
        statics.popupShowHideCurve = Curve(0f, 0f, 0.7f, 1.1f, 1f, 1f);
        // DontDestroyOnLoad keeps the curves object across later level loads.
        UnityEngine.Object.DontDestroyOnLoad(statics);

        Aspect(Make(Canvas(), "Logo"));
    }

    static void BuildAuthentication()
    {
        GameObject main = MainObject();
        Authentication auth = main.AddComponent<Authentication>();
        GameObject canvas = Canvas();
        // The sign-up panel starts inactive.
        GameObject panel = Make(canvas, "SignUp", false);
        Aspect(panel);
        panel.AddComponent<Animator>();
        SignUp signUp = auth.signUpPanel = panel.AddComponent<SignUp>();
        signUp.authTarget = main;
        signUp.inputField = Make<InputField>(panel, "Nickname");
        signUp.avatarField = Make<Image>(panel, "Avatar");
        signUp.errorText = Label(panel, "Error");
        signUp.avatarSprites = new Sprite[AvatarCount];
        GameObject avatars = Make(panel, "Avatars");
        for (int i = 0; i < AvatarCount; i++)
        {
            // The per-iteration copy gives each avatar button its own index; a lambda capturing i
            // would see the loop's final value.
            string index = i.ToString();
            signUp.avatarSprites[i] = AvatarManager.GetMaskedSprite(i);
            // The click goes to the panel through SendMessage with the index as a string, as the
            // "send" command would.
            Btn(avatars, "Avatar" + i, () => panel.SendMessage("OnAvatarChange", index));
        }
        Btn(panel, "Register", signUp.RegisterGuest);
        auth.msgBox = MsgBox(canvas);
    }

    static void BuildMainMenu()
    {
        GameObject main = MainObject();
        MainMenu menu = main.AddComponent<MainMenu>();
        main.AddComponent<Lobby>();
        LinkAccount link = main.AddComponent<LinkAccount>();
        GameObject canvas = Canvas();
        // Reading Cards here also creates cardBack on first use.
        menu.cards = Cards;
        MessageBox msgBox = menu.msgBox = MsgBox(canvas);
        // The overlay starts inactive and is shared with the tournament and private-table panels
        // below.
        GameObject overlay = menu.uiOverlay = Make(canvas, "UIOverlay", false);

        GameObject bottom = Make(canvas, "BottomPanel");
        Aspect(bottom);
        GameObject basic = Make(bottom, "BasicDetails");
        Button pic = Make<Image>(basic, "ProfilePic").gameObject.AddComponent<Button>();
        Label(basic, "Name");
        Label(basic, "LevelLabel");
        // The coin amount label counts through SmoothText with isGUI set.
        Label(Make(bottom, "CoinDetails"), "Coin").gameObject.AddComponent<SmoothText>().isGUI = true;
        GameObject details = Make(bottom, "GameDetails");
        GameObject hands = Make(details, "HandPanel");
        Label(hands, "HandPlayed");
        Label(hands, "HandWon");
        Label(Make(details, "AmountPanel"), "BestWonAmount");
        GameObject cardPanel = Make(Make(details, "BestHand"), "CardPanel");
        // Five card images for the best hand, named Card0 to Card4.
        for (int i = 0; i < 5; i++)
            Make<Image>(cardPanel, "Card" + i);

        // Child 2 is the Facebook panel (LinkAccount hides it by index).
        GameObject buttons = Make(bottom, "Button Panel");
        // Tournament and PrivateTable are added to this panel at the very end, after index 2, so
        // Facebook Panel keeps the index LinkAccount uses.
        Send(buttons, "Leaderboard", main, "BtnLeaderboard");
        Send(buttons, "Store", main, "BtnStore");
        // The Facebook panel starts inactive, and its button calls LinkAccount directly.
        Btn(Make(buttons, "Facebook Panel", false), "Facebook", link.BtnFacebookLogin);
        Btn(buttons, "Settings", menu.BtnSettings);
        Btn(buttons, "Canje", menu.BtnCanje);

        GameObject top = Make(canvas, "TopPanel");
        Btn(top, "DailyReward", menu.BtnDailyReward);
        menu.timerLable = Label(top, "Timer");
        PanelDisplay rewardWindow = Panel(canvas, "RewardWindow");
        DailyReward reward = rewardWindow.gameObject.AddComponent<DailyReward>();
        reward.rewardWindow = rewardWindow;
        reward.rewardText = Label(rewardWindow.gameObject, "Text");
        // Close calls the same BtnDailyReward handler as the DailyReward button in the top panel.
        Btn(rewardWindow.gameObject, "Close", menu.BtnDailyReward);

        ProfilePanel profile = Make<ProfilePanel>(canvas, "ProfilePanel");
        profile.anim = profile.gameObject.AddComponent<Animator>();
        // The profile picture button sends ToggleProfilePanel by name to the profile panel.
        pic.onClick.AddListener(() => profile.SendMessage("ToggleProfilePanel"));

        PanelDisplay fbPanel = Panel(canvas, "FbLoginPanel");
        FbLoginPanel fbLogin = link.popUpBox = fbPanel.gameObject.AddComponent<FbLoginPanel>();
        fbLogin.msgText = Label(fbPanel.gameObject, "Text");
        // FbLoginPanel holds the close button's GameObject, not the Button.
        fbLogin.closeButton = Btn(fbPanel.gameObject, "Close", link.BtnClose).gameObject;
        link.defaultProfilePic = AvatarManager.GetAvatarTexture(0);

        // One fade effect is shared by the menu, the tournament panel and the private-table panel.
        FadeEffect fade = menu.fadeEffect = Fade(canvas);

        PanelDisplay tourneyPanel = Panel(canvas, "TournamentPanel");
        GameObject tp = tourneyPanel.gameObject;
        TournamentUI tourney = tp.AddComponent<TournamentUI>();
        tourney.manager = main;
        tourney.popUp = tourneyPanel;
        tourney.uiOverlay = overlay;
        tourney.fadeEffect = fade;
        tourney.msgBox = msgBox;
        tourney.buyIn = Label(tp, "BuyIn");
        tourney.entryFee = Label(tp, "EntryFee");
        tourney.winningAmount = Label(tp, "WinningAmount");
        // Four tier toggles and two speed toggles, each group with only one on at a time and
        // reporting its index to TournamentUI.
        tourney.tierToggles = Toggles(tp, "Tier", 4, tourney.OnTournamentTypeChange);
        tourney.speedToggles = Toggles(tp, "Speed", 2, tourney.OnSpeedChange);
        tourney.joinButton = Btn(tp, "Join", tourney.BtnJoinTournamentRoom);
        Btn(tp, "Info", tourney.BtnShowTournamentInfo);
        Btn(tp, "Close", tourneyPanel.Hide);
        PanelDisplay info = tourney.tournamentInfoPopUp = Panel(canvas, "TournamentInfo");
        tourney.tourneyAmt = Label(info.gameObject, "Amount");
        Btn(info.gameObject, "Close", tourney.BtnHideTournamentInfo);
        // Opening the tournament panel only calls PanelDisplay.Show; no TournamentUI method is
        // involved.
        Btn(buttons, "Tournament", tourneyPanel.Show);

        PanelDisplay privatePanel = Panel(canvas, "PrivateTablePanel");
        GameObject pp = privatePanel.gameObject;
        PrivateTableUI privateTable = pp.AddComponent<PrivateTableUI>();
        privateTable.manager = main;
        privateTable.messageBox = msgBox;
        privateTable.inputField = Make<InputField>(pp, "Code");
        privateTable.errorText = Label(pp, "Error");
        privateTable.fadeEffect = fade;
        privateTable.uiOverlay = overlay;
        Btn(pp, "Join", privateTable.BtnJoinRoom);
        Btn(pp, "Close", privateTable.BtnHidePrivateTablePanel);
        Btn(buttons, "PrivateTable", privateTable.BtnShowPrivateTablePanel);
    }

    static void BuildLeaderboard()
    {
        Leaderboard board = MainObject().AddComponent<Leaderboard>();
        GameObject canvas = Canvas();
        board.loadingImage = Make<Image>(canvas, "Loading");
        // The error label starts inactive with its message already set.
        board.errorText = Label(canvas, "Error", "Could not load the leaderboard.", false);
        GameObject list = Make(canvas, "List");
        Aspect(list);
        // The list content is cast to RectTransform; Make gave it one because Canvas is a
        // RectTransform and so is every child made below it.
        board.contentHeader = (RectTransform)Make(list, "Content").transform;

        GameObject local = Make(canvas, "LocalPlayer");
        Label(Make(local, "Rank"), "Text");
        Make<Image>(local, "Avatar");
        Label(local, "Name");
        Label(local, "Amount");
        board.localPlayerObj = local;

        GameObject row = board.scorePrefab = Engine.Prefab("ScoreRow");
        // The RectTransform is added before the children, because Make gives children a
        // RectTransform only when their parent already has one.
        row.AddComponent<RectTransform>();
        Label(Make(row, "Rank"), "Text");
        Make<Image>(Make(row, "Avatar"), "Image");
        GameObject rowDetails = Make(row, "Details");
        Label(rowDetails, "Name");
        Label(rowDetails, "Amount");

        // The Back button calls the leaderboard directly, not through the camera's
        // BackButtonManager.
        Btn(canvas, "Back", board.BtnBack);
        board.fadeEffect = Fade(canvas);
    }

    static void BuildStore()
    {
        Store store = MainObject().AddComponent<Store>();
        GameObject canvas = Canvas();
        store.messageBox = MsgBox(canvas);
        GameObject init = store.initializePanel = Make(canvas, "InitializePanel");
        Make<Image>(init, "Spinner");
        Label(init, "Text", "Connecting...");
        GameObject items = Make(canvas, "Items");
        Aspect(items);
        // One price label per entry of Constants._ItemIds, so an item is added by extending that
        // array.
        store.itemPriceLabels = new Text[Constants._ItemIds.Length];
        for (int i = 0; i < store.itemPriceLabels.Length; i++)
        {
            // The copy gives each purchase button its own index, e.g. Item2 calls
            // BtnPurchaseProduct(2).
            int index = i;
            GameObject item = Btn(items, "Item" + i, () => store.BtnPurchaseProduct(index)).gameObject;
            Label(item, "Name", Constants._ItemIds[i]);
            store.itemPriceLabels[i] = Label(item, "Price");
        }
        Btn(canvas, "Back", store.BtnBack);
        store.fadeEffect = Fade(canvas);
    }

    static void BuildSettings()
    {
        Settings settings = MainObject().AddComponent<Settings>();
        GameObject canvas = Canvas();
        GameObject panel = Make(canvas, "Panel");
        Aspect(panel);
        // Settings uses the project's Toggle, not the UI one; "toggle" in Commands clicks it.
        settings.musicToggle = Switch(panel, "Music", settings.OnMusicStatusChange);
        settings.vibrationToggle = Switch(panel, "Vibration", settings.OnVibrationStatusChange);
        settings.notificationToggle = Switch(panel, "Notification", settings.OnNotificationStatusChange);
        settings.nicknameInputField = Make<InputField>(panel, "Nickname");
        settings.avatarImage = Make<Image>(panel, "ProfilePic");
        // Tapping the profile picture opens the avatar panel, whose choice comes back through
        // SetAvatar.
        settings.avatarImage.gameObject.AddComponent<Button>().onClick.AddListener(settings.OpenProfilePicPanel);
        settings.idLabel = Label(panel, "Id");
        Btn(panel, "Save", settings.SaveChanges);
        Btn(panel, "Logout", settings.Logout);
        Btn(panel, "Back", settings.CloseSettingWindow);
        settings.avatarPanel = AvatarPanel(canvas, settings.SetAvatar);
        settings.msgBox = MsgBox(canvas);
        settings.fadeEffect = Fade(canvas);
    }

    static void BuildCanje()
    {
        // Same layout as Settings, without switches, with a points label and a coin input.
        Cangear canje = MainObject().AddComponent<Cangear>();
        GameObject canvas = Canvas();
        GameObject panel = Make(canvas, "Panel");
        Aspect(panel);
        canje.pointsLabel = Label(panel, "Points");
        canje.coinsInputField = Make<InputField>(panel, "Coins");
        canje.avatarImage = Make<Image>(panel, "ProfilePic");
        canje.avatarImage.gameObject.AddComponent<Button>().onClick.AddListener(canje.OpenProfilePicPanel);
        Btn(panel, "Redeem", canje.SaveChanges);
        Btn(panel, "Back", canje.CloseSettingWindow);
        canje.avatarPanel = AvatarPanel(canvas, canje.SetAvatar);
        canje.msgBox = MsgBox(canvas);
        canje.fadeEffect = Fade(canvas);
    }

    // The table levels: Game on private tables (and Game/Game_9 after a switch), Tournament on its
    // own; both read the same scene fields, so they are set through dynamic.
    static void BuildTable(int seatCount, bool tournament)
    {
        GameObject main = MainObject();
        dynamic game = tournament ? (object)main.AddComponent<Tournament>() : main.AddComponent<Game>();
        // Cards must be read before cardBack below and before any Card call, because that first
        // read is what sets cardBack.
        game.cards = Cards;
        game.cardBack = cardBack;

        GameObject table = Make(null, "Table");
        GameObject deck = Make(table, "Deck");
        // The deck sits at (0, 1.5) on the table, with five cards.
        deck.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        for (int i = 1; i <= 5; i++)
            Card(deck, "Card" + i);
        GameObject community = Make(table, "CommunityCards");
        Make(community, "Flop");
        // Flop is at the origin of the community cards, Turn at x 2 and River at x 3.
        Make(community, "Turn").transform.localPosition = new Vector3(2f, 0f, 0f);
        Make(community, "River").transform.localPosition = new Vector3(3f, 0f, 0f);
        // Fields set through dynamic bind at run time; a name or type either class lacks fails
        // only when this line runs.
        game.potParent = Make(table, "Pots").transform;
        game.dealerBtnObj = Make<SpriteRenderer>(table, "DealerButton").transform;

        GameObject[] seats = new GameObject[seatCount];
        SpriteTimer[] timers = new SpriteTimer[seatCount];
        for (int i = 0; i < seatCount; i++)
        {
            seats[i] = Seat(table, i, seatCount, main, deck.transform);
            // Each seat's Timer is found by child name and collected in seat order for the
            // Countdown.
            timers[i] = seats[i].transform.FindChild("Timer").GetComponent<SpriteTimer>();
        }
        game.seats = seats;

        GameObject token = game.tokenPrefab = Engine.Prefab("Token");
        token.AddComponent<SpriteRenderer>();
        token.AddComponent<Tween>();
        GameObject pot = game.potPrefab = Engine.Prefab("Pot");
        SmoothText potAmount = pot.AddComponent<PokerPot>().amtText = Make<SmoothText>(pot, "Amount");
        potAmount.gameObject.AddComponent<TextMesh>();

        GameObject canvas = Canvas();
        ChatManager chat = Make<ChatManager>(canvas, "ChatPanel");
        GameObject chatPanel = chat.gameObject;
        // Scale 0 starts the chat closed; Commands treats it and its buttons as hidden.
        chatPanel.transform.localScale = new Vector3(0f, 0f, 1f);
        chat.contentHeader = (RectTransform)Make(chatPanel, "Content").transform;
        // Index 0 holds the own-message bubble and index 1 the bubble for others.
        chat.chatBubblePrefabs = new GameObject[] { Bubble("OwnBubble"), Bubble("OtherBubble") };
        game.chatBox = Make<InputField>(chatPanel, "Input");
        Send(chatPanel, "Send", main, "BtnChat");
        Btn(chatPanel, "Close", chat.ClosePanel);

        HelpPanel help = Make<HelpPanel>(canvas, "HelpPanel");
        help.transform.localScale = new Vector3(0f, 0f, 1f);
        help.curve = Curve(0f, 0f, 0.7f, 1.1f, 1f, 1f);
        // Starts at its hide position, 600 units below the canvas centre, as well as at scale 0.
        help.transform.localPosition = help.hidePos = new Vector3(0f, -600f, 0f);
        Btn(help.gameObject, "Close", help.Toggle);

        GameObject details = game.tableDetailsPanel = Make(canvas, "TableDetails");
        TableDetailsPanel detailsPanel = details.AddComponent<TableDetailsPanel>();
        detailsPanel.animController = details.AddComponent<Animator>();
        game.fixedText = Label(details, "Text");

        GameObject buttons = Make(canvas, "Buttons");
        Aspect(buttons);
        // The four action buttons start inactive and send their handler names to the camera
        // object.
        game.btnCheck = Send(buttons, "Check", main, "BtnCheck", false).gameObject;
        game.btnCall = Send(buttons, "Call", main, "BtnCall", false).gameObject;
        game.btnRaise = Send(buttons, "Raise", main, "BtnRaise", false).gameObject;
        game.btnFold = Send(buttons, "Fold", main, "BtnFold", false).gameObject;
        game.btnChat = Btn(buttons, "Chat", chat.ToggleChatBox).gameObject;
        game.btnHelp = Btn(buttons, "Help", help.Toggle).gameObject;
        Btn(buttons, "Details", detailsPanel.ToggelPanel);
        Send(buttons, "Exit", main, "BtnBack");

        GameObject exit = Make(canvas, "ExitPanel");
        game.exitPanelAnimController = exit.AddComponent<Animator>();
        Send(exit, "Lobby", main, "BtnLobby");
        Send(exit, "StandUp", main, "BtnStandUp");
        Send(exit, "Switch", main, "BtnSwitch");

        PanelDisplay raise = SliderPanel(canvas, "RaisePanel");
        Send(raise.gameObject, "Raise", main, "BtnRaise");
        PanelDisplay buyIn = SliderPanel(canvas, "BuyInPanel");
        Send(buyIn.gameObject, "BuyIn", main, "BtnBuyIn");
        // Tournament's panel fields take the GameObject and Game's take the RectTransform; the
        // conditional is typed dynamic so either fits.
        game.raisePanel = tournament ? (dynamic)raise.gameObject : (RectTransform)raise.transform;
        game.buyInPanel = tournament ? (dynamic)buyIn.gameObject : (RectTransform)buyIn.transform;

        game.uiPanel = Make(canvas, "UIPanel", false);
        GameObject notice = game.noticeTextBack = Make(canvas, "Notice");
        GameMessageManager messages = notice.AddComponent<GameMessageManager>();
        // The notice label is shared: the game and the GameMessageManager write the same Text.
        game.noticeText = messages.messageText = Label(notice, "Text");
        Countdown countdown = game.timer = Make<Countdown>(canvas, "Countdown");
        countdown.countText = countdown.gameObject.AddComponent<Text>();
        // The timers gathered from the seats, in seat order.
        countdown.seatTimers = timers;
        game.msgBox = MsgBox(canvas);

        if (tournament)
        {
            PanelDisplay winner = Panel(canvas, "WinnerPanel");
            WinnerPanel winnerPanel = game.winnerPanel = winner.gameObject.AddComponent<WinnerPanel>();
            winnerPanel.amountText = Label(winner.gameObject, "Amount");
            deck.AddComponent<Animator>();
            AnimationController deal = game.dealCardAnimController = deck.AddComponent<AnimationController>();
            // Only the tournament deck gets an Animator and a controller set to the DealCards
            // state.
            deal.stateName = "DealCards";
        }
        else
        {
            // The invite button starts inactive, with an icon and a label for the room code.
            GameObject invite = game.btnInvite = Send(buttons, "Invite", main, "BtnInvite", false).gameObject;
            Make<Image>(invite, "Icon");
            Label(invite, "Code");
            PanelDisplay inviteDetails = Panel(canvas, "InviteDetails");
            Label(inviteDetails.gameObject, "Text", "Share the room code with your friends.");
            Btn(inviteDetails.gameObject, "Close", inviteDetails.Hide);
        }
        game.fadeEffect = Fade(canvas);
    }
    #endregion

    #region Parts
    // A seat: the children PlayerSpot looks up by name, its two cards and its sit button; seats go
    // round the table, the middle one (where the local player is shown) at the bottom.
    static GameObject Seat(GameObject table, int index, int count, GameObject main, Transform deck)
    {
        GameObject seat = Make(table, "Seat" + index);
        // The angle falls as index rises, so seats go clockwise on an ellipse of radii 6 and 3.
        // With 5 seats, count / 2 is 2, so seat 2 gets 1.5π at (0, −3), seat 0 gets 2.3π at about
        // (3.53, 2.43), and seat 4 gets 0.7π at about (−3.53, 2.43).
        double angle = Math.PI * (1.5 - 2.0 * (index - count / 2) / count);
        seat.transform.localPosition = new Vector3(6f * (float)Math.Cos(angle), 3f * (float)Math.Sin(angle), 0f);
        PlayerSpot spot = seat.AddComponent<PlayerSpot>();
        GameObject hand = Make(seat, "Hand");
        spot.cards = new Transform[] { Card(hand, "Card1"), Card(hand, "Card2") };
        spot.deckT = deck;
        spot.defaultImg = AvatarManager.GetAvatarTexture(0);
        // Reads AvatarManager._instance, so building a table needs an AvatarManager already
        // created.
        spot.maskImg = AvatarManager._instance.maskTexture;
        Make<TextMesh>(seat, "Text").text = "Empty seat";
        // The click sends BtnTakeSeat with this seat's index as a string.
        Btn(seat, "SitButton", () => main.SendMessage("BtnTakeSeat", index.ToString()));
        // The profile image, name and money start inactive, so an empty seat shows only its "Empty
        // seat" text.
        Make<SpriteRenderer>(Make(seat, "ProfileImgFrame"), "ProfileImg", false);
        GameObject frame = Make(seat, "TextFrame");
        Make<TextMesh>(frame, "Name", false);
        Make<TextMesh>(frame, "Money", false).gameObject.AddComponent<SmoothText>();
        Make<TextMesh>(Make(seat, "Stack"), "Amount").gameObject.AddComponent<SmoothText>();
        SpriteTimer timer = Make<SpriteTimer>(seat, "Timer");
        timer.timeText = timer.gameObject.AddComponent<TextMesh>();
        // The crown starts at scale 0.
        Make<Crown>(seat, "Crown").transform.localScale = new Vector3(0f, 0f, 1f);
        Make<TextMesh>(Make(seat, "ChatBubble", false), "Text");
        Make(seat, "DealerBtnPos");
        return seat;
    }

    static Transform Card(GameObject parent, string name)
    {
        GameObject card = Make(parent, name);
        // Every card starts showing the back.
        card.AddComponent<SpriteRenderer>().sprite = cardBack;
        card.AddComponent<CardUI>();
        card.AddComponent<Tween>();
        return card.transform;
    }

    static GameObject Bubble(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        // The RectTransform comes first so the Name and Message labels get one too.
        prefab.AddComponent<RectTransform>();
        ChatBubble bubble = prefab.AddComponent<ChatBubble>();
        bubble.nameText = Label(prefab, "Name");
        bubble.messageText = Label(prefab, "Message");
        return prefab;
    }

    static PanelDisplay SliderPanel(GameObject canvas, string name)
    {
        PanelDisplay panel = Panel(canvas, name);
        GameObject details = Make(panel.gameObject, "Details");
        Label(details, "Min");
        Label(details, "Max");
        Make<Slider>(details, "Slider");
        // Close only hides the panel, with no game handler.
        Btn(panel.gameObject, "Close", panel.Hide);
        return panel;
    }

    static PanelDisplay AvatarPanel(GameObject canvas, Action<Texture2D> setAvatar)
    {
        PanelDisplay panel = Panel(canvas, "AvatarPanel");
        SettingAvatarPanel frames = panel.gameObject.AddComponent<SettingAvatarPanel>();
        frames.avatarFrame = new Image[AvatarCount];
        for (int i = 0; i < AvatarCount; i++)
        {
            int index = i;
            frames.avatarFrame[i] = Make<Image>(panel.gameObject, "Avatar" + i);
            frames.avatarFrame[i].gameObject.AddComponent<Button>().onClick.AddListener(() =>
            {
                // Picking an avatar passes its texture to the owning screen and marks the picked
                // frame.
                setAvatar(AvatarManager.GetAvatarTexture(index));
                frames.UpdateSelectedSpriteColor(index);
            });
        }
        Btn(panel.gameObject, "Close", panel.Hide);
        return panel;
    }

    // The project's own Toggle (Settings): a button with its check mark as the second child.
    static global::Toggle Switch(GameObject parent, string name, Action onClick)
    {
        global::Toggle toggle = Make<global::Toggle>(parent, name);
        toggle.button = toggle.gameObject.AddComponent<Button>();
        Make<Image>(toggle.gameObject, "Background");
        toggle.checkMark = Make<Image>(toggle.gameObject, "Checkmark");
        // The event is created before a listener is added; AddListener is called on this new
        // instance.
        toggle.OnClick = new Button.ButtonClickedEvent();
        toggle.OnClick.AddListener(onClick);
        return toggle;
    }

    // UI toggles in a toggle group: the first starts on, and one turned on turns the others off;
    // each reports its index on every change, as an inspector-wired event would.
    static UIToggle[] Toggles(GameObject parent, string name, int count, Action<int> onChange)
    {
        UIToggle[] toggles = new UIToggle[count];
        for (int i = 0; i < count; i++)
            toggles[i] = Make<UIToggle>(parent, name + i);
        // The first toggle is turned on before any listener exists, so setup reports no change.
        toggles[0].isOn = true;
        for (int i = 0; i < count; i++)
        {
            int index = i;
            toggles[i].onValueChanged.AddListener(on =>
            {
                // Turning one on switches the others off. Any of those whose listener fires passes
                // on=false, which skips this loop and reports its own index, so the newly chosen
                // index is reported last.
                for (int j = 0; on && j < count; j++)
                {
                    if (j != index)
                        toggles[j].isOn = false;
                }
                onChange(index);
            });
        }
        return toggles;
    }

    static MessageBox MsgBox(GameObject canvas)
    {
        // The box is a hidden panel. Its OK, Yes and No buttons get no listeners here.
        MessageBox box = Panel(canvas, "MessageBox").gameObject.AddComponent<MessageBox>();
        box.msgText = Label(box.gameObject, "Text");
        box.okButton = Make<Button>(box.gameObject, "OK");
        box.yesButton = Make<Button>(box.gameObject, "Yes");
        box.noButton = Make<Button>(box.gameObject, "No");
        return box;
    }

    static FadeEffect Fade(GameObject canvas)
    {
        // The fade object starts inactive and holds its own Image.
        FadeEffect fade = Make<FadeEffect>(canvas, "Fade", false);
        fade.uiImage = fade.gameObject.AddComponent<Image>();
        return fade;
    }

    // Placeholder positions for each screen aspect.
    static void Aspect(GameObject panel)
    {
        AspectAdjustPosition adjust = panel.AddComponent<AspectAdjustPosition>();
        // Offsets grow downward as the aspect gets squarer: −60 at 5:4, −10 at 5:3 and 0 at 16:9.
        adjust.pos5_4 = new Vector3(0f, -60f, 0f);
        adjust.pos4_3 = new Vector3(0f, -50f, 0f);
        adjust.pos3_2 = new Vector3(0f, -30f, 0f);
        adjust.pos16_10 = new Vector3(0f, -20f, 0f);
        adjust.pos5_3 = new Vector3(0f, -10f, 0f);
        adjust.pos16_9 = Vector3.zero;
    }
    #endregion

    #region Helpers
    // The level's main object: the camera (tagged MainCamera), with the level's BackButtonManager.
    static GameObject MainObject(bool backButton = true)
    {
        GameObject main = Make(null, "MainCamera");
        // The MainCamera tag lets Camera.main find this object.
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.AddComponent<CameraAspect>();
        // Splash passes false; every other level gets a BackButtonManager.
        if (backButton)
            main.AddComponent<BackButtonManager>();
        return main;
    }

    static GameObject Canvas()
    {
        GameObject canvas = Make(null, "Canvas");
        // The canvas is a RectTransform, so everything made under it becomes a UI object.
        canvas.AddComponent<RectTransform>();
        return canvas;
    }

    // Children of UI objects are UI objects (RectTransform) too.
    static GameObject Make(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            if (parent.transform is RectTransform)
                go.AddComponent<RectTransform>();
            // SetParent with worldPositionStays false keeps the new object at its local origin
            // under the parent.
            go.transform.SetParent(parent.transform, false);
        }
        // Activity is set after parenting, so an inactive object is inactive inside its parent
        // from the start.
        go.SetActive(active);
        return go;
    }

    static T Make<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        return Make(parent, name, active).AddComponent<T>();
    }

    static Text Label(GameObject parent, string name, string text = "", bool active = true)
    {
        Text label = Make<Text>(parent, name, active);
        label.text = text;
        return label;
    }

    static Button Btn(GameObject parent, string name, Action onClick, bool active = true)
    {
        Button button = Make<Button>(parent, name, active);
        button.onClick.AddListener(onClick);
        return button;
    }

    static Button Send(GameObject parent, string name, GameObject target, string method, bool active = true)
    {
        // The method is looked up by name on the target only when the button is clicked.
        return Btn(parent, name, () => target.SendMessage(method), active);
    }

    // A hidden panel: active, at scale 0.
    static PanelDisplay Panel(GameObject parent, string name)
    {
        GameObject go = Make(parent, name);
        // The panel stays active, so Find reaches it, while Commands.Hidden refuses clicks on its
        // buttons.
        go.transform.localScale = new Vector3(0f, 0f, 1f);
        return go.AddComponent<PanelDisplay>();
    }

    static AnimationCurve Curve(params float[] timeValues)
    {
        // Pairs are time then value; an odd last number is dropped by the integer division, e.g.
        // five numbers give two keys.
        Keyframe[] keys = new Keyframe[timeValues.Length / 2];
        for (int i = 0; i < keys.Length; i++)
            keys[i] = new Keyframe(timeValues[2 * i], timeValues[2 * i + 1]);
        return new AnimationCurve(keys);
    }

    // 52 card faces named like "Ah" (rank = i % 13 from two, suit = i / 13: c, d, h, s), a blank
    // 53rd for the main menu's empty best hand, and the back.
    static Sprite[] Cards
    {
        get
        {
            if (cards == null)
            {
                cards = new Sprite[53];
                for (int i = 0; i < 52; i++)
                    cards[i] = Art("23456789TJQKA"[i % 13] + "cdhs".Substring(i / 13, 1));
                // Index 52 is the blank face, and the back is created with the faces.
                cards[52] = Art("none");
                cardBack = Art("back");
            }
            return cards;
        }
    }

    static Sprite Art(string name)
    {
        Texture2D texture = new Texture2D(8, 8);
        // The full 8×8 texture with a centre pivot at 100 pixels per unit.
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, 8f, 8f), new Vector2(0.5f, 0.5f), 100f);
        // The name is what Commands.Show prints between angle brackets.
        sprite.name = name;
        return sprite;
    }
    #endregion
}
