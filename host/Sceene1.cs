// Builds the scene "Sceene1" as the Unity editor would load it: every object the scripts use, with
// the references and the values the Inspector holds. References that nothing shares are made by
// Fill from the field's type and named after the field.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TalroDor.SpringPong;
using TalroDor.StopTheLock;
using TalroDor.UI;
using TalroDor.VSRATE;
using TalroDor.SharingSystem;
using TalroDor.social;
using SpringPongPlayer = TalroDor.SpringPong.Player;
using LockPlayer = TalroDor.StopTheLock.Player;

/// <summary>
/// Game.Start registers Build with the engine as the builder of scene Sceene1.
/// </summary>
public static class Sceene1
{
    /// <summary>Adds the story robot to the scene (the host's --robot).</summary>
    public static bool withRobot;

    /// <summary>
    /// Builds the objects in dependency order. Managers come first so later sections can wire into
    /// them, and Fill runs last so it only creates what the explicit wiring left null.
    /// </summary>
    public static void Build()
    {
        // GM sits at the scene root; the managers are placed under Canvas.
        GM gm = Add<GM>("GM", null);
        Transform canvas = Obj("Canvas", null).transform;

        TextBoxManager tm = Add<TextBoxManager>("TextBoxManager", canvas);
        SettingsController sm = Add<SettingsController>("Settings", canvas);
        sm.gameObject.AddComponent<AudioSource>();
        CurrencyManager cm = Add<CurrencyManager>("Currency", canvas);
        ShopManager shopm = Add<ShopManager>("Shop", canvas);
        shopm.gameObject.AddComponent<UnityAds>();
        shopm.gameObject.AddComponent<Purchaser>();
        MiniGameManager mgm = Add<MiniGameManager>("MiniGames", canvas);
        TutorialManager tut = Add<TutorialManager>("Tutorial", canvas);
        MapManager mm = Add<MapManager>("Map", canvas);
        // GM holds a reference to each manager.
        gm.tm = tm; gm.sm = sm; gm.cm = cm; gm.shopm = shopm; gm.mgm = mgm; gm.tut = tut; gm.mm = mm;
        sm.miniGameManager = mgm;

        // ---------------------------------------------------------------- chat
        GameObject grid = Obj("Grid", canvas, true, typeof(RectTransform));
        // TextBoxManager and GM share one grid object, so bubbles either one adds show up in
        // Game.Chat.
        tm.grid = grid; gm.messagesGrid = grid;
        // The three previous-message containers start inactive inside the grid, so Game.Chat skips
        // them until they are activated.
        tm.previousMessagesContainerEN = PreviousMessages("PreviousMessagesEN", grid.transform, "Earlier, on the mainland, Voltar wrote to you.");
        tm.previousMessagesContainerDE = PreviousMessages("PreviousMessagesDE", grid.transform, "Früher, auf dem Festland, schrieb Voltar dir.");
        tm.previousMessagesContainerHU = PreviousMessages("PreviousMessagesHU", grid.transform, "Korábban, a szárazföldön, Voltar írt neked.");
        tm.scrollRect = Obj("ScrollRect", canvas, true, typeof(RectTransform), typeof(ScrollRect));
        tm.scrollBar = Obj("ScrollBar", canvas, true, typeof(Scrollbar));
        // GM's scroller is the RectTransform of the same ScrollRect object.
        gm._scroller = (RectTransform)tm.scrollRect.transform;
        // Starts hidden; Game.Show adds the status only while it is active.
        tm.headerStatusText = Obj("HeaderStatus", canvas, false, typeof(Text));
        tm.typingGif = Obj("TypingGif", canvas, true, typeof(Image));
        // Game.PrintChanges reads this animator's trigger list to detect the typing indicator.
        tm.animatorTypingGif = tm.typingGif.AddComponent<Animator>();
        tm.blinking = Obj("Blinking", canvas, true, typeof(Image), typeof(Animator));
        // Blinking has its image disabled at the start; Game.State reports "blinking" only while
        // the image is enabled.
        tm.blinking.GetComponent<Image>().enabled = false;
        // TextBoxManager and SettingsController share one music object; Game.State reads its clip
        // and whether its AudioSource is enabled.
        tm.gameMusic = sm.gameMusic = Obj("GameMusic", canvas, true, typeof(AudioSource));
        GameObject background = Obj("Background", canvas);
        tm.backgroundImage = background.transform;
        gm.backgroundBlinkAnim = background.AddComponent<Animator>();
        // Only Beach starts active, so the first State line is "background Beach".
        foreach (string place in new[] { "Beach", "Harbour", "Volcano" })
            Obj(place, background.transform, place == "Beach", typeof(Image));
        gm.avatarStory1 = Obj("AvatarStory1", canvas, true, typeof(Image));
        gm.avatarStory2 = Obj("AvatarStory2", canvas, false, typeof(Image));
        gm.avatarStory3 = Obj("AvatarStory3", canvas, false, typeof(Image));
        gm.avatarStory4 = Obj("AvatarStory4", canvas, false, typeof(Image));
        gm.avatarStory5 = Obj("AvatarStory5", canvas, false, typeof(Image));
        for (int i = 1; i <= 5; i++)
            tm.GetType().GetField("textfileStory" + i).SetValue(tm, Resources.Load<TextAsset>("Stories/Story" + i));
        tm.startStoryFromLine = 0;

        // ---------------------------------------------------------------- buttons under the chat
        GameObject buttons = Obj("Buttons", canvas);
        // Game.Buttons reads this animator's last trigger to tell fade-in, fade-out and mini-game
        // states apart.
        tm.animatorButtons = buttons.AddComponent<Animator>();
        // Both choice buttons start hidden. The bool marks which one is the left button.
        tm.buttonLeft = ChoiceButton("ButtonLeft", buttons.transform, true);
        tm.buttonRight = ChoiceButton("ButtonRight", buttons.transform, false);
        tm.buttonOneOption = Obj("ButtonOneOption", buttons.transform, false, typeof(Image), typeof(Button));
        OneOptionButton oneOption = gm.buttonOneOption = tm.buttonOneOption.AddComponent<OneOptionButton>();
        oneOption.textOneOption = TextChild("Text", tm.buttonOneOption.transform);
        // Clicking the single button calls OnOneOptionClick on the OneOptionButton component added
        // to it.
        tm.buttonOneOption.GetComponent<Button>().onClick.AddListener(oneOption.OnOneOptionClick);
        // These four texts sit under the single button and make up its mini-game label in
        // Game.Buttons.
        gm.buttonGameTextLeft = TextChild("GameTextLeft", tm.buttonOneOption.transform);
        gm.buttonGameTextRight = TextChild("GameTextRight", tm.buttonOneOption.transform);
        gm.buttonTextSkillLevel = TextChild("SkillLevel", tm.buttonOneOption.transform);
        gm.textMiniGameDifficulty = TextChild("Difficulty", tm.buttonOneOption.transform);
        // The icons on the single button start hidden.
        gm.imgLock = Obj("ImgLock", tm.buttonOneOption.transform, false, typeof(Image));
        gm.imgSpell = Obj("ImgSpell", tm.buttonOneOption.transform, false, typeof(Image));
        gm.imgMana = Obj("ImgMana", tm.buttonOneOption.transform, false, typeof(Image));
        gm.imgPuzzle = Obj("ImgPuzzle", tm.buttonOneOption.transform, false, typeof(Image));
        gm.animatorLowSkill = Obj("LowSkill", buttons.transform, false, typeof(Animator)).GetComponent<Animator>();
        tm.waitBox = Obj("WaitBox", canvas, false, typeof(Image));
        tm.loadPreviousMessagesButton = Obj("ButtonLoadPrevious", canvas, false, typeof(Button));
        // The load-previous button calls TextBoxManager.LoadPreviousMessages directly.
        tm.loadPreviousMessagesButton.GetComponent<Button>().onClick.AddListener(tm.LoadPreviousMessages);

        // ---------------------------------------------------------------- message prefabs
        tm.Panel_Speech = SpeechPrefab("Panel_Speech");
        // Each speech prefab is a root with an AudioSource and a child named Text.
        tm.prefabTextSpeechWithAvatar = SpeechPrefab("Panel_SpeechWithAvatar");
        tm.prefabTextSpeechWithAvatarOnly = SpeechPrefab("Panel_SpeechWithAvatarOnly");
        tm.prefabTextSpeechLast = SpeechPrefab("Panel_SpeechLast");
        tm.prefabTextDescription = SpeechPrefab("Panel_Description");
        for (int i = 0; i <= 9; i++)
        {
            // Reflection sets prefabChar0 to prefabChar9, each with and without avatar. The prefab
            // names put the digit at index 4, where Game.Bubble reads it.
            tm.GetType().GetField("prefabChar" + i + "WithAvatar").SetValue(tm, SpeechPrefab("Char" + i + "WithAvatar"));
            tm.GetType().GetField("prefabChar" + i).SetValue(tm, SpeechPrefab("Char" + i));
        }
        tm.prefabSpeechMe = SpeechPrefab("Panel_SpeechMe");
        // The bubble for the player's own lines also carries JumpBackInStory.
        tm.prefabSpeechMe.gameObject.AddComponent<JumpBackInStory>();
        tm.prefabSpeechMiniGame = SpeechPrefab("Panel_SpeechMiniGame");
        tm.prefabWaitFastModeOn = SpeechPrefab("Panel_WaitFastModeOn");
        tm.prefabAudio = SpeechPrefab("Panel_Audio");
        // Game.Bubble reads this component's audioFileName for audio bubbles.
        tm.prefabAudio.gameObject.AddComponent<AudioMessage>();
        // The image prefab nests its Image two levels down, under Panel_ImageHolder; Game.Bubble
        // finds it with GetComponentInChildren.
        GameObject image = Obj("Panel_Image", null, true, typeof(AudioSource));
        Obj("Image", Obj("Panel_ImageHolder", image.transform).transform, true, typeof(Image));
        tm.prefabImage = Engine.Prefab(image).transform;
        tm.prefabOptionsHolder = Engine.Prefab(Obj("OptionsHolder", null));

        // ---------------------------------------------------------------- notifications
        GameObject notifications = Obj("Notifications", null);
        // The notification components share one root object outside Canvas. SettingsController
        // keeps that GameObject rather than a component.
        tm.notificationManager = notifications.AddComponent<OneSignalNotificationServiceManager>();
        tm.androidLocalNotifications = notifications.AddComponent<AndroidLocalNotifications>();
        tm.iosLocalNotifications = notifications.AddComponent<iOSLocalNotifications>();
        sm._notificationManager = notifications;

        // ---------------------------------------------------------------- settings, map, practice
        sm.panelMap = Pager("panelMap", canvas, out ScrollSnapRect mapPages);
        sm.panelPractice = Pager("panelPractice", canvas, out ScrollSnapRect practicePages);
        sm.panelLanguage = Obj("panelLanguage", canvas, false);
        tm.localisationManager = sm.panelLanguage.AddComponent<LocalisationManager>();
        sm.panelJumpBackInStory = Obj("panelJumpBackInStory", canvas, false);
        sm.panelJumpBackInStory.AddComponent<JumpBackInStoryPanel>();
        sm.buttonClickMap = Obj("ButtonMap", canvas, true, typeof(Animator));
        sm.panelName = Obj("panelName", canvas, false);
        // The name panel's input field and OK button are both wired to the OneOptionButton on the
        // single button.
        oneOption.inputName = Obj("InputName", sm.panelName.transform, true, typeof(InputField)).GetComponent<InputField>();
        Obj("ButtonNameOk", sm.panelName.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddListener(oneOption.OnNameOkClick);
        sm.panelQuestion = Obj("panelQuestion", canvas, false);
        gm.questionText = TextChild("Question", sm.panelQuestion.transform);
        // The question panel follows the same pattern: the answer field and OK button go to
        // OneOptionButton, and the question text goes to GM.
        oneOption.inputAnswer = Obj("InputAnswer", sm.panelQuestion.transform, true, typeof(InputField)).GetComponent<InputField>();
        Obj("ButtonAnswerOk", sm.panelQuestion.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddListener(oneOption.OnAnswerOkClick);
        sm.panelRateUs = Obj("panelRateUs", canvas, false);
        RateUsManager rateUs = Add<RateUsManager>("RateUs", canvas);
        // The rate-us window starts hidden under the RateUs manager, and its buttons are children
        // of that window.
        rateUs.rateUsWindows = Obj("RateUsWindows", rateUs.transform, false);
        ButtonShowRatingWindows showRating = Add<ButtonShowRatingWindows>("ButtonShowRatingWindows", rateUs.transform);
        showRating.text = TextChild("Text", showRating.transform);
        Add<ButtonRateUs>("ButtonRateUs", rateUs.rateUsWindows.transform);
        Add<ButtonSendEmail>("ButtonSendEmail", rateUs.rateUsWindows.transform);
        Add<ButtonClose>("ButtonCloseRateUs", rateUs.rateUsWindows.transform);
        Add<GraphicIgnoreRaycast>("RateUsBackground", rateUs.rateUsWindows.transform);
        for (int i = 1; i <= 13; i++)
            sm.GetType().GetField("mapAnimated" + i).SetValue(sm, Obj("MapAnimated" + i, sm.panelMap.transform, true, typeof(Animator)).GetComponent<Animator>());
        // Each toggle has an Animator because Game.Show reports settings from the animators' last
        // triggers.
        sm.toggleMusic = Toggle("ToggleMusic", sm.transform);
        sm.toggleSoundFX = Toggle("ToggleSoundFX", sm.transform);
        sm.toggleNotifications = Toggle("ToggleNotifications", sm.transform);
        sm.toggleFastMode = Toggle("ToggleFastMode", sm.transform);

        mm.locationLocks = new GameObject[13];
        mm.locationPlayerMarks = new GameObject[13];
        // There are thirteen map locations, the same range Game.State checks in PlayerPrefs. Array
        // index i is location i + 1, with its lock shown and its player mark hidden.
        for (int i = 0; i < 13; i++)
        {
            GameObject location = Obj("Location" + (i + 1), mapPages._container);
            mm.locationLocks[i] = Obj("Lock", location.transform, true, typeof(Image));
            mm.locationPlayerMarks[i] = Obj("PlayerHere", location.transform, false, typeof(Image));
        }
        mm.extraStoryLocks = new GameObject[3];
        for (int i = 0; i < 3; i++)
            mm.extraStoryLocks[i] = Obj("Lock", Obj("ExtraStory" + (i + 2), mapPages._container).transform, true, typeof(Image));
        mm.extraStoriesNotPlayable = Obj("ExtraStoriesNotPlayable", mapPages._container, true, typeof(Image));
        sm.panelExtraStoriesStart = Obj("panelExtraStoriesStart", canvas, false);
        Transform start = sm.panelExtraStoriesStart.transform;
        mm.storyOverlayStartTitleText = TextChild("Title", start);
        mm.startStoryExtraBodyText = TextChild("Body", start);
        mm.mapStoryStartOverlayAvatar2 = Obj("Avatar2", start, false, typeof(Image));
        mm.mapStoryStartOverlayAvatar3 = Obj("Avatar3", start, false, typeof(Image));
        mm.mapStoryStartOverlayAvatar4 = Obj("Avatar4", start, false, typeof(Image));
        mm.mapStoryRestartButton = Obj("ButtonRestartStory", start, false, typeof(Image));

        // ---------------------------------------------------------------- currency and shop
        cm._rewardLayer = Obj("RewardLayer", canvas, false, typeof(Button));
        cm._rewardButton = cm._rewardLayer.GetComponent<Button>();
        // Clicking the reward layer calls CurrencyManager.OnRewardLayerClick.
        cm._rewardButton.onClick.AddListener(cm.OnRewardLayerClick);
        float[] cover = { .5f, .5f, .6f, .7f, .8f };
        for (int i = 1; i <= 5; i++)
        {
            // Tier i gets cover[i - 1], so tiers 1 and 2 get 0.5, tier 3 gets 0.6 and tier 5 gets
            // 0.8. Every tier gets a show value of 0.25.
            cm.GetType().GetField("coverCostRewTier" + i).SetValue(cm, cover[i - 1]);
            cm.GetType().GetField("showRewardTier" + i).SetValue(cm, .25f);
        }
        // Potion pack n costs potionPacknCost and gives potionPacknGive; pack 2 costs 25 and gives
        // 15.
        shopm.potionPack1Cost = 10; shopm.potionPack2Cost = 25; shopm.potionPack3Cost = 60;
        shopm.potionPack1Give = 5; shopm.potionPack2Give = 15; shopm.potionPack3Give = 40; shopm.potionPackVideoGive = 2;
        shopm.gemPack1Give = 50; shopm.gemPack2Give = 120; shopm.gemPack3Give = 300;
        shopm.gemPack4Give = 700; shopm.gemPack5Give = 1500; shopm.gemPack6Give = 4000;
        shopm.storyGemCost = 100;

        // ---------------------------------------------------------------- mini games
        mgm.backgroundOverlay = Obj("BackgroundOverlay", canvas, false, typeof(Image));
        // Each mini-game panel starts hidden with an instant-unlock button inside it.
        mgm._lockPickGame = GamePanel("panelLockGame", canvas);
        mgm._daggerGame = GamePanel("panelDaggerGame", canvas);
        // MiniGameManager and GM share the dexterity panel; Game.Show checks it through
        // MiniGameManager to print the dexterity menu line.
        mgm._dexterityGame = gm.dexterityGamePanel = GamePanel("panelDexterityGame", canvas);
        gm.dexterityGamePanel.AddComponent<Animator>();
        mgm._puzzleGame = gm.puzzleGamePanel = GamePanel("panelPuzzleGame", canvas);
        mgm.buttonGiveUp = Obj("ButtonGiveUp", canvas, false, typeof(Image), typeof(Button));
        mgm.buttonGiveUp.GetComponent<Button>().onClick.AddListener(mgm.OnGiveUpClick);
        sm.panelLevelCleared = Obj("panelLevelCleared", canvas, false);
        Obj("ButtonContinue", sm.panelLevelCleared.transform, true, typeof(Button)).GetComponent<Button>().onClick.AddListener(mgm.OnLevelClearedContinueClick);
        // The lock game's manager sits on its panel, with its player on a child named LockPick.
        gm.lockGameManager = mgm._lockPickGame.AddComponent<LockGameManager>();
        gm.lockGamePlayer = Add<LockPlayer>("LockPick", mgm._lockPickGame.transform);
        gm.daggerGameManager = mgm._daggerGame.AddComponent<DaggerGameManager>();
        // The dagger game's CanvasManager uses an Animator added to the same panel as its camera
        // animator.
        gm.daggerGameCanvas = mgm._daggerGame.AddComponent<CanvasManager>();
        gm.daggerGameCanvas.cameraAnimator = mgm._daggerGame.AddComponent<Animator>();
        gm.levelManager = Add<LevelManager>("DaggerLevel", mgm._daggerGame.transform);
        gm.buttonPreviousDagger = Obj("ButtonPreviousDagger", mgm._daggerGame.transform, true, typeof(Image));
        gm.buttonNextDagger = Obj("ButtonNextDagger", mgm._daggerGame.transform, true, typeof(Image));
        gm.puzzleGameManager = mgm._puzzleGame.AddComponent<ST_PuzzleDisplay>();
        // The four upgrade buttons go on the practice slider's pages, each with its mini-game
        // number as a string.
        mgm.buttonBuyUpg1 = UpgradeButton("1", practicePages._container);
        mgm.buttonBuyUpg2 = UpgradeButton("2", practicePages._container);
        mgm.buttonBuyUpg3 = UpgradeButton("3", practicePages._container);
        mgm.buttonBuyUpg4 = UpgradeButton("4", practicePages._container);
        tut.tutorialEndLine = 45;

        // ---------------------------------------------------------------- the dexterity game
        UIController ui = Add<UIController>("UIController", null);
        // The dexterity manager and its UIController sit at the scene root. GM keeps both, and
        // Game.State and Game.Show read them through GM.
        DexterityGameManager dgm = gm.dexterityGameManager = Add<DexterityGameManager>("DexterityGameManager", null);
        dgm.gameObject.AddComponent<AudioSource>();
        gm.dexterityGameUIController = ui;
        dgm.buttonStart = gm.buttonStartDexGame = Obj("ButtonStartDexGame", mgm._dexterityGame.transform, true, typeof(Image), typeof(Button));
        // The start button is stored on both the dexterity manager and GM, and clicking it calls
        // UIController.OnStartClick.
        gm.buttonStartDexGame.GetComponent<Button>().onClick.AddListener(ui.OnStartClick);
        gm.buttonPreviousDexterity = Obj("ButtonPreviousDexterity", mgm._dexterityGame.transform, false, typeof(Image));
        gm.buttonNextDexterity = Obj("ButtonNextDexterity", mgm._dexterityGame.transform, false, typeof(Image));
        dgm.colorPink = new Color(1f, .4f, .7f);
        dgm.colorBlue = new Color(.3f, .6f, 1f);
        // The up-blue and down-pink dots start at x 0, which Game.Show treats as the middle, so it
        // first prints "middle up Blue / down Pink". The other two dots sit at x -1 and 1.
        dgm.dotUpBlue = Dot("DotUpBlue", DotPos.Up, DotColor.Blue, 0f, 3f);
        dgm.dotUpPink = Dot("DotUpPink", DotPos.Up, DotColor.Pink, -1f, 3f);
        dgm.dotDownPink = Dot("DotDownPink", DotPos.Down, DotColor.Pink, 0f, -3f);
        dgm.dotDownBlue = Dot("DotDownBlue", DotPos.Down, DotColor.Blue, 1f, -3f);
        // The ball carries both gem children. Its transform is the player that Game.State and
        // Game.Show test for being active.
        SpringPongPlayer ball = Add<SpringPongPlayer>("Ball", null);
        ball.gameObject.AddComponent<SpriteRenderer>();
        ball.blueGem = Obj("BlueGem", ball.transform);
        ball.pinkGem = Obj("PinkGem", ball.transform);
        dgm.player = ball.transform;
        // Each explosion is an inactive prefab whose two colours come from the manager's blue and
        // pink, so it must be built after those colours are set.
        dgm.ExplosionPrefabWorldUp = Explosion("ExplosionUp", dgm);
        dgm.ExplosionPrefabWorldDown = Explosion("ExplosionDown", dgm);
        dgm.pocs = new[] { Resources.Load<AudioClip>("Audio/VoltarGreeting") };
        // The lose sound is the same single clip that makes up pocs.
        dgm.lose = dgm.pocs[0];
        Add<InputTouch>("InputTouch", null);

        // ---------------------------------------------------------------- services and small buttons
        gm.audioSuccess = Obj("AudioSuccess", canvas, true, typeof(AudioSource)).GetComponent<AudioSource>();
        Add<Sharing>("Sharing", canvas);
        VSSHARE share = Add<VSSHARE>("ShareSystem", canvas);
        share.buttonScreenshot = Obj("ButtonScreenshot", share.transform, false, typeof(Image));
        Add<TalroDor.OpenMoreGames>("ButtonMoreGames", canvas);
        Obj("ButtonOpenLeaderboard", canvas, true, typeof(Button)).AddComponent<OpenLeaderboard>();
        Obj("ButtonPostScore", canvas, true, typeof(Button)).AddComponent<PostScore>();
        Obj("ButtonReload", canvas, true, typeof(Button)).AddComponent<ReloadScene>();
        Obj("LeaderboardLabel", canvas, true, typeof(Text)).AddComponent<SetText>();
        LeaderboardInit leaderboardInit = Add<LeaderboardInit>("LeaderboardInit", null);
        // Gives LeaderboardInit a LEADERBOARDIDS whose LEADERBOARDID is the fixed string shown.
        leaderboardInit.SetLEADERBORDIDS(new LEADERBOARDIDS { LEADERBOARDID = "YOUR_LEADERBOARD_ID_LEVELS" });

        if (withRobot)
        {
            // With --robot, a robot prefab is registered under its Resources name and one instance
            // is created. The component's prefab field points back at the prefab's own transform.
            GameObject robot = Engine.Prefab(Obj("RobotLoopFinder", null));
            robot.AddComponent<LoopFinderRobot>().robotLoopFinderPrefab = robot.transform;
            Resources.Register("RobotLoopFinder", robot);
            UnityEngine.Object.Instantiate(robot);
        }

        // ---------------------------------------------------------------- the Inspector's values
        gm._startPotions = 5;
        // videoShownAfterFix and videoShownAfter both start at 5.
        gm.videoShownAfterFix = gm.videoShownAfter = 5;
        gm.readShortest = 1.5f; gm.readShort = 2f; gm.readMedium = 3f; gm.readLong = 4f; gm.readLongest = 5f;
        // In fast mode every read delay is 1.5, the same as the shortest normal delay.
        gm.readShortestFastMode = gm.readShortFastMode = gm.readMediumFastMode = gm.readLongFastMode = gm.readLongestFastMode = 1.5f;

        // Fill makes the unassigned references for these scripts.
        foreach (MonoBehaviour script in new MonoBehaviour[] { gm, tm, cm, shopm, mgm, tut, mm, ui })
            Fill(script);
        // The named fields are excluded so they stay unset after Build.
        Fill(sm, "clickedSpeechMe");
        Fill(dgm, "m_textInGame", "t");
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Obj(string name, Transform parent, bool active = true, params Type[] components)
    {
        // Parenting uses worldPositionStays false, so the local position is kept. Activity is set
        // after parenting, and an active child under an inactive parent is still not
        // activeInHierarchy.
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Text TextChild(string name, Transform parent)
    {
        return Obj(name, parent, true, typeof(Text)).GetComponent<Text>();
    }

    /// <summary>A chat bubble prefab: a sound on the root, the text in a child.</summary>
    static Transform SpeechPrefab(string name)
    {
        GameObject bubble = Obj(name, null, true, typeof(AudioSource));
        TextChild("Text", bubble.transform);
        // The bubble is returned through Engine.Prefab as a Transform for the TextBoxManager
        // prefab fields.
        return Engine.Prefab(bubble).transform;
    }

    static GameObject PreviousMessages(string name, Transform grid, string text)
    {
        GameObject container = Obj(name, grid, false);
        // The container is tagged DontDestroy and carries its fixed text in a Text child.
        container.tag = "DontDestroy";
        TextChild("Text", container.transform).text = text;
        return container;
    }

    static GameObject ChoiceButton(string name, Transform parent, bool left)
    {
        // Choice buttons start hidden, with a Text child for their label. Clicking calls
        // OptionButtonClick.OnOptionClick.
        GameObject button = Obj(name, parent, false, typeof(Image), typeof(Button));
        TextChild("Text", button.transform);
        OptionButtonClick click = button.AddComponent<OptionButtonClick>();
        click.isLeftButton = left;
        button.GetComponent<Button>().onClick.AddListener(click.OnOptionClick);
        return button;
    }

    static Toggle Toggle(string name, Transform parent)
    {
        return Obj(name, parent, true, typeof(Toggle), typeof(Animator)).GetComponent<Toggle>();
    }

    /// <summary>A panel of pages that slide, with the pages' container.</summary>
    static GameObject Pager(string name, Transform parent, out ScrollSnapRect pages)
    {
        GameObject panel = Obj(name, parent, false);
        // The slider is a child named Pages, and its _container is a RectTransform child named
        // Container.
        pages = Add<ScrollSnapRect>("Pages", panel.transform);
        pages._container = Obj("Container", pages.transform, true, typeof(RectTransform)).GetComponent<RectTransform>();
        return panel;
    }

    static GameObject GamePanel(string name, Transform parent)
    {
        GameObject panel = Obj(name, parent, false);
        Add<InstantChallengeUnlock>("ButtonInstantUnlock", panel.transform);
        return panel;
    }

    static BuyUpgradeButton UpgradeButton(string game, Transform parent)
    {
        BuyUpgradeButton button = Obj("ButtonBuyUpg" + game, parent, true, typeof(Image)).AddComponent<BuyUpgradeButton>();
        button.miniGameNumber = game;
        return button;
    }

    static Transform Dot(string name, DotPos pos, DotColor color, float x, float y)
    {
        Dot dot = Obj(name, null, true, typeof(SpriteRenderer)).AddComponent<Dot>();
        dot.dotPos = pos;
        dot.color = color;
        // The position is set in world space, and that is where Game.Show reads x from.
        dot.transform.position = new Vector3(x, y, 0f);
        return dot.transform;
    }

    static ParticleEmitter Explosion(string name, DexterityGameManager dgm)
    {
        // The burst starts inactive. The ParticleEmitter returned is added to what Engine.Prefab
        // gives back for it.
        GameObject burst = Obj(name, null, false, typeof(ParticleSystem));
        ParticleExplosionLogic logic = burst.AddComponent<ParticleExplosionLogic>();
        logic.ccFirst = dgm.colorBlue;
        logic.ccSecond = dgm.colorPink;
        return Engine.Prefab(burst).AddComponent<ParticleEmitter>();
    }

    /// <summary>
    /// Makes what a script's public reference fields still lack, as child objects named after the
    /// field: texts, sounds, animators, images, buttons, particles, toggles; plain GameObject fields
    /// become hidden images (panels, badges, icons).
    /// </summary>
    static void Fill(MonoBehaviour script, params string[] except)
    {
        // DeclaredOnly limits this to public instance fields declared on the script's own class,
        // not inherited ones.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            // A field is skipped when it is excluded or already holds a value. A Unity object that
            // compares equal to null still counts as empty. Value-type fields such as floats box
            // to a non-null object, so they are always skipped.
            if (except.Contains(f.Name) || f.GetValue(script) is object v && !(v is UnityEngine.Object o && o == null)) continue;
            Type t = f.FieldType;
            // GameObject fields become inactive objects carrying an Image. Fields of any type not
            // listed below stay null.
            if (t == typeof(GameObject))
                f.SetValue(script, Obj(f.Name, script.transform, false, typeof(Image)));
            else if (t == typeof(Toggle))
                f.SetValue(script, Toggle(f.Name, script.transform));
            else if (t == typeof(Transform))
                f.SetValue(script, Obj(f.Name, script.transform).transform);
            else if (t == typeof(RectTransform))
                f.SetValue(script, Obj(f.Name, script.transform, true, typeof(RectTransform)).transform);
            else if (new[] { typeof(Text), typeof(Image), typeof(Animator), typeof(AudioSource), typeof(Button), typeof(ParticleSystem) }.Contains(t))
                f.SetValue(script, Obj(f.Name, script.transform, true, t).GetComponent(t));
        }
    }
}
