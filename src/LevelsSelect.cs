/*
 * Shows a world's levels as a three-slot carousel (previous, current, next) and starts or buys a
 * level when its button is clicked. PopulateButtons must run first: it builds one ButtonInfo per
 * level from the level asset and the saved stats, then calls UpdateButtons, which maps a current
 * index onto the three slots. ScrollLeft and ScrollRight move that index. Click and cash events
 * are subscribed only while the component is enabled. A purchase goes through the bank and a stats
 * save, then the ordinary click path starts the level after LoadDelay seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelsSelect : MahjongObject
{
    [Range(0f, 2f)]
    public float LoadDelay = 0.5f;
    /// <summary>
    /// Slot 0 is the previous level, slot 1 the current one and slot 2 the next one, so the list
    /// needs at least three buttons.
    /// </summary>
    public List<LevelButton> levelButton;

    public Button Left;
    public Button Right;

    public Text coinsText;

    /// <summary>
    /// Overwritten from Config in Start; when true, PopulateButtons marks every level Open
    /// regardless of saved progress.
    /// </summary>
    public bool AllOpened = false;

    private int selectedWorld;

    public Color perfectColor;
    /// <summary>
    /// Indexed by level number minus one; UpdateButtons and the scroll methods keep indices in
    /// 0..19, so a world's levels must fit in these 20 entries.
    /// </summary>
    private LevelButton.ButtonInfo[] buttonInfos = new LevelButton.ButtonInfo[20];
    private bool justClicked = false;
    /// <summary>
    /// The button whose click is being handled; PlayGame copies it before waiting so it re-enables
    /// the right one.
    /// </summary>
    private Button currentClicked;
    private int CurrentCash;
    private int currentItem;


    public override void Start()
    {
        base.Start();
        AllOpened = Config.AllOpened;
        Log.info(this + " SelectedWorld: " + selectedWorld);

    }

    private void OnEnable()
    {
        LevelButton.OnLevelButtonClick += LevelButton_OnLevelButtonClick;
        LevelButton.OnUnlockedLevelClick += LevelButton_OnUnlockedLevelClick;
        Bank.BankCashFlow += Bank_BankCashFlow;
    }


    void Bank_BankCashFlow(object sender, int Cash, bool VFX)
    {
        coinsText.GetComponent<Animator>().SetTrigger("Deposit");
        coinsText.text = Cash.ToString();
        CurrentCash = Cash;
    }

    private void OnDisable()
    {
        LevelButton.OnLevelButtonClick -= LevelButton_OnLevelButtonClick;
        LevelButton.OnUnlockedLevelClick -= LevelButton_OnUnlockedLevelClick;
        Bank.BankCashFlow -= Bank_BankCashFlow;
    }


    /// <summary>
    /// defPage is the level index to centre on and goes straight to UpdateButtons, which falls back
    /// to 0 when it is outside 0..19.
    /// </summary>
    public void PopulateButtons(int world, int defPage)
    {
        selectedWorld = world;
        coinsText.GetComponent<Animator>().SetTrigger("Deposit");
        CurrentCash = Bank.Cash;
        coinsText.text = Bank.Cash.ToString();
        Log.info(this + " World: " + world);
        for (int i = 0; i < LevelsManager.GetLevelsCount(world); i++)
        {
            buttonInfos[i] = new LevelButton.ButtonInfo();
            LevelButton.ButtonInfo info = new LevelButton.ButtonInfo();

            LevelsManager.Info level = LevelsManager.GetLevelAsset(world, i);
            info.Time = StatsManager.Worlds[world].Level[i].TimeString;
            info.Points = StatsManager.Worlds[world].Level[i].Points;
            info.Bricks = level.Bricks;
            info.Stars = StatsManager.Worlds[world].Level[i].Stars;
            info.Cost = level.Cost;
            info.World = world;
            // Number is 1-based (i = 0 gives level 1); the click handlers subtract one to get back
            // to the stats index.
            info.Number = i + 1;
            info.perfectColor = perfectColor;
            // A level counts as perfect only when its saved points equal the asset's Points value
            // exactly.
            info.isPefect = StatsManager.Worlds[world].Level[i].Points == level.Points;
            // Open if config unlocks everything or the saved level is open; otherwise Unlocked if
            // the saved level is unlocked, which makes a click try to buy it; otherwise Locked.
            bool isAvailable = AllOpened || StatsManager.Worlds[world].Level[i].isOpen;
            if (isAvailable)
            {
                info.State = LevelButton.State.Open;
            }
            else
            {
                if (!isAvailable && StatsManager.Worlds[world].Level[i].isUnlocked)
                {
                    info.State = LevelButton.State.Unlocked;
                }
                else
                {
                    info.State = LevelButton.State.Locked;
                }
            }
            info.TextureData = level.LevelImage;
            buttonInfos[i] = info;
        }
        coinsText.text = CurrentCash.ToString();
        UpdateButtons(defPage);
    }

    public void UpdateButtons(int current)
    {
        // An out-of-range page falls back to the first level rather than the nearest end.
        if (current < 0 || current > 19)
        {
            current = 0;
        }
        currentItem = current;
        // Worked cases: current 0 hides the left slot, shows index 1 on the right and disables
        // Left; current 19 hides the right slot and shows index 18 on the left; current 7 shows 6
        // and 8 with both arrows enabled.
        switch (current)
        {
            case 0:
                levelButton[0].gameObject.SetActive(false);
                levelButton[2].gameObject.SetActive(true);

                levelButton[2].bi = buttonInfos[current + 1];
                levelButton[2].Set(levelButton[2].GetComponent<Button>());

                Left.interactable = false;
                Right.interactable = true;
                break;
            case 19:
                levelButton[0].gameObject.SetActive(true);
                levelButton[2].gameObject.SetActive(false);

                levelButton[0].bi = buttonInfos[current - 1];
                levelButton[0].Set(levelButton[0].GetComponent<Button>());

                Left.interactable = true;
                Right.interactable = false;
                break;
            default:
                levelButton[0].gameObject.SetActive(true);
                levelButton[2].gameObject.SetActive(true);
                levelButton[0].bi = buttonInfos[current - 1];
                levelButton[2].bi = buttonInfos[current + 1];

                levelButton[0].Set(levelButton[0].GetComponent<Button>());
                levelButton[2].Set(levelButton[2].GetComponent<Button>());

                Left.interactable = true;
                Right.interactable = true;
                break;

        }
        levelButton[1].bi = buttonInfos[current];
        levelButton[1].Set(levelButton[1].GetComponent<Button>());
    }

    public void ScrollLeft()
    {
        if (currentItem > 0)
        {
            currentItem--;
        }
        UpdateButtons(currentItem);
    }

    public void ScrollRight()
    {
        if (currentItem < 19)
        {
            currentItem++;
        }
        UpdateButtons(currentItem);
    }

    /// <summary>
    /// Checks the balance first, so a short balance opens dialog 5 without calling Take; if Take
    /// itself fails, nothing changes.
    /// </summary>
    private void LevelButton_OnUnlockedLevelClick(object sender, LevelButton.ButtonInfo bi)
    {
        currentClicked = sender as Button;
        if (Bank.Cash >= bi.Cost)
        {
            bool success = Bank.Take(bi.Cost, this);
            if (success)
            {
                // On success the level is opened in the saved stats (saved at once) and on its
                // button, then passed to the normal click handler so it starts straight away.
                bi.State = LevelButton.State.Open;
                StatsManager.Worlds[selectedWorld].Level[bi.Number - 1].Open();
                StatsManager.Save();
                currentClicked.GetComponent<LevelButton>().Open();
                Analytics.LevelBuy(selectedWorld, bi.Number - 1, Bank.Cash);
                currentClicked.interactable = false;
                LevelButton_OnLevelButtonClick(sender, bi);
            }
        }
        else
        {
            UiManager.ShowDialog(5);
        }
    }

    /// <summary>
    /// Disables the clicked button so repeated taps cannot queue several loads until PlayGame
    /// re-enables it; sender must be a Button, since the cast gives null otherwise.
    /// </summary>
    private void LevelButton_OnLevelButtonClick(object sender, LevelButton.ButtonInfo bi)
    {
        currentClicked = sender as Button;
        currentClicked.interactable = false;
        StartCoroutine(PlayGame(bi.Number - 1));
        SoundManager.PlayUIclick();
        Log.info(this + "Click no: " + (bi.Number - 1).ToString());
    }

    /// <summary>
    /// Waits LoadDelay seconds so the click sound and animation can play, then starts the given level
    /// (0-based).
    /// </summary>
    IEnumerator PlayGame(int level)
    {
        // Kept locally because another click during the wait would replace currentClicked.
        Button clicked = currentClicked;
        yield return new WaitForSeconds(LoadDelay);
        GameManager.PlayGame(level);
        clicked.interactable = true;
        currentClicked = null;
    }

}
