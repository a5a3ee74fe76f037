/*
 * Runs one round of a tile-matching game from level start to score. NewGame rebuilds the board,
 * resets per-game state and moves the static game state from NewGame to Playing. Taps then reach
 * Select, which keeps up to two bricks on a stack and routes a matching pair to Score or a
 * non-match to Miss. After each change, UpdateMoves asks Simulator for the free moves left, and
 * when none are left the board restarts. When no bricks are left, GameOver turns the total into
 * stars, stores stats, unlocks the next level or world and shows the result dialog. Several steps
 * are scheduled with Invoke by method name, so renaming those methods breaks the delayed calls.
 */
using static Sounds;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameManager : MahjongObject
{
    public static LevelsManager.Info CurrentLevelJson;

    public enum GameState
    {
        Paused,
        Playing,
        LevelSelect,
        GameOver,
        NewGame,
        ExitToMenu,
        AdShowing,
    }

    public delegate void GameStateChange(GameState gs);

    public static event GameStateChange OnGameStateChange;

    /// <summary>
    /// Static, so every instance and the static isPlaying property read the same state; change it
    /// only through SetGameState so OnGameStateChange subscribers are told.
    /// </summary>
    private static GameState gameState;

    public GameState CurrentGameState
    {
        get { return gameState; }
    }
    public static bool isPlaying
    {
        get
        {
            if (gameState != GameState.Playing) return false;
            return true;
        }
    }

    public static int Level = 0;

    public static int World = 0;
    public static int LevelsCount = 20;
    public Canvas GamePlayCanvas;
    /// <summary>
    /// Holds zero, one or two selected bricks. It is created in NewGame, so Select, Deselect and
    /// Miss need a NewGame to have run first.
    /// </summary>
    private Stack<BrickBase> ScoreSelection;
    private System.Threading.Thread thFF;
    /// <summary>
    /// Seconds of play in the current game, advanced in Update only while Playing and reset in
    /// NewGame.
    /// </summary>
    private float timer;
    private string[] worldName = { "Garden Day", "Garden Night", "Lake Night" };

    private void OnEnable()
    {
        BoardManager.OnBoardReady += Board_OnBoardReady;
        Lottery.OnDialogAnswer += Lottery_OnDialogAnswer;
        PlayGames.OnPlayGamesError += PlayGames_OnPlayGamesError;
        Brick.OnBrickSelected += Brick_OnBrickSelected;
        Bank.OnAdFinished += Bank_OnAdFinished;
        InfoPanel.OnInfoButtonClick += InfoPanel_OnInfoButtonClick;
    }

    private void OnDisable()
    {
        BoardManager.OnBoardReady -= Board_OnBoardReady;
        Lottery.OnDialogAnswer -= Lottery_OnDialogAnswer;
        // Bank.BankCashFlow is subscribed in Start rather than in OnEnable, but it is removed here
        // with the other handlers.
        Bank.BankCashFlow -= Bank_BankCashFlow;
        PlayGames.OnPlayGamesError -= PlayGames_OnPlayGamesError;
        Brick.OnBrickSelected -= Brick_OnBrickSelected;
        Bank.OnAdFinished -= Bank_OnAdFinished;
        InfoPanel.OnInfoButtonClick -= InfoPanel_OnInfoButtonClick;
    }

    public enum InfoMessageType
    {
        NoMoreMoves,
        GetMoreCoins,
        World1Unlocked,
        World2Unlocked,
        ShareSuccess,
        ShareError
    }

    public override void Start()
    {
        base.Start();
        Log.info("GameManager init");
        Debug.Log(CameraController);
        // The state starts at LevelSelect and stays there if the world check below fails.
        gameState = GameState.LevelSelect;

        StatsManager.Load();
        Log.info(this + "World 0: " + StatsManager.Worlds[0].GameTimeText + "\r\n" +
            "World 1: " + StatsManager.Worlds[1].GameTimeText + "\r\n" +
            " Opened: " + StatsManager.Worlds[0].OpenedCount);

        Bank.BankCashFlow += Bank_BankCashFlow;

        // Pushes the current balance to the coin label once, with no sound or animation because
        // VFX is false.
        Bank_BankCashFlow(this, Bank.Cash, false);

        if (Config.SelectedWorld >= 0)
        {
            World = Config.SelectedWorld;
            SetGameState(GameState.LevelSelect);
        }
        else
        {
            Log.error("Settings.Select World < 0");
        }

        if (!PlayGames.isActive)
            PlayGames.Init();
    }

    IEnumerator StartDelay()
    {
        yield return new WaitForSeconds(1);
    }

    #region Events-Handlers

    private void InfoPanel_OnInfoButtonClick(InfoMessageType imt)
    {
        // Only share results are handled: the play menu and the result dialog 0 come back, and
        // other message types do nothing here.
        if (imt == InfoMessageType.ShareSuccess || imt == InfoMessageType.ShareError)
        {
            UiManager.ShowMenu(1);
            UiManager.ShowDialog(0);
        }
    }

    private void FacebookShare_OnScoreShare(string result, bool error)
    {
        BoardManager.Clean();
        UiManager.ShowDialog(6);
        if (error == true)
        {
            UiManager.Dialogs[6].GetComponent<InfoPanel>().ShowInfo(1, "Share Error\r\nCheck Internet Connection!", InfoMessageType.ShareError);
        }
        else
        {
            UiManager.Dialogs[6].GetComponent<InfoPanel>().ShowInfo(0, "Share Success!", InfoMessageType.ShareSuccess);
        }
    }

    private void Bank_OnAdFinished(ShowResult shr, Bank.AdMode adm)
    {
        // A shuffle only runs when the ad was watched to the end and was started in Shuffle mode;
        // skipped or failed ads leave the board as it is.
        if (shr == ShowResult.Finished && adm == Bank.AdMode.Shuffle)
        {
            Analytics.DeadEndShuffleAd(World, Level, Bank.Cash);
            MakeShuffle();
        }
    }

    private void MakeShuffle()
    {
        FindSeed.ReturnData rd = new FindSeed.ReturnData();
        bool isOK = false;
        // Makes up to 200 tries, each shuffling the board and running the solver with the try
        // number as its seed. A try counts only when the solver leaves no bricks (RestBricks ==
        // 0).
        for (int i = 0; i < 200; i++)
        {
            BoardManager.Shuffle();
            FindSeed fs = new FindSeed();
            rd = fs.FindSolution(BoardManager.BaseBricks, i);

            if (rd.RestBricks == 0)
            {
                isOK = true;
                break;
            }
        }

        Analytics.DeadEndShuffleWin(isOK);

        if (!isOK)
        {
            UiManager.ShowInfoDialog("Sorry :(.\r\nCan't find solution here, restarting board.");
            BoardManager.Clean();
            // When every try fails, the board is cleared and a fresh game of the same level starts
            // two seconds later.
            Invoke("NewGame", 2f);
        }
        else
        {
            BoardManager.ChangeTiles();
            Debug.Log("Got IT: " + rd.Calculation);
            UpdateMoves();
        }
    }

    private void Brick_OnBrickSelected(Brick brick)
    {
        if (GameManager.isPlaying) Select(BoardManager.GetBrickBaseByName(brick.name));
    }

    private void PlayGames_OnPlayGamesError(PlayGames.ErrorType et)
    {
        // Errors are shown only when no other dialog is open and not in the editor. Error types
        // other than LogInError and SaveError are ignored.
        if (UiManager.currentDialog == null && !Application.isEditor)
        {
            switch (et)
            {
                case PlayGames.ErrorType.LogInError:
                    {
                        UiManager.ShowInfoDialog("[" + et.ToString() + "] PlayGames can't connect!\r\nCheck Internet Connection");
                        break;
                    }
                case PlayGames.ErrorType.SaveError:
                    {
                        UiManager.ShowInfoDialog("[ " + et.ToString() + " ]PlayGames Error!\r\nCan't save progress!");
                        break;
                    }
            }
        }
    }

    private void Lottery_OnDialogAnswer(bool answer)
    {
        UiManager.HideDialog();
    }

    #endregion

    #region GameProgress

    public void SetGameState(GameState gs)
    {
        Log.info("GameStateChange: " + gameState.ToString() + " -> " + gs.ToString());
        gameState = gs;
        if (OnGameStateChange != null) OnGameStateChange(gameState);
    }

    public void PlayGame(int level)
    {
        UiManager.ShowMenu(1);

        // Without a Config the game falls back to world 0, level 0 and ignores the requested
        // level.
        if (Config == null)
        {
            GameManager.Level = 0;
            GameManager.World = 0;
        }
        else
        {
            GameManager.Level = level;
            GameManager.World = Config.SelectedWorld;
        }

        // The level count is refreshed for the chosen world before NewGame, because NextLevel uses
        // it as the upper bound.
        LevelsCount = LevelsManager.GetLevelsCount(World);
        NewGame();
        Log.info("GameLoader Level is : " + GameManager.Level);
    }

    private void Bank_BankCashFlow(object sender, int Cash, bool VFX)
    {
        bool FreeCoins = false;
        // While playing, a change whose sender text is "GoBack" or "Hint" is logged as that spend
        // and marked FreeCoins, which suppresses the coin sound and animation below. The label is
        // updated in every case.
        if (isPlaying)
        {
            if (sender.ToString() == "GoBack")
            {
                FreeCoins = true;
                Analytics.Back(World, Level, Cash);
            }

            if (sender.ToString() == "Hint")
            {
                FreeCoins = true;
                Analytics.Hint(World, Level, Cash);
            }
        }

        if (VFX && !Advertisement.isShowing && !FreeCoins)
        {
            SoundManager.PlaySFX(Sound.CoinAdd);
            UiManager.CoinsText.GetComponentInParent<Animator>().SetTrigger("CoinPut");
        }
        UiManager.CoinsText.text = Cash.ToString();
    }

    private void Board_OnBoardReady()
    {
        UpdateMoves();
        ScoreManager.NewGameUpdate(CurrentLevelJson.Points);
    }

    private void TutorialShow()
    {
        // Tutorials exist only in world 0 and only for levels without stars. Each dialog opens
        // when the opened count equals Level + 1, meaning the level was just reached for the first
        // time; for example level 2 shows dialog 9 when three levels are open.
        if (World != 0) return;
        WorldStat ws = StatsManager.Worlds[World];
        if (ws.Level[Level].Stars != 0) return;

        if (Level == 0 && ws.OpenedCount == 1)
        {
            UiManager.ShowDialog(7);
            Simulator.TutorialHint();
        }
        if (Level == 1 && ws.OpenedCount == 2)
        {
            UiManager.ShowDialog(8);
            Simulator.TutorialHint();
        }

        if (Level == 2 && ws.OpenedCount == 3)
        {
            UiManager.ShowDialog(9);
            Simulator.TutorialHint();
        }

        if (Level == 9 && ws.OpenedCount == 10)
        {
            UiManager.ShowDialog(12);
        }
    }

    public void NewGame()
    {
        // The NewGame state makes isPlaying false, so Brick_OnBrickSelected ignores taps while the
        // board is being rebuilt.
        SetGameState(GameState.NewGame);

        // First run
        if (StatsManager.Worlds[World].LastPlayed == -1)
        {
            // A LastPlayed of -1 means the world was never played, so starting its first level
            // grants that world's achievement.
            if (World == 0 && Level == 0) PlayGames.Achivment(0);
            if (World == 1 && Level == 0) PlayGames.Achivment(2);
            if (World == 2 && Level == 0) PlayGames.Achivment(1);
        }

        // Update Last Played Level
        StatsManager.Worlds[World].LastPlayed = Level;
        StatsManager.Save();
        timer = 0;
        // Per-game state is reset before the board is built: timer, the no-miss flag, selection
        // stack and combo.
        EagleEye = true;
        ScoreSelection = new Stack<BrickBase>();
        ScoreManager.ComboNull();
        BoardManager.NewGame(World, Level);

        // Board_OnBoardReady reads the level's Points from this copy.
        CurrentLevelJson = BoardManager.CurrentLevel;

        UiManager.CounterText.text = BoardManager.BaseBricks.Count.ToString();
        CameraController.InitGamePlay();
        CameraController.SetFOV(CalculateFOV(BoardManager.TotalCount));

        SetGameState(GameManager.GameState.Playing);
        TutorialShow();
    }

    // Calculate Optimal FOV by Bricks Count
    private float CalculateFOV(int bricksCount)
    {
        // Picks the first band that fits. For example, 60 bricks fails the < 20 and < 50 checks
        // and returns 42, while 145 or more returns 50.
        if (bricksCount < 20) return 35;
        if (bricksCount < 50) return 40;
        if (bricksCount < 80) return 42;
        if (bricksCount < 145) return 45;

        return 50; // default
    }

    public void Restart()
    {
        BoardManager.Clean();
        UiManager.HideDialog();

        NewGame();
    }

    public void NextLevel()
    {
        UiManager.HideDialog();
        // On the last level of a world, play moves to level 0 of the next world. On the last level
        // of the last world, both values stay the same and that level is replayed.
        if (Level < LevelsCount - 1)
        {
            Level++;
        }
        else
        {
            if (World < LevelsManager.LevelAssets.Length - 1) { World++; Level = 0; }
        }
        NewGame();
    }

    public void PrevLevel()
    {
        UiManager.HideDialog();
        if (Level > 0)
        {
            Level--;
        }
        else
        {
            // From level 0 of a later world, play steps back to the last level of the previous
            // world. In world 0, level 0 is replayed.
            if (World > 0) { World--; Level = LevelsManager.LevelAssets[World].Count - 1; };
        }
        NewGame();
    }

    public void ExitToMenu(bool gameOver)
    {
        Config.ReturnFromWorld = World;
        Config.ReturnFromLevel = Level;
        UiManager.HideDialog();
        // Both operands of & are always evaluated. With gameOver true and no world unlocked (-1),
        // the level select opens with the next level. Above 0, scene 0 is reloaded. With any other
        // value, only the return position is stored and the dialog hidden.
        if (Config.WorldUnlocked == -1 & gameOver)
        {
            SetGameState(GameState.GameOver);
            BoardManager.Clean();
            UiManager.ShowMenu(0);
            UiManager.levelSelect.PopulateButtons(Config.SelectedWorld, Level + 1);
            StatsManager.Save();
            return;
        }
        // World unlocked
        else if (Config.WorldUnlocked > 0 & gameOver)
        {
            SetGameState(GameState.ExitToMenu);
            SceneManager.LoadScene(0);
            return;
        }

        if (!gameOver)
        {
            SetGameState(GameState.ExitToMenu);
            StatsManager.Save();
            SceneManager.LoadScene(0);
        }
    }
    #endregion

    void Update()
    {
        // Escape shows dialog 1 while playing and leaves to the menu from level select. AdShowing
        // switches back to Playing once the ad is no longer on screen.
        switch (gameState)
        {
            case GameState.Playing:
                timer += UnityEngine.Time.deltaTime;
                UiManager.TimerText.text = GameTimer();
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    UiManager.ShowDialog(1);
                }
                break;
            case GameState.LevelSelect:
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ExitToMenu(false);
                }
                break;
            case GameState.AdShowing:
                if (!Advertisement.isShowing)
                {
                    SetGameState(GameState.Playing);
                }
                break;
            case GameState.Paused:
                break;
            case GameState.GameOver:
                break;
            case GameState.NewGame:
                break;
            case GameState.ExitToMenu:
                break;
        }
    }

    public string GameTimer()
    {
        // Formats whole minutes and seconds; for example 125.7 seconds gives 2 and 5, shown as
        // "02:05".
        int minutes = (int)(timer / 60);
        int seconds = (int)(timer % 60);

        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    public void GoBack()
    {
        // One coin is taken only when a pair was actually restored. With no coins at all, dialog 5
        // opens instead.
        if (Bank.Cash > 0)
        {
            if (BoardManager.RestoreJustKilled())
            {
                Bank.Take(1, "GoBack");
                UpdateMoves();
                // The counter shows live bricks and the board total, separated by a dot.
                UiManager.CounterText.text = BoardManager.GetLiveBricks().ToString() + " · " + BoardManager.TotalCount.ToString();
                ScoreManager.ComboTakeOne();
            }
        }
        else
        {
            UiManager.ShowDialog(5);
        }
    }

    private void Score()
    {
        Simulator.Hint = false;
        SoundManager.PlaySFX(Sound.Score);
        // The position of the last hit brick places the score effect, so LastHitBrick must hold
        // that pair by the time Score runs.
        Vector3 brickPosition = BoardManager.LastHitBrick.Peek().Brick.transform.position;
        ScoreManager.Hit(true, brickPosition);
        CleanSelection();
        int bricksLive = BoardManager.GetLiveBricks();
        // A cleared board ends the game after one second and returns before UpdateMoves, so the
        // no-moves check does not run on an empty board.
        if (bricksLive == 0)
        {
            Invoke("GameOver", 1f);
            return;
        }

        UpdateMoves();
        UiManager.CounterText.text = bricksLive.ToString();
    }

    private void Miss()
    {
        // Only a full pair is handled. Both bricks are popped and marked as missed, the combo is
        // reset, and EagleEye is cleared for the rest of this game.
        if (ScoreSelection.Count != 2) return;
        ScoreSelection.Pop().Brick.Miss();
        ScoreSelection.Pop().Brick.Miss();
        SoundManager.PlaySFX(Sound.BrickDeselect);

        ScoreManager.ComboNull();
        EagleEye = false;
        CleanSelection();
        Log.info("Miss, new count: " + BoardManager.GetLiveBricks() );
    }

    public void Deselect()
    {
        // Only a single pending selection can be dropped; a pair is already handled by Score or
        // Miss.
        if (ScoreSelection.Count == 1)
        {
            ScoreSelection.Pop().SetSelected(false);
            SoundManager.PlaySFX(Sound.BrickDeselect);
        }
    }

    private void CleanSelection()
    {
        ScoreSelection.Clear();
    }

    private void Select(BrickBase selection)
    {
        // Bricks that are covered or already removed are ignored. Tapping the one selected brick
        // again unselects it.
        if (!BoardManager.isOnTop(selection)) return;
        if (selection.isDead) return;

        if (ScoreSelection.Count == 1 && selection == ScoreSelection.Peek())
        {
            ScoreSelection.Pop();
            selection.SetSelected(false);
            SoundManager.PlaySFX(Sound.BrickSelect);
            return;
        }

        // First selection
        if (ScoreSelection.Count == 0)
        {
            if (Simulator.Hint) Simulator.ShowHint();
            SoundManager.PlaySFX(Sound.BrickSelect);
            ScoreSelection.Push(selection);
            selection.SetSelected(true);
        }

        // Second selection
        if (ScoreSelection.Count == 1 && selection != ScoreSelection.Peek())
        {
            ScoreSelection.Push(selection);
            selection.SetSelected(true);
            if (Simulator.Hint) Simulator.ShowHint();
            // The pair is checked as a whole: a match scores and empties the stack, and anything
            // else goes to Miss.
            if (BoardManager.isMatch(ScoreSelection))
            {
                Score();
                return;
            }
            Miss();
        }
    }

    private void NoMoreMovesLeft()
    {
        // Logs the dead end with the brick count, then restarts the same level one second after
        // clearing the board.
        Analytics.DeadEnd(World, Level, BoardManager.BaseBricks.Count);

        UiManager.ShowInfoDialog("Sorry, bad moves...\r\n Try again...");
        BoardManager.Clean();
        Invoke("NewGame", 1f);
    }

    /// <summary>
    /// Refreshes the free list first because both the moves label and the fading of blocked bricks
    /// depend on it. Zero moves leads to NoMoreMovesLeft one second later.
    /// </summary>
    private void UpdateMoves()
    {
        Simulator.UpdateFreeList();
        int moves = Simulator.Moves;
        UiManager.MovesText.text = moves.ToString();
        BoardManager.FadeNotFreeBricks();

        if (moves == 0)
        {
            SoundManager.PlaySFX(Sound.ComboGone);
            Invoke("NoMoreMovesLeft", 1f);
        }
    }

    /// <summary>
    /// Sums a bonus per pair: pair i gives i*10 for i up to 9 and 100 after that. For example, 20
    /// bricks makes 10 pairs, giving 10 + 20 + ... + 90 = 450 plus 100, so 550.
    /// </summary>
    private int GetMaxPoints(int bricks)
    {
        int bonus=0;
        int pairs = bricks / 2;
        for (int i = 1; i < pairs + 1; i++)
        {
           if (i < 10)
                bonus += i*10;
           else 
                bonus += 100;
        }

        return bonus;
    }

    private void GameOver()
    {

        SetGameState(GameState.GameOver);
        ScoreManager.TimerReset(false);

        int stars = 0;
        int coins = 0;

        int maxPoints = GetMaxPoints(BoardManager.TotalCount);

        // Stars need a total strictly above 30%, 50% and 75% of the maximum, and world 0 raises
        // the top threshold to 85%. With a maximum of 550 that means more than 165, 275 and 412.5,
        // or 467.5 in world 0.
        float star2 = maxPoints * 0.3f;
        float star3 = maxPoints * 0.5f;
        float starMax = maxPoints * 0.75f;

        if (World == 0 ) starMax = maxPoints * 0.85f;

        if (ScoreManager.Total > star2) stars = 1;
        if (ScoreManager.Total > star3) stars = 2;
        if (ScoreManager.Total > starMax) stars = 3;

        float[] starPoints = new float[3] { star2, star3, starMax };

        // Coins are earned only when the stored best is beaten, and equal the stars gained over
        // the stored stars. For example, going from 1 star to 3 gives 2.
        if (StatsManager.Worlds[World].Level[Level].Points < ScoreManager.Total)
        {
            coins = stars - StatsManager.Worlds[World].Level[Level].Stars;

            if (ScoreManager.Total == maxPoints)
            {
                PlayGames.StepAchivment(World);
            }
        }

        Log.info(this + String.Format("Score IS: {0} [max:{4} ] S2 [{1}] S3 [{2}] SMax [{6}] stars = {3} / Cash = {5} ", ScoreManager.Total, star2, star3, stars, maxPoints, coins, starMax));

        StatsManager.Worlds[World].Level[Level].Update(ScoreManager.Total, timer, stars);
        // Unlock next level
        if (Level < StatsManager.Worlds[World].Level.Count - 1)
        {
            // A next level that is not open is replaced with a fresh Stat before being unlocked,
            // and it becomes the world's last played level.
            if (!StatsManager.Worlds[World].Level[Level + 1].isOpen) StatsManager.Worlds[World].Level[Level + 1] = new Stat(Level + 1);
            StatsManager.Worlds[World].Level[Level + 1].Unlock();
            StatsManager.Worlds[World].LastPlayed = Level + 1;
        }
        // World over call
        if (StatsManager.Worlds[World].LevelsWon == StatsManager.Worlds[World].Level.Count)
        {
            Analytics.WorldOver(World, Level, StatsManager.Worlds[World].GameTime, Bank.Cash);
            if (World < 2)
            {
                if (StatsManager.Worlds[World + 1].isOpen == false)
                {
                    StatsManager.Worlds[World + 1].OpenWorld();
                    StatsManager.Worlds[World + 1].Level[0].Open();
                    StatsManager.Worlds[World + 1].LastPlayed = 0;
                    Config.WorldUnlocked = World + 1;
                }
            }
            else if (World == 2)
            {
                Config.WorldUnlocked = 3;
            }
        }
        StatsManager.Save();

        // EagleEye is set at each new game and cleared by any miss, so this needs a game with no
        // misses past level 3.
        if (Level > 3 && EagleEye)
        {
            PlayGames.Achivment(3);
        }
        UiManager.ShowDialog(0);
        UiManager.Dialogs[0].GetComponent<ShowOverPoints>().ShowPoints(ScoreManager.Total, maxPoints, GameTimer(), stars, coins, starPoints);
        PlayGames.Score(StatsManager.Worlds[World].TotalPoints, World);
        Analytics.Score(World, Level, ScoreManager.Total, stars);
    }

    public void ResetGame()
    {
        Level = 0;
        // Sets the stored "LastLevel" preference to 0 and resets the bank before the application
        // quits.
        PlayerPrefs.SetInt("LastLevel", Level);
        Bank.Reset();
        Quit();
    }

    public void PlayAlone()
    {
        // Boards with two or fewer bricks are not simulated. A simulation that leaves no bricks
        // schedules GameOver two seconds later.
        if (BoardManager.BaseBricks.Count > 2)
        {
            string Message = "";
            int bricksLeft = Simulator.Simulate(true);
            if (bricksLeft > 0)
            {
                Message = "not good, some bricks left: " + bricksLeft;
            }
            else
            {
                Message = "Great, I made it, WIN!";
                Invoke("GameOver", 2f);
            }

            UiManager.ShowInfoDialog(Message);
        }
        else
        {
            UiManager.ShowInfoDialog("Nothing to play with!");
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ReturnToLevelSelect()
    {
        UiManager.ShowMenu(0);
        UiManager.levelSelect.PopulateButtons(Config.SelectedWorld, Level);
    }

    public void ShareScore()
    {
        // Starts a fresh board and then sets the state to GameOver straight away, so taps are
        // ignored while dialog 10 is shown. The current menu's canvas is also hidden.
        BoardManager.Clean();
        NewGame();
        SetGameState(GameState.GameOver);

        UiManager.ShowDialog(10);

        if (UiManager.currentMenu != null)
        {
            UiManager.currentMenu.IsOpen = false;
            UiManager.currentMenu.GetComponent<Canvas>().enabled = false;
        }
    }

    ShowOptions options = new ShowOptions();
    private bool EagleEye = true;




}
