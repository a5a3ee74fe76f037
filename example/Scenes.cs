// The engine's part of loading the scenes: creates the objects the four scenes hold, with their inspector
// values and button wiring, as the Unity editor would. What the objects do stays in src/.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Utility;

/// <summary>
/// Register must run before any scene is built: it fills the static fields that BuildMenu
/// (snapshots), BuildWorld (level JSON) and BuildUi (mixer) read.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A single mixer created once and shared by all scenes, so MusicPlayer's snapshots and
    /// UIManager.Mixer point at the same object.
    /// </summary>
    static AudioMixer mixer;
    static AudioMixerSnapshot pause, normal, ambient;
    static string levels;

    /// <summary>Registers scene 0 "Menu" and scenes 1-3 "World1".."World3".</summary>
    public static void Register()
    {
        mixer = new AudioMixer { name = "Mixer" };
        pause = new AudioMixerSnapshot { name = "Pause", audioMixer = mixer };
        normal = new AudioMixerSnapshot { name = "Normal", audioMixer = mixer };
        ambient = new AudioMixerSnapshot { name = "Ambient", audioMixer = mixer };
        // The file is read once from the program's directory. A missing file makes Register throw
        // before any scene is added.
        levels = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Levels.json"));
        SceneManager.AddScene(0, "Menu", BuildMenu);
        // All three world scenes use the same builder, so they hold identical objects.
        for (int i = 1; i <= 3; i++) SceneManager.AddScene(i, "World" + i, BuildWorld);
    }

    // ---- helpers: blank art, UI objects and inspector fields
    static T Asset<T>(string name) where T : UnityEngine.Object, new() { return new T { name = name }; }

    /// <summary>
    /// A plain GameObject without a RectTransform, which Program.Screen does not list below the top
    /// level.
    /// </summary>
    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// The RectTransform goes on first, so every object made here is walked and listed by
    /// Program.Screen.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        GameObject go = Node(name, parent, typeof(RectTransform));
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static Text Label(Transform parent, string name, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A null onClick gives a button with no listener.
    /// </summary>
    static Button Press(Transform parent, string name, UnityAction onClick)
    {
        Button b = Ui(name, parent).AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A panel with its Animator's isOpen parameter, closed.</summary>
    static T Panel<T>(Transform parent, string name) where T : Component
    {
        // The Canvas and the closed isOpen parameter are what Program.Hides checks, so the panel
        // stays off the screen and cannot be pressed until its Animator opens it. An Animator
        // already present after adding T is reused rather than doubled.
        GameObject go = Ui(name, parent, typeof(Canvas));
        T panel = go.AddComponent<T>();
        Animator a = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        a.SetBool("isOpen", false);
        return panel;
    }

    static void Set(object target, string field, object value)
    {
        // Reaches public or non-public instance fields. The name must match a field declared on
        // the target's type or inherited as public; otherwise GetField returns null and the call
        // throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static AudioSource Source(Transform parent, string name)
    {
        return Node(name, parent).AddComponent<AudioSource>();
    }

    // ---- Scene 0
    static void BuildMenu()
    {
        // One object holds Config and its services, wired into Config's fields.
        GameObject cfgObject = new GameObject("_Config");
        Config config = cfgObject.AddComponent<Config>();
        config.log = cfgObject.AddComponent<Log>();
        config.play = cfgObject.AddComponent<PlayGames>();
        config.stats = cfgObject.AddComponent<LevelsStats>();
        config.analytics = cfgObject.AddComponent<UnityAnalytics>();
        MusicPlayer music = config.musicPlayer = cfgObject.AddComponent<MusicPlayer>();
        music.musicSource = Source(cfgObject.transform, "Music");
        music.backgroundSource = Source(cfgObject.transform, "Background");
        music.waterSource = Source(cfgObject.transform, "Water");
        // Only the water source gets its clip here.
        music.waterSource.clip = Asset<AudioClip>("Water");
        music.mainSnapshotPause = pause;
        music.mainSnapshotNormal = normal;
        music.mainAmbientSnapshot = ambient;
        // musicClip has four entries (menu, then worlds 1 to 3), while backgroundClip has three,
        // one per world.
        music.musicClip = new[] { Asset<AudioClip>("MenuTheme"), Asset<AudioClip>("World1Theme"), Asset<AudioClip>("World2Theme"), Asset<AudioClip>("World3Theme") };
        music.backgroundClip = new[] { Asset<AudioClip>("World1Ambience"), Asset<AudioClip>("World2Ambience"), Asset<AudioClip>("World3Ambience") };

        // The RectTransform on the root lets Program.Screen walk down into the menus.
        GameObject loaderObject = new GameObject("GameLoader", typeof(RectTransform));
        Transform root = loaderObject.transform;
        GameLoader loader = loaderObject.AddComponent<GameLoader>();
        loader.ShowDranefenLogo = true;
        loader.WorldName = new[] { "Garden Day", "Garden Night", "Lake Night" };
        // Only Menus 0, 1 and 3 and Dialogs 2 and 3 are filled below; the other slots stay null.
        loader.Menus = new MainMenu[4];
        loader.Dialogs = new DialogMenu[4];

        MainMenu main = loader.Menus[0] = Panel<MainMenu>(root, "MainMenu");
        // The lambda reads loader.Menus[1] at click time, when WorldSelect has already been stored
        // there.
        Press(main.transform, "Play", () => loader.ShowMenu(loader.Menus[1]));
        Press(main.transform, "Achievements", loader.OpenAchivments);
        Press(main.transform, "Leaderboard", loader.ShowLeaderboard);
        Press(main.transform, "Website", loader.OpenWWW);
        Press(main.transform, "Quit", loader.Quit);

        MainMenu select = loader.Menus[1] = Panel<MainMenu>(root, "WorldSelect");
        loader.worldStars = new Text[3];
        loader.worldOpened = new Text[3];
        loader.worldTime = new Text[3];
        // Two slots, because world 1 has no unlock button or particle. World i is stored at index
        // i - 1.
        loader.worldButton = new Transform[2];
        loader.worldParticle = new ParticleSystem[2];
        for (int i = 0; i < 3; i++)
        {
            // A for loop shares one i across iterations. Without this copy every button would call
            // SelectWorld(3), the value i holds after the loop.
            int world = i;
            Button b = Press(select.transform, "World" + (i + 1), () => loader.SelectWorld(world));
            Label(b.transform, "Name", loader.WorldName[i]);
            loader.worldStars[i] = Label(b.transform, "Stars");
            loader.worldOpened[i] = Label(b.transform, "Opened");
            loader.worldTime[i] = Label(b.transform, "Points");
            // World 1 stops here, without the Animator, unlock button or particle.
            if (i == 0) continue;
            b.gameObject.AddComponent<Animator>();
            loader.worldButton[i - 1] = b.transform;
            GameObject particle = Node("UnlockParticle", b.transform, typeof(ParticleSystem));
            // Disabled, so the destroyer does nothing until something turns it on.
            particle.AddComponent<ParticleSystemDestroyer>().enabled = false;
            loader.worldParticle[i - 1] = particle.GetComponent<ParticleSystem>();
        }
        Press(select.transform, "Back", () => loader.ShowMenu(loader.Menus[0]));
        loader.loadProgress = Ui("LoadProgress", select.transform).AddComponent<Slider>();

        MainMenu logo = loader.Menus[3] = Panel<MainMenu>(root, "Logo");
        Label(logo.transform, "Studio", "Logo");

        // The prize dialog fills Dialogs slot 2.
        Lottery lottery = Panel<Lottery>(root, "WinDialog");
        loader.Dialogs[2] = lottery;
        lottery.infoText = Label(lottery.transform, "Prize");
        lottery.imageHolder = Ui("Icon", lottery.transform).AddComponent<Image>();
        Press(lottery.transform, "OK", loader.HideDialog);

        DialogMenu completed = loader.Dialogs[3] = Panel<DialogMenu>(root, "GameCompleted");
        Label(completed.transform, "Message", "All worlds completed!");
        Press(completed.transform, "Collect", loader.ShowWin);
    }

    // ---- Scenes 1-3
    static void BuildWorld()
    {
        GameObject table = new GameObject("Table");
        table.tag = "Respawn";

        // Builds 36 tiles named tile00 to tile35, each tagged "brick", parked at y -100, given its
        // own mesh of the same name, and holding an inactive "Select" child and an inactive "Miss"
        // child.
        for (int i = 0; i < 36; i++)
        {
            GameObject tile = new GameObject("tile" + i.ToString("00"));
            tile.tag = "brick";
            tile.transform.position = new Vector3(0, -100, 0);
            // All tiles share one material asset. Program.Colour reads materials[0].color to name
            // each tile's state.
            tile.AddComponent<MeshRenderer>().sharedMaterials = new[] { Asset<Material>("Tile") };
            tile.AddComponent<MeshFilter>().mesh = Asset<Mesh>("tile" + i.ToString("00"));
            tile.AddComponent<Brick>();
            Node("Select", tile.transform).SetActive(false);
            Node("Miss", tile.transform).SetActive(false);
        }

        GameObject prefabs = new GameObject("_Prefabs");
        // Inactive, so the templates under it neither run nor appear in Program.Show.
        prefabs.SetActive(false);
        Transform particle = Node("ParticleDestroy", prefabs.transform, typeof(ParticleSystem)).transform;
        GameObject pointPrefab = Ui("Points", prefabs.transform, typeof(Text), typeof(PointText));

        GameObject mahjongObject = new GameObject("Mahjong");
        Transform m = mahjongObject.transform;
        // "Mahjong" is the root that all managers and the UI sit under.
        mahjongObject.AddComponent<Mahjong>();

        GameManager game = Node("GameManager", m).AddComponent<GameManager>();
        // The camera object carries a Camera, AudioListener and GUILayer besides the controller.
        // Program.Show reads its Camera component.
        CameraController camera = Node("CameraController", m, typeof(Camera), typeof(AudioListener), typeof(GUILayer)).AddComponent<CameraController>();
        camera.StartOffset = new Vector3(0f, 14f, -12f);

        // The UIManager component itself is added at the end of BuildUi.
        GameObject uiObject = Ui("UIManager", m, typeof(CanvasGroup));
        Sounds sounds = Node("Sounds", m, typeof(AudioSource)).AddComponent<Sounds>();
        // Each name is both the field set on Sounds and the clip's name.
        foreach (string clip in new[] { "SoundSelect", "SoundDeselect", "SoundScore", "ComboGone", "CoinAdd", "CoinTake", "UIclick", "UIshow", "UIhide" })
            Set(sounds, clip, Asset<AudioClip>(clip));

        BoardManager board = Node("BoardManager", m).AddComponent<BoardManager>();
        // These four colours are the ones Program.Colour compares each brick against.
        board.NormalColor = new Color32(255, 255, 255, 255);
        board.FadeColor = new Color32(140, 140, 140, 255);
        board.SelectionColor = new Color32(255, 220, 90, 255);
        board.HintColor = new Color32(120, 255, 120, 255);
        board.ParticleDestory = particle;
        // Centres the board (16 by 9 tiles) on the table.
        Set(board, "positionOffset", Enumerable.Repeat(new Vector3(-7.75f, 0f, 5.8f), 10).ToArray());
        Simulator simulator = Node("Simulator", m).AddComponent<Simulator>();
        Bank bank = Node("Bank", m).AddComponent<Bank>();
        ScoreManager score = Node("ScoreManager", m).AddComponent<ScoreManager>();
        score.pointTextPrefab = pointPrefab;
        score.baseColor = new Color(1f, 1f, 1f);
        score.flashColor = new Color(1f, 0.8f, 0.2f);
        LevelsManager levelsManager = Node("LevelsManager", m).AddComponent<LevelsManager>();
        // Fills LevelsManager's serialized fields from the JSON read in Register. Fields absent
        // from the JSON keep their current values.
        JsonUtility.FromJsonOverwrite(levels, levelsManager);

        BuildUi(uiObject, game, camera, bank, simulator, score);
    }

    static void BuildUi(GameObject uiObject, GameManager game, CameraController camera, Bank bank, Simulator simulator, ScoreManager score)
    {
        Transform ui = uiObject.transform;
        // Gives three sprites, kind1 to kind3.
        Sprite[] worldSprites(string kind) => new[] { Asset<Sprite>(kind + "1"), Asset<Sprite>(kind + "2"), Asset<Sprite>(kind + "3") };
        // The button lambdas below capture this variable and read it at click time, after it is
        // assigned at the end. A method group such as manager.RateUS cannot be bound while manager
        // is null, which is why manager actions are wrapped in lambdas and game, bank and
        // simulator actions are not.
        UIManager manager = null;

        // Menus[0]: level select
        MainMenuGamePlay levelSelect = Panel<MainMenuGamePlay>(ui, "LevelSelect");
        Transform ls = levelSelect.transform;
        // The selector lives on the LevelSelect panel object itself.
        LevelsSelect selector = levelSelect.gameObject.AddComponent<LevelsSelect>();
        selector.perfectColor = new Color(1f, 0.85f, 0f);
        selector.levelButton = new System.Collections.Generic.List<LevelButton>();
        // Three level slots, each with its own labels, images, particle and a "Buy" object holding
        // a cost label.
        foreach (string slot in new[] { "LeftLevel", "MiddleLevel", "RightLevel" })
        {
            GameObject go = Ui(slot, ls, typeof(Button));
            LevelButton lb = go.AddComponent<LevelButton>();
            Transform t = go.transform;
            lb.LevelNumberText = Label(t, "Number");
            lb.bricksCount = Label(t, "Bricks");
            lb.starsInfo = Label(t, "Stars");
            lb.pointsInfo = Label(t, "Points");
            lb.timeInfo = Label(t, "Time");
            lb.rImage = Ui("Picture", t).AddComponent<RawImage>();
            lb.backImage = Ui("Back", t).AddComponent<Image>();
            lb.brickImage = Ui("Brick", t).AddComponent<Image>();
            lb.Partikle = Node("Particle", t).AddComponent<ParticleSystem>();
            lb.LockedSprite = worldSprites("Locked");
            lb.UnlockedSprite = worldSprites("Unlocked");
            lb.OpenSprite = worldSprites("Open");
            lb.BuyButton = Ui("Buy", t);
            lb.LevelCostText = Label(lb.BuyButton.transform, "Cost");
            selector.levelButton.Add(lb);
        }
        // ScrollLeft and ScrollRight are wrapped in lambdas rather than passed as method groups.
        selector.Left = Press(ls, "Left", () => selector.ScrollLeft());
        selector.Right = Press(ls, "Right", () => selector.ScrollRight());
        selector.coinsText = Label(ls, "Coins");
        selector.coinsText.gameObject.AddComponent<Animator>();
        // Kept so UIManager can be given it as TopListsButton.
        Button leaderboards = Press(ls, "Leaderboards", () => manager.OpenLeaderBoards());
        Press(ls, "RateUs", () => manager.RateUS());
        Press(ls, "Menu", () => game.ExitToMenu(false));

        // Menus[1]: game play
        MainMenuGamePlay play = Panel<MainMenuGamePlay>(ui, "GamePlay");
        Transform gp = play.transform;
        // These four labels are handed to UIManager at the end.
        Text timer = Label(gp, "Timer"), counter = Label(gp, "Counter"), moves = Label(gp, "Moves"), coins = Label(gp, "Coins");
        Animator coinAnimator = coins.gameObject.AddComponent<Animator>();
        score.pointText = Label(gp, "Score");
        score.comboText = Label(gp, "Combo");
        score.comboImage = Ui("ComboBar", gp).AddComponent<Image>();
        score.timerImage = Ui("ComboTimer", gp).AddComponent<Image>();
        // Pause opens Dialogs slot 1, the "Pause" dialog built below.
        Press(gp, "Pause", () => manager.ShowDialog(1));
        Press(gp, "Hint", simulator.ShowHint);
        Press(gp, "Undo", game.GoBack);
        Press(gp, "AutoPlay", game.PlayAlone);
        // Listeners run in the order added: the camera pin toggles first, then the sprite changes.
        Button pin = Press(gp, "Pin", camera.CameraFixPosition);
        pin.onClick.AddListener(() => manager.ChangePinSprite());
        Image pinImage = pin.gameObject.AddComponent<Image>();
        Button gyro = Press(gp, "Gyro", () => manager.ShowGyroToogle());
        // A tap opens the toggle panel, and a long press goes through ButtonLongPress to a
        // separate handler.
        gyro.gameObject.AddComponent<ButtonLongPress>().onLongPress.AddListener(() => manager.ShowGyroLong());
        GameObject gyroPanel = Ui("GyroTogglePanel", gp, typeof(Animator));
        // Closed through isOpen, so Program.Hides hides the panel and its toggle until it opens.
        gyroPanel.GetComponent<Animator>().SetBool("isOpen", false);
        Toggle gyroToggle = Ui("GyroToggle", gyroPanel.transform).AddComponent<Toggle>();
        gyroToggle.onValueChanged.AddListener(on => manager.SetGyroONtoggle(on));
        CanvasGroup joy = Ui("Joystick", gp).AddComponent<CanvasGroup>();
        TiltInput tilt = Ui("Tilt", gp).AddComponent<TiltInput>();

        // Dialogs
        DialogMenu[] dialogs = new DialogMenu[13];
        // Of the 13 dialog slots, 0, 1, 3, 5, 6, 7, 8, 9, 10 and 12 are filled. A slot's index is
        // the number passed to ShowDialog, as Pause uses 1.
        DialogMenu over = dialogs[0] = Panel<DialogMenu>(ui, "GameOver");
        ShowOverPoints points = over.gameObject.AddComponent<ShowOverPoints>();
        points.PointsText = Label(over.transform, "Points");
        points.MaxPointsText = Label(over.transform, "MaxPoints");
        points.TimeText = Label(over.transform, "Time");
        points.StarsText = Label(over.transform, "Stars");
        points.CoinsText = Label(over.transform, "CoinsWon");
        points.StarPointsText = Label(over.transform, "StarPoints");
        Press(over.transform, "Next", game.NextLevel);
        Press(over.transform, "Replay", game.Restart);
        Press(over.transform, "LevelSelect", () => game.ExitToMenu(true));
        Press(over.transform, "Share", game.ShareScore);

        DialogMenu pause = dialogs[1] = Panel<DialogMenu>(ui, "Pause");
        Press(pause.transform, "Resume", () => manager.HideDialog());
        Press(pause.transform, "Restart", game.Restart);
        Press(pause.transform, "Levels", game.ReturnToLevelSelect);
        Press(pause.transform, "Exit", () => game.ExitToMenu(false));
        foreach (string name in new[] { "MusicVolume", "SoundVolume" })
        {
            Slider s = Ui(name, pause.transform).AddComponent<Slider>();
            // Both volume sliders run from -80 to 0. Their value is passed to UIManager on every
            // change.
            s.minValue = -80f;
            s.maxValue = 0f;
            if (name == "MusicVolume") s.onValueChanged.AddListener(v => manager.SetMusicVol(v));
            else s.onValueChanged.AddListener(v => manager.SetSFXVol(v));
        }
        Press(pause.transform, "Previous", game.PrevLevel);
        Press(pause.transform, "NextLevel", game.NextLevel);
        Press(pause.transform, "ResetGame", game.ResetGame);

        // WinCoins fills dialog slot 3.
        WinCoins win = Panel<WinCoins>(ui, "WinCoins");
        dialogs[3] = win;
        win.infoText = Label(win.transform, "Message");
        win.imageHolder = Ui("Icon", win.transform).AddComponent<Image>();
        Press(win.transform, "OK", win.Yes);

        DialogMenu noCoins = dialogs[5] = Panel<DialogMenu>(ui, "NoCoins");
        Label(noCoins.transform, "Message", "Not enough coins!");
        Press(noCoins.transform, "WatchAd", bank.ShowRewardedAd);
        // Makes "Buy20", "Buy45" and "Buy100", with product ids "20.coins", "45.coins" and
        // "100.coins".
        foreach (int amount in new[] { 20, 45, 100 })
        {
            // foreach gives each iteration its own variable, so every button's lambda keeps its
            // own id.
            string id = amount + ".coins";
            Button buy = Press(noCoins.transform, "Buy" + amount, () => bank.BuyClick(id));
            IAPButton iap = buy.gameObject.AddComponent<IAPButton>();
            iap.productId = id;
            // A completed purchase goes to bank.Put, and a failed one to bank.OnPurchaseFailed.
            iap.onPurchaseComplete.AddListener(bank.Put);
            iap.onPurchaseFailed.AddListener(bank.OnPurchaseFailed);
        }
        Press(noCoins.transform, "Close", () => manager.HideDialog());

        InfoPanel info = Panel<InfoPanel>(ui, "Info");
        dialogs[6] = info;
        // Two icons, an info icon and an error icon.
        info.icons = new[] { Asset<Sprite>("InfoIcon"), Asset<Sprite>("ErrorIcon") };
        info.imageHolder = Ui("Icon", info.transform).AddComponent<Image>();
        info.infoText = Label(info.transform, "Message");
        info.button = Press(info.transform, "OK", () => manager.HideDialog());

        string[] tutorials = { "Tap two free matching tiles to remove them.", "A tile is free when nothing lies on it and its left or right side is open.", "Stuck? Hint shows a pair, Undo takes back a move.", "Match fast to raise the combo!" };
        // The four tutorials fill slots 7, 8, 9 and 12, in the order of the texts above.
        int[] tutorialSlots = { 7, 8, 9, 12 };
        for (int i = 0; i < 4; i++)
        {
            DialogMenu tutorial = dialogs[tutorialSlots[i]] = Panel<DialogMenu>(ui, "Tutorial" + (i + 1));
            Label(tutorial.transform, "Message", tutorials[i]);
            Press(tutorial.transform, "OK", () => manager.HideDialog());
        }

        // Closing Share exits to the menu with true, as the game-over "LevelSelect" button does.
        DialogMenu share = dialogs[10] = Panel<DialogMenu>(ui, "Share");
        Label(share.transform, "Message", "Share your score!");
        Press(share.transform, "Close", () => game.ExitToMenu(true));

        // UIManager last, so its Start finds the level select started.
        manager = uiObject.AddComponent<UIManager>();
        // Menu index 0 is the level select and index 1 is game play.
        manager.Menus = new[] { levelSelect, play };
        manager.Dialogs = dialogs;
        manager.levelSelect = selector;
        manager.GyroTogglePanel = gyroPanel;
        manager.GyroToggle = gyroToggle;
        manager.TimerText = timer;
        manager.CounterText = counter;
        manager.MovesText = moves;
        manager.CoinsText = coins;
        // The same static mixer that Register made and that MusicPlayer's snapshots point at.
        manager.Mixer = mixer;
        manager.tiltOffset = tilt;
        manager.JoyCanvas = joy;
        manager.GamePlayCanvas = play.GetComponent<CanvasGroup>();
        manager.CoinAnimator = coinAnimator;
        manager.PinButton = pinImage;
        manager.PinSprites = new[] { Asset<Sprite>("PinOff"), Asset<Sprite>("PinOn") };
        manager.TopListsButton = leaderboards;
        // The game manager gets the GamePlay panel's Canvas, the component Panel added.
        game.GamePlayCanvas = play.GetComponent<Canvas>();
    }
}
