/*
 * Runs the menu scene: it loads saved progress, opens each world whose previous world has every
 * level won, fills the world buttons and labels, and loads a world's scene when one is chosen.
 * Start reads one-shot flags from Config to decide what to show (an unlock animation, the world
 * list after returning from play, a short intro menu, or the main menu) and then resets them to
 * −1. At most one menu and one dialog are open at a time, and opening a menu also closes any
 * dialog.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public class GameLoader : MonoBehaviour
{
    public struct LevelButtonTemp
    {
        public string TextureData;
        public bool Open;
        public string Info;
        public int LevelNo;
    }


    [Header("MenuManager")]
    public bool ShowDranefenLogo;
    public MainMenu currentMenu;
    public MainMenu[] Menus;
    public DialogMenu currentDialog;
    public DialogMenu[] Dialogs;
    public Slider loadProgress;
    private Config config;

    [Header("WorldSelect")]
    public Transform[] worldButton;
    public ParticleSystem[] worldParticle;
    public Sprite[] worldButtonLocked;
    public Sprite[] worldButtonUnlocked;
    public Text[] worldStars;
    public Text[] worldOpened;
    public Text[] worldTime;

    public static GameLoader instance;
    private int selectedWorld;
    public int selectedLevel;
    public bool AllOpened;

    public string[] WorldName;

    /// <summary>
    /// Reinitialises stats with 3 and GameManager.LevelsCount, reloads them, clears a stored
    /// PlayerPrefs string and redraws the world state.
    /// </summary>
    private void ClearStats()
    {
        config.stats.Init(3, GameManager.LevelsCount);
        Debug.Log("Stats INIT, New LevelsCount: " + GameManager.LevelsCount);
        config.stats.Load();
        PlayerPrefs.SetString("BankVault", "");
        ValidateWorlds();
        UpdateWorldsStats();
    }

    private void Update()
    {
        // Escape quits from Menus[0] and steps back from Menus[1] to Menus[0]; other menus ignore
        // it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (currentMenu == Menus[0])
            {
                Application.Quit();
            }
            if (currentMenu == Menus[1])
            {
                ShowMenu(Menus[0]);
            }
        }
    }

    /// <summary>
    /// world is 1 or 2. Buttons and particles start at world 1, so world 2 uses index 1, while the
    /// stats use the world number itself.
    /// </summary>
    private void UnlockWorld(int world)
    {
        worldButton[world - 1].GetComponent<Animator>().SetTrigger("Unlock");
        config.stats.Worlds[world].OpenWorld();
        worldParticle[world - 1].Play();
        worldParticle[world - 1].GetComponent<ParticleSystemDestroyer>().enabled = true;
        UpdateWorldsStats();
    }

    // Use this for initialization
    public void Start()
    {
        config = Config.instance;
        if (!config.GPSOK)
        {
            config.play.Init();
        }
        selectedWorld = 0;
        selectedLevel = 0;

        config.stats.Load();
        // World 0 is always open; ValidateWorlds then opens later ones, and UpdateWorldsStats
        // fills the labels of open worlds.
        config.stats.Worlds[0].OpenWorld();
        ValidateWorlds();
        UpdateWorldsStats();
        Debug.Log("ReturnFromWorld: " + config.ReturnFromWorld);
        if (config.WorldUnlocked != -1)
        {
            ShowMenu(Menus[1]);
            switch (config.WorldUnlocked)
            {
                case 1:
                    UnlockWorld(1);
                    break;
                case 2:
                    UnlockWorld(2);
                    break;
                // Value 3 opens no world: when every level in all three worlds is won, dialog 3 is
                // shown and play.GameOver is called.
                case 3:
                    if (config.stats.Worlds[0].LevelsWon == config.stats.Worlds[0].Level.Count &&
                        config.stats.Worlds[1].LevelsWon == config.stats.Worlds[1].Level.Count &&
                        config.stats.Worlds[2].LevelsWon == config.stats.Worlds[2].Level.Count)
                    {
                        ShowDialog(Dialogs[3]);
                        config.play.GameOver();
                    }
                    break;

            }
        }//po odblokowaniu swiata

        else if (config.ReturnFromWorld != -1)
        {
            ShowMenu(Menus[1]);
            selectedWorld = config.ReturnFromWorld;
            selectedLevel = config.ReturnFromLevel;
            Debug.Log("Return from: world: " + selectedWorld + ":" + selectedLevel);
        }//powrot ze swiata
        else if (ShowDranefenLogo)
        {
            ShowMenu(Menus[3]);
            StartCoroutine(ShowStart());
        } //wlaczenie
        else
        {
            ShowMenu(Menus[0]);
        } //standard


        // The flags are reset after use, so the same unlock or return is not replayed the next
        // time this scene loads.
        config.WorldUnlocked = -1;
        config.ReturnFromWorld = -1;
        config.ReturnFromLevel = -1;

    }

    IEnumerator ShowStart()
    {
        yield return new WaitForSeconds(1.5f);
        ShowMenu(Menus[0]);
    }

    /// <summary>
    /// Closing the previous menu and any dialog first leaves only the new menu open.
    /// </summary>
    public void ShowMenu(MainMenu menu)
    {
        if (currentMenu != null)
        {
            currentMenu.IsOpen = false;
        }
        HideDialog();
        currentMenu = menu;
        currentMenu.IsOpen = true;
    }

    public void ShowDialog(DialogMenu dialog)
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
        }
        currentDialog = dialog;
        currentDialog.IsOpen = true;
    }

    public void HideDialog()
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
            currentDialog = null;
        }
    }

    /// <summary>
    /// This runs only with exactly three worlds. A world opens when the one before has every level
    /// won and it has no points yet; its first level opens with it, and stats are saved each time.
    /// Locked worlds get "LOCKED" labels, which UpdateWorldsStats leaves alone because it writes
    /// only open worlds.
    /// </summary>
    private void ValidateWorlds()
    {
        if (config.stats.Worlds.Count == 3)
        {
            config.stats.Worlds[0].OpenWorld();
            if (config.stats.Worlds[0].LevelsWon == config.stats.Worlds[0].Level.Count &&
                config.stats.Worlds[1].TotalPoints == 0)
            {
                config.stats.Worlds[1].OpenWorld();
                config.stats.Worlds[1].Level[0].Open();
                config.stats.Save();
            }
            if (config.stats.Worlds[1].LevelsWon == config.stats.Worlds[1].Level.Count &&
                config.stats.Worlds[2].TotalPoints == 0)
            {
                config.stats.Worlds[2].OpenWorld();
                config.stats.Worlds[2].Level[0].Open();
                config.stats.Save();
            }
        }

        if (config.stats.Worlds[1].isOpen == false)
        {
            worldOpened[1].text = "LOCKED";
            worldStars[1].text = worldTime[1].text = "";
        }
        if (config.stats.Worlds[2].isOpen == false)
        {
            worldOpened[2].text = "LOCKED";
            worldTime[2].text = worldStars[2].text = "";
        }

        // worldButton covers only worlds 1 and 2, hence the shifted index.
        worldButton[0].GetComponent<Button>().interactable = config.stats.Worlds[1].isOpen;
        worldButton[1].GetComponent<Button>().interactable = config.stats.Worlds[2].isOpen;
        worldButton[0].GetComponent<Animator>().SetBool("Open", config.stats.Worlds[1].isOpen);
        worldButton[1].GetComponent<Animator>().SetBool("Open", config.stats.Worlds[2].isOpen);
    }

    private void UpdateWorldsStats()
    {
        for (int i = 0; i < 3; i++)
        {
            if (config.stats.Worlds[i].isOpen)
            {
                // Stars are shown out of three per level; e.g. 10 levels give a maximum of 30.
                worldStars[i].text = config.stats.Worlds[i].TotalStars + "/" + (config.stats.Worlds[i].Level.Count * 3);
                worldTime[i].text = config.stats.Worlds[i].TotalPoints.ToString();
                worldOpened[i].text = config.stats.Worlds[i].OpenedCount + "/" + config.stats.Worlds[i].Level.Count;
            }
        }
    }

    public void OpenWWW()
    {
        Application.OpenURL("http://www.studio.example");
    }

    public void OpenAchivments()
    {
        config.play.ShowAchivments();
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// World scenes follow the menu in build order, so world 0 loads the scene at build index 1.
    /// </summary>
    public void SelectWorld(int world)
    {
        config.SelectedWorld = world;
        selectedWorld = world;
        StartCoroutine(LoadLevelAsync(selectedWorld + 1));
    }

    private IEnumerator LoadLevelAsync(int lvl)
    {
        yield return new WaitForSeconds(1f);
        AsyncOperation async = SceneManager.LoadSceneAsync(lvl);
        async.allowSceneActivation = true;
        while (!async.isDone)
        {
            // The 0.15 offset starts the bar partly filled; a slider clamps values past its
            // maximum.
            loadProgress.value = async.progress + 0.15f;

            yield return null;
        }
    }

    /// <summary>
    /// Same steps as the DialogMenu overload, but the dialog is chosen by index into Dialogs.
    /// </summary>
    public void ShowDialog(int nr)
    {
        if (currentDialog != null)
        {
            currentDialog.IsOpen = false;
        }
        currentDialog = Dialogs[nr];
        currentDialog.IsOpen = true;
    }

    public void ShowWin()
    {
        ShowDialog(Dialogs[2]);
        Dialogs[2].GetComponent<Lottery>().Play(1, 4);
    }

    public void ShowLeaderboard()
    {
        config.play.ShowScore(selectedWorld);
    }
}
