/*
 * Runs the in-game interface: menus and dialogs, gyro and joystick controls, volume, the coin
 * label and scene loading. Start applies frame-rate and sleep settings, restores saved options
 * from Config, then opens menu 0 and fills the level select for the saved world. Only one menu and
 * one dialog are open at a time; showing a dialog pauses play unless the state is level select,
 * and hiding it resumes play unless the state is level select or an ad is showing. Game-state
 * events toggle the joystick and gameplay buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.Advertisements;

public class UIManager : MahjongObject
{

    [Header("MainMenus")]
    public MainMenuGamePlay currentMenu;
    public MainMenuGamePlay[] Menus;

    [Header("DialogsManager")]
    public DialogMenu currentDialog;
    public DialogMenu[] Dialogs;
    public LevelsSelect levelSelect;

    public GameObject GyroTogglePanel;
    public Toggle GyroToggle;
    public Text TimerText;
    public Text CounterText;
    public Text MovesText;
    public Text HintsText;
    public Text CoinsText;
    public AudioMixer Mixer;
    public Color32 UIBackground;
    GameObject currentPanel;
    public TiltInput tiltOffset;

    public CanvasGroup JoyCanvas;
    public CanvasGroup GamePlayCanvas;

    bool GyroPanelShow;

    public Animator CoinAnimator;
    bool isLongPress = false;

    [Header("CameraPin")]
    public Image PinButton;
    public Sprite[] PinSprites;

    [Header("GooglePlay")]
    public Button TopListsButton;

    public override void Start()
    {
        base.Start();

        // Turning vSync off lets targetFrameRate cap the game at 30 frames per second; the screen
        // is also kept from dimming.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
        QualitySettings.antiAliasing = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        CameraController.useGyro = Config.GYRO;

        SetMusicVol(Config.MusicVOL);
        SetSFXVol(Config.SoundVOL);

        // A stored offset of 0 leaves the tilt input's own centre angle in place.
        if (Config.GyroOffset != 0)
            tiltOffset.centreAngleOffsetY = Config.GyroOffset;

        GyroToggle.isOn = Config.GYRO;
        ShowJoy(false);

        Bank.BankCashFlow += Bank_BankCashFlow;
        UiManager.ShowMenu(0);
        // Opens the carousel on the level last played in the saved world.
        UiManager.levelSelect.PopulateButtons(Config.SelectedWorld, StatsManager.Worlds[Config.SelectedWorld].LastPlayed);
    }


    void OnEnable()
    {
        GameManager.OnGameStateChange += GameManager_OnGameStateChange;
        PlayGames.OnPlayGamesError += PlayGames_OnPlayGamesError;
    }

    void OnDisable()
    {
        GameManager.OnGameStateChange -= GameManager_OnGameStateChange;
        Bank.BankCashFlow -= Bank_BankCashFlow;
        PlayGames.OnPlayGamesError -= PlayGames_OnPlayGamesError;
    }

    /// <summary>
    /// Only a login error or a login success changes the leaderboard button; other error types
    /// leave it as it is.
    /// </summary>
    void PlayGames_OnPlayGamesError(PlayGames.ErrorType et)
    {
        if (et == PlayGames.ErrorType.LogInError)
        {
            TopListsButton.interactable = false;
        }
        else if (et == PlayGames.ErrorType.LogInSucceeded)
        {
            TopListsButton.interactable = true;
        }
    }


    void Bank_BankCashFlow(object sender, int Cash, bool VFX)
    {
        // During play every cash change plays the coin-take sound, and the coin animation runs
        // only when the sender's ToString text is GoBack or Hint; the label is updated in every
        // state.
        if (GameManager.isPlaying)
        {
            if (sender.ToString() == "GoBack")
            {
                ShowCashAnim();
            }
            if (sender.ToString() == "Hint")
            {
                ShowCashAnim();
            }
            SoundManager.PlaySFX(Sounds.Sound.CoinTake);
        }
        CoinsText.text = Cash.ToString();
    }

    public void ChangePinSprite()
    {
        // PinSprites[1] marks a fixed camera and PinSprites[0] a free one.
        if (CameraController.cameraFix)
        {
            PinButton.sprite = PinSprites[1];
        }
        else
        {
            PinButton.sprite = PinSprites[0];
        }
    }

    public void ShowCashAnim()
    {
        CoinAnimator.SetTrigger("CoinDown");
    }

    void GameManager_OnGameStateChange(GameManager.GameState gameState)
    {
        switch (gameState)
        {
            case GameManager.GameState.Playing:
                ChangePinSprite();
                // The on-screen joystick shows only when gyro steering is off.
                ShowJoy(!Config.GYRO);
                SetGamePlayButtonsState(true);
                break;
            case GameManager.GameState.LevelSelect:
                ShowJoy(false);
                break;
            case GameManager.GameState.Paused:
                SetGamePlayButtonsState(false);
                ShowJoy(false);
                break;
            case GameManager.GameState.GameOver:
                MovesText.text = "0";
                ShowJoy(false);
                SetGamePlayButtonsState(false);
                break;
        }
    }

    /// <summary>
    /// Set the enabled state of GamePlayButtons 
    /// </summary>
    /// <param name="enabled">set true to enable</param>
    void SetGamePlayButtonsState(bool enabled)
    {
        GamePlayCanvas.GetComponent<MainMenuGamePlay>().isInteractabe = enabled;
        // Blocking raycasts off stops touches reaching the joystick while gameplay buttons are
        // disabled; ShowJoy handles its visibility separately.
        JoyCanvas.blocksRaycasts = enabled;
    }

    public void Disable()
    {
        currentPanel.SetActive(false);
        currentPanel = null;
    }

    void OpenNewWindow(bool yn)
    {
        GetComponent<CanvasGroup>().alpha = (yn) ? 0 : 1;
        GetComponent<CanvasGroup>().interactable = !yn;
    }

    /// <summary>
    /// One button with three outcomes: with gyro off and the panel closed it opens the panel, with
    /// the panel open it closes it, and with gyro on and the panel closed it stores the current
    /// tilt centre as the saved offset.
    /// </summary>
    public void ShowGyroToogle()
    {
        if (!Config.GYRO && !GyroPanelShow)
        {
            ShowGyroPanel(true);
        }
        else
        {
            if (GyroPanelShow)
            {
                ShowGyroPanel(false);
            }
            else
            {
                Config.GyroOffset = tiltOffset.centreAngleOffsetY;
            }
        }
    }

    public void ShowGyroPanel(bool YN)
    {
        GyroPanelShow = YN;
        GyroTogglePanel.GetComponent<Animator>().SetBool("isOpen", YN);
    }

    public void ShowGyroLong()
    {
        GyroTogglePanel.GetComponent<Animator>().SetBool("isOpen", true);
    }


    /// <summary>
    /// Saves the choice in Config, switches camera steering and shows the joystick only when gyro
    /// is off, then closes the panel.
    /// </summary>
    public void SetGyroONtoggle(bool yn)
    {
        GyroPanelShow = !GyroPanelShow;
        Config.GYRO = yn;
        CameraController.useGyro = yn;
        ShowGyroPanel(false);
        ShowJoy(!yn);
        if (Config.GyroOffset != 0)
            tiltOffset.centreAngleOffsetY = Config.GyroOffset;
        Log.info("Gyro: " + yn);
    }

    public void ShowJoy(bool yn)
    {
        JoyCanvas.interactable = yn;
        JoyCanvas.alpha = (yn) ? 1f : 0f;
    }

    public void SetMusicVol(float volume)
    {
        // Writes the exposed mixer parameter directly and stores the value in Config, from which
        // Start restores it.
        Mixer.SetFloat("MusicVol", volume);
        Config.MusicVOL = volume;
    }

    public void SetSFXVol(float volume)
    {
        Mixer.SetFloat("SFXVol", volume);
        Config.SoundVOL = volume;
    }

    /// <summary>
    /// Load the main screen with levels 
    /// </summary>
    public void LoadMain()
    {
        SceneManager.LoadScene(0);
    }

    public void LoadNext()
    {
        // Loads the scene after the active one in build order, so the build settings must contain
        // a next scene.
        int sceneIndex = SceneManager.GetActiveScene().buildIndex + 1;
        SceneManager.LoadScene(sceneIndex);
        Log.info("Loaded scene index: " + sceneIndex);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ShowInfoDialog(string info)
    {
        // Dialog 6 must carry an InfoPanel component for the text to appear.
        ShowDialog(6);
        Dialogs[6].GetComponent<InfoPanel>().ShowInfo(0, info);
    }

    /// <summary>
    /// Closes any open dialog first, so at most one is open; the dialog gets a back reference to
    /// this manager.
    /// </summary>
    public void ShowDialog(DialogMenu dialog)
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
        }
        dialog.uiManager = this;
        currentDialog = dialog;
        currentDialog.IsOpen = true;
        if (GameManager.CurrentGameState != GameManager.GameState.LevelSelect)
        {
            GameManager.SetGameState(GameManager.GameState.Paused);
        }
    }

    public void ShowDialog(int nr)
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
        }
        currentDialog = Dialogs[nr];
        currentDialog.uiManager = this;
        currentDialog.IsOpen = true;
        if (GameManager.CurrentGameState != GameManager.GameState.LevelSelect)
        {
            GameManager.SetGameState(GameManager.GameState.Paused);
        }
    }

    public void HideDialog()
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
            currentDialog = null;
            // Resuming is skipped in level select and while an ad shows, so closing a dialog there
            // does not start play.
            if (GameManager.CurrentGameState != GameManager.GameState.LevelSelect && GameManager.CurrentGameState != GameManager.GameState.AdShowing)
            {
                GameManager.SetGameState(GameManager.GameState.Playing);
            }
        }
    }

    /// <summary>
    /// Menu 0 is the level select, and it sets that game state before any open dialog is closed,
    /// so closing it doesn't resume play.
    /// </summary>
    public void ShowMenu(int nr)
    {
        if (nr == 0)
        {
            GameManager.SetGameState(GameManager.GameState.LevelSelect);
        }
        HideDialog();
        if (currentMenu != null)
        {
            // Menus are switched by both the IsOpen flag and their Canvas, so a hidden menu stops
            // rendering as well as closing.
            currentMenu.IsOpen = false;
            currentMenu.GetComponent<Canvas>().enabled = false;
        }
        currentMenu = Menus[nr];
        currentMenu.GetComponent<Canvas>().enabled = true;
        currentMenu.IsOpen = true;
    }

    public void RateUS()
    {
        // Opens the platform store page for this app's identifier.
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void OpenLeaderBoards()
    {
        PlayGames.ShowScore();
    }
}
