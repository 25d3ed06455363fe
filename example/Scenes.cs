// The scenes as the engine's scene files would hold them: objects, serialized values, prefabs and
// the buttons' listeners. Then the editor step (EditorInitialize) fills the hidden fields.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    // Ball count of each shipped song as its level plays it (from level 4 on a song is played twice).
    static readonly int[] s_notesLevel = { 10, 11, 12, 11, 24, 26, 30, 32, 34, 36, 38, 40, 44, 46, 48, 50, 52, 54, 56, 60, 62, 64, 66, 68, 70, 74, 76, 78, 80 };

    /// <summary>
    /// Maps each scene name to its builder; Program calls this before any LoadScene.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Just2D", BuildJust2D);
        Engine.RegisterScene("TestLaunch", BuildTestLaunch);
    }

    /// <summary>
    /// Every object gets a RectTransform first, then the listed component types. The position is
    /// set after parenting with worldPositionStays false, so x and y are relative to the parent, or
    /// to the world when parent is null.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, params Type[] components)
    {
        GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Each sprite sits on its own 1×1 texture that carries the given name, with its pivot at the
    /// centre.
    /// </summary>
    static Sprite Art(string name) { return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); }

    static Text Label(string name, GameObject parent, float x, float y, string text = "")
    {
        Text label = Make(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, GameObject parent, float x, float y, string sprite)
    {
        Image image = Make(name, parent, x, y).AddComponent<Image>();
        image.sprite = Art(sprite);
        return image;
    }

    /// <summary>
    /// Adds the Button to an object that already exists and hooks the listener. The object keeps
    /// whatever Image it already has.
    /// </summary>
    static Button Press(GameObject go, UnityAction onClick)
    {
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Button ButtonObj(string name, GameObject parent, float x, float y, UnityAction onClick)
    {
        // The object's name doubles as its sprite's name.
        return Press(Picture(name, parent, x, y, name).gameObject, onClick);
    }

    static T Pulse<T>(T component) where T : Component
    {
        // Adds a ScaleAnimation with a maximum scale change of 0.3, then returns the same
        // component so the call can wrap an assignment.
        component.gameObject.AddComponent<ScaleAnimation>().m_fScaleChangeMax = 0.3f;
        return component;
    }

    static ResponseCurve Curve(float[] inputs, float[] outputs)
    {
        ResponseCurve curve = new ResponseCurve();
        curve.Initialize(inputs, outputs);
        return curve;
    }

    static void BuildTestLaunch()
    {
        // Gives the player 57 money and three levels whose progressions are 0.9, 0.75 and 0.4;
        // m_prizesGiven comes from the index, so those levels get 0, 1 and 2.
        TestLaunch test = new GameObject("TestLaunch").AddComponent<TestLaunch>();
        test.m_playerData = new TestLaunch.s_playerData { m_money = 57 };
        test.m_playerData.m_levelData = new[] { 0.9f, 0.75f, 0.4f }.Select((p, i) => new TestLaunch.s_playerData.s_levelData { m_fLevelsProgression = p, m_prizesGiven = i }).ToArray();
    }

    static void BuildJust2D()
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject managers = new GameObject("GameManagers");
        ConfigData config = managers.AddComponent<ConfigData>();
        SaveData save = managers.AddComponent<SaveData>();
        // Pairs map score fractions to star counts: 0→0, 0.3→1, 0.6→2 and 0.9→3. The lookup
        // between the points is ResponseCurve2's.
        save.m_pointsToStars = Curve(new[] { 0f, 0.3f, 0.6f, 0.9f }, new[] { 0f, 1f, 2f, 3f });
        save.m_nNotesLevel = s_notesLevel;
        managers.AddComponent<FacebookMgr>();
        managers.AddComponent<OnlineMgr>();
        MenuFlowManager flow = managers.AddComponent<MenuFlowManager>();
        managers.AddComponent<GoogleAnalyticsV3>();
        managers.AddComponent<Analytics>();
        AdsMgr ads = managers.AddComponent<AdsMgr>();
        config.m_soundsMgr = managers.AddComponent<SoundsMgr>();
        config.m_synth = managers.AddComponent<Synth>();
        // The audio sources' holder is parented under GameManagers without passing false, so it
        // keeps its world position.
        config.m_synth.m_audioSourcesGO = new GameObject("AudioSources");
        config.m_synth.m_audioSourcesGO.transform.SetParent(managers.transform);
        InappPurchase inapp = managers.AddComponent<InappPurchase>();
        FBBar fbBar = managers.AddComponent<FBBar>();

        GameObject canvas = Make("Canvas", null, 0, 0, typeof(Canvas));
        config.m_canvas = canvas.GetComponent<Canvas>();
        config.m_canvasRect = (RectTransform)canvas.transform;

        // Level menu: the buttons along the path, the pointers as their last sibling, rising notes.
        GameObject menu = Make("LevelMenu", canvas);
        config.m_scrLevelMenu = menu;
        MainMenu mainMenu = menu.AddComponent<MainMenu>();
        Make("Notes", menu, 0, 0, typeof(NotesLauncher));
        // MenuPath sits at the same offset as LevelButtons (y −450), and it is handed that parent
        // so it can follow the buttons.
        MenuPath path = Make("MenuPath", menu, 0, -450, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<MenuPath>();
        GameObject buttons = Make("LevelButtons", menu, 0, -450);
        path.m_buttonsParent = buttons;
        mainMenu.m_buttons = buttons;
        // Button i sits at x = 220·sin(0.9·i) and y = 160·(i−1). For example, button1 is at
        // (≈172.3, 0) and button2 at (≈214.2, 160). Button i is child i−1 of LevelButtons.
        for (int i = 1; i <= SaveData.MAX_LEVELS; i++)
        {
            GameObject go = Make("button" + i, buttons, 220 * Mathf.Sin(i * 0.9f), 160 * (i - 1));
            LevelButton levelButton = go.AddComponent<LevelButton>();
            levelButton.m_image = go.AddComponent<Image>();
            levelButton.m_sprite1 = Art("locked");
            levelButton.m_sprite2 = Art("unlocked");
            levelButton.m_sprite3 = Art("lastUnlocked");
            Label("Text", go, 0, 0);
            // m_stars is filled in place, so LevelButton's own array must already hold at least
            // three slots.
            for (int s = 0; s < 3; s++) levelButton.m_stars[s] = Picture("stars" + (s + 1), go, 0, -50, "stars" + (s + 1)).gameObject;
            Press(go, levelButton.Onclick);
            // Runs after the sprites, the label and the stars are set, so EditorInit sees them
            // all.
            levelButton.EditorInit();
        }
        // Made after every button, so for each k, child index k of LevelButtons is button k+1 and
        // Pointers comes after them all.
        GameObject pointers = Make("Pointers", buttons);
        mainMenu.m_pointers = pointers;
        UserPointer userPointer = Make("UserPointer", pointers).AddComponent<UserPointer>();
        userPointer.m_image = userPointer.gameObject.AddComponent<Image>();
        userPointer.m_image.sprite = Art("userPicture");
        Press(userPointer.gameObject, userPointer.Clicked);
        mainMenu.m_userPointer = userPointer.gameObject;

        // Pre-play: the level number, the roulette and its prizes, play and back.
        GameObject play = Make("PrePlay", canvas);
        config.m_scrPlay = play;
        // Every screen but LevelMenu and Hud starts inactive.
        play.SetActive(false);
        Label("LevelNumber", play, 0, 400).gameObject.AddComponent<LevelTxt>();
        PlayMgr playMgr = play.AddComponent<PlayMgr>();
        // Scale pairs are 0→0, 0.3→1.1 and 0.5→1; speed pairs are 0→720, 1.5→60 and 3→30.
        playMgr.m_responseCurveScale = Curve(new[] { 0f, 0.3f, 0.5f }, new[] { 0f, 1.1f, 1f });
        playMgr.m_responseCurveSpeed = Curve(new[] { 0f, 1.5f, 3f }, new[] { 720f, 60f, 30f });
        playMgr.m_roulette = Picture("Roulette", play, 0, 50, "roulette").gameObject;
        playMgr.m_roulettePointer = Picture("RoulettePointer", play, 0, 164, "roulettePointer").gameObject;
        // Six labels sit on a circle of radius 80, 1.047 rad (about 60°) apart. For example, i=1
        // is at (≈69.3, 40), and i=6 is almost straight up at (≈0, 80).
        for (int i = 1; i <= 6; i++) Label("prize" + i, playMgr.m_roulette, 80 * Mathf.Sin(i * 1.047f), 80 * Mathf.Cos(i * 1.047f)).gameObject.AddComponent<RoulettePrize>();
        ButtonObj("PlayButton", play, 0, -300, flow.GotoIngame);
        ButtonObj("BackButton", play, -300, 550, flow.GotoMenuFromPlay);

        // In game: the viewer, the sequencer and the tutorial hands.
        GameObject ingame = Make("InGame", canvas);
        config.m_ingame = ingame;
        ingame.SetActive(false);
        ingame.AddComponent<BallViewer>();
        // The same Sequencer is held by ConfigData and by MainMenu.
        config.m_sequencer = ingame.AddComponent<Sequencer>();
        mainMenu.m_sequencer = config.m_sequencer;
        Picture("BorderBall1", ingame, 0, 0, "border");
        Picture("BorderBall2", ingame, 0, 0, "border");
        Hands hands = Make("Hands", ingame).AddComponent<Hands>();
        // Only the per-side ScaleAnimation arrays are made here; m_hands, m_circles and
        // m_outerCircles are indexed with 0 and 1, so Hands must supply them with at least two
        // slots.
        hands.m_handsScaleL = new ScaleAnimation[3];
        hands.m_handsScaleR = new ScaleAnimation[3];
        for (int i = 0; i < 2; i++)
        {
            // The left side (i=0) is at x −250 and the right at x 250. Hands sit at y −600, and
            // both circles sit at y −453.
            float x = i == 0 ? -250 : 250;
            hands.m_hands[i] = Pulse(Picture(i == 0 ? "HandLeft" : "HandRight", hands.gameObject, x, -600, "hand"));
            hands.m_circles[i] = Pulse(Picture(i == 0 ? "CircleLeft" : "CircleRight", hands.gameObject, x, -453, "circle"));
            hands.m_outerCircles[i] = Pulse(Picture(i == 0 ? "OuterCircleLeft" : "OuterCircleRight", hands.gameObject, x, -453, "outerCircle"));
            // Slots 0, 1 and 2 of each side hold the ScaleAnimations that Pulse added to the hand,
            // the circle and the outer circle.
            ScaleAnimation[] side = i == 0 ? hands.m_handsScaleL : hands.m_handsScaleR;
            side[0] = hands.m_hands[i].GetComponent<ScaleAnimation>();
            side[1] = hands.m_circles[i].GetComponent<ScaleAnimation>();
            side[2] = hands.m_outerCircles[i].GetComponent<ScaleAnimation>();
        }

        // Replay: progress, gold, the redo's price; buy, video and give up.
        GameObject replay = Make("Replay", canvas);
        config.m_scrReplay = replay;
        replay.SetActive(false);
        ReplayMgr replayMgr = replay.AddComponent<ReplayMgr>();
        replayMgr.m_progress = Picture("ReplayProgress", replay, 0, 300, "progress");
        replayMgr.m_goldText = Label("ReplayGold", replay, 0, 200);
        replayMgr.m_price = Label("RedoPrice", replay, 0, 0);
        replayMgr.m_button1 = ButtonObj("BuyRedoButton", replay, 0, -100, replayMgr.BuyRedoButton);
        // Only the GameObject is kept for the video button, unlike m_button1 and m_button2, which
        // keep the Button.
        replayMgr.m_adsButton = ButtonObj("AdRedoButton", replay, 0, -250, replayMgr.AdRedoButton).gameObject;
        replayMgr.m_button2 = ButtonObj("ExitReplayButton", replay, 0, -400, flow.GotoExitFromReplay);

        // Finish: curtain, points and stars, the prize roulette, the friends bar, continue.
        GameObject finish = Make("Finish", canvas);
        config.m_scrFinish = finish;
        finish.SetActive(false);
        FinishMgr finishMgr = finish.AddComponent<FinishMgr>();
        finishMgr.m_courtain = Picture("Curtain", finish, 0, 1400, "curtain").gameObject;
        finishMgr.m_goldText = Pulse(Label("FinishGold", finish, 250, 550));
        finishMgr.m_pointsText = Label("FinishPoints", finish, 0, 450);
        finishMgr.m_RecordText = Label("RecordPoints", finish, 0, 380);
        finishMgr.m_roulette = Picture("FinishRoulette", finish, 0, 0, "roulette").gameObject;
        // Unlike PrePlay's prizes, i runs from 0 and each angle is shifted by 0.52 rad (about
        // 30°). For example, finishPrize1 is at (≈39.8, 69.4).
        for (int i = 0; i < 6; i++) finishMgr.m_prizesArray[i] = Pulse(Label("finishPrize" + (i + 1), finishMgr.m_roulette, 80 * Mathf.Sin(i * 1.047f + 0.52f), 80 * Mathf.Cos(i * 1.047f + 0.52f)));
        PointsAndStars stars = Make("PointsAndStars", finish, 0, 200).AddComponent<PointsAndStars>();
        stars.m_stars = new RectTransform[3];
        for (int i = 0; i < 3; i++) stars.m_stars[i] = (RectTransform)Pulse(Picture("star" + (i + 1), stars.gameObject, 0, 0, "star")).transform;
        stars.m_pointsText = Pulse(Label("StarsPoints", stars.gameObject, 0, -40));
        finishMgr.m_pointsndStars = stars;
        GameObject fbPanel = Make("FriendsPanel", finish, 0, -350);
        finishMgr.m_fBBar = fbBar;
        finishMgr.m_fBFriends = Make("FriendsBar", fbPanel);
        ((RectTransform)finishMgr.m_fBFriends.transform).sizeDelta = new Vector2(600, 60);
        // The Login, Invite and Share pictures are placed at x −200, 0 and 200 under FriendsPanel.
        finishMgr.m_button = new[] { "LoginButton", "InviteButton", "ShareButton" }.Select((n, i) => Picture(n, fbPanel, 200 * (i - 1), 0, n).gameObject).ToArray();
        finishMgr.m_continue = ButtonObj("ContinueButton", finish, 0, -550, () => flow.ExitGame());
        // Starts at 1, so Curtain (child 0) stays active and every later child of Finish starts
        // hidden.
        for (int i = 1; i < finish.transform.childCount; i++) finish.transform.GetChild(i).gameObject.SetActive(false);

        // Shop: the four store packs, the reset and unlock-all packs, close.
        GameObject shop = Make("Shop", canvas);
        config.m_scrShop = shop;
        shop.SetActive(false);
        ShopMgr shopMgr = shop.AddComponent<ShopMgr>();
        inapp.m_shopMgr = shopMgr;
        shopMgr.m_goldText = Label("ShopGold", shop, 0, 550);
        shopMgr.m_prices = new Text[4];
        shopMgr.m_goldTexts = new Text[4];
        for (int i = 1; i <= 4; i++)
        {
            // The for loop's i is one variable shared by all iterations, so each lambda captures
            // its own copy; capturing i directly would make every pack button pass 5.
            int pack = i;
            // Pack i sits at y = 400 − 150·i, which gives 250, 100, −50 and −200.
            GameObject packButton = ButtonObj("pack" + i, shop, 0, 400 - 150 * i, () => inapp.BuyPackClicked(pack)).gameObject;
            shopMgr.m_prices[i - 1] = Label("price" + i, packButton, 150, 0);
            // The value is read while the scene is built, so ConfigData's m_shopPacks needs four
            // entries before any editor step runs.
            shopMgr.m_goldTexts[i - 1] = Label("gold" + i, packButton, -150, 0, "" + config.m_shopPacks[i - 1]);
        }
        // Packs 5 and 6 go straight to ShopMgr.GoldBought and skip InappPurchase.
        ButtonObj("pack5", shop, -200, -450, () => shopMgr.GoldBought(5));
        ButtonObj("pack6", shop, 200, -450, () => shopMgr.GoldBought(6));
        ButtonObj("CloseShopButton", shop, 300, 550, flow.CloseShop);

        // HUD over the screens.
        GameObject hudGo = Make("Hud", canvas);
        Hud hud = hudGo.AddComponent<Hud>();
        // Sets private instance fields of Hud by name; a name that does not exist makes GetField
        // return null, and SetValue then throws NullReferenceException.
        SetField(hud, "m_goldImg", Press(Picture("GoldButton", hudGo, 200, 620, "gold").gameObject, flow.GotoShop).gameObject);
        SetField(hud, "m_textGold", Label("GoldText", hudGo, 280, 620));
        SetField(hud, "m_redoImg", Pulse(Picture("LivesImage", hudGo, -300, 620, "redo")).gameObject);
        SetField(hud, "m_textLifes", Pulse(Label("LivesText", hudGo, -240, 620)));
        SetField(hud, "m_pointsImg", Picture("PointsImage", hudGo, -80, 620, "points").gameObject);
        SetField(hud, "m_textPoints", Label("PointsText", hudGo, -20, 620));
        SetField(hud, "m_progress", Picture("Progress", Make("ProgressBar", hudGo, 0, 560), 0, 0, "progress"));
        Text fps = Label("FPS", hudGo, -300, -650);
        // The FPS counter is given the same Text it sits on, as its output.
        fps.gameObject.AddComponent<HUDFPS>().text = fps;

        // Prefabs that the scripts load by path.
        GameObject ball = new GameObject("BallPrefab");
        ball.AddComponent<SpriteRenderer>();
        BallComponent ballComponent = ball.AddComponent<BallComponent>();
        ballComponent.m_sprite1 = Art("ball");
        ballComponent.m_sprite2 = Art("ballNext");
        Engine.RegisterPrefab("prefabs/BallPrefab", ball);
        // Builds HitOk and then HitWrong; only HitOk gets a "Points" TextMesh child.
        foreach (bool ok in new[] { true, false })
        {
            GameObject hit = new GameObject(ok ? "HitOk" : "HitWrong");
            hit.AddComponent<SpriteRenderer>().sprite = Art(ok ? "hitOk" : "hitWrong");
            Hit hitComponent = hit.AddComponent<Hit>();
            if (ok)
            {
                hitComponent.m_textMesh = new GameObject("Points").AddComponent<TextMesh>();
                hitComponent.m_textMesh.transform.SetParent(hit.transform, false);
            }
            Engine.RegisterPrefab(ok ? "prefabs/HitOk" : "prefabs/HitWrong", hit);
        }
        GameObject friend = Make("FriendPointer", null);
        friend.AddComponent<FriendPointer>().m_image = friend.AddComponent<Image>();
        friend.GetComponent<Image>().sprite = Art("friendPicture");
        Engine.RegisterPrefab("prefabs/FriendPointer", friend);

        // Runs last, after every object and prefab above is wired, so each EditorInitialize sees
        // the fields set by this method.
        foreach (IEditorInitialized component in Engine.AllObjects().SelectMany(g => g.GetComponents<IEditorInitialized>()))
            component.EditorInitialize();
    }

    static void SetField(object target, string field, object value)
    {
        // GetField gives null for a name that does not exist, which makes this line throw.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
