/*
 * Drives the menu scene with typed commands and checks the printed screens and the saved stats.
 * Most tests write progress straight into Stats, save it and call Restart, so the program reads
 * those saves back before the menus are clicked. MarkWon marks levels as won. WinLastLevel then
 * plays a world's level 20 for real. The world select screen printed afterwards shows how the menu
 * reacts to a world being finished. Each test runs in its own temporary save folder, which Game
 * provides.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu scene: logo, main menu, world select, loading worlds, unlocks and the end of the game.</summary>
public class MenuTests : Game
{
    /// <summary>
    /// Update takes points, a time in seconds and stars (Update(100, 65, 3) prints Time 01:05 in
    /// WorldTests). Each level here gets 100 points and 3 stars. MarkWon(0, 19) leaves level 20 of
    /// world 1 unwon, so a real win of that level triggers the unlock.
    /// </summary>
    static void MarkWon(int world, int levels)
    {
        Stats.Worlds[world].OpenWorld();
        for (int i = 0; i < levels; i++) Stats.Worlds[world].Level[i].Update(100, 10, 3);
        Stats.Save();
    }

    /// <summary>Plays and wins the world's level 20, then presses LevelSelect in the GameOver dialog.</summary>
    string WinLastLevel(int world)
    {
        // Index 19 is level 20. LastPlayed makes the world's MiddleLevel button start that level.
        // Restart is needed so the program loads these saved values.
        Stats.Worlds[world].Level[19].Open();
        Stats.Worlds[world].LastPlayed = 19;
        Stats.Save();
        Restart();
        // World buttons are numbered from 1, while Stats.Worlds is indexed from 0.
        Run("wait 2", "click Play", "click World" + (world + 1), "wait 3", "click MiddleLevel", "wait 2");
        Solve();
        return Run("wait 2", "click LevelSelect", "wait 1", "show");
    }

    [Fact]
    public void FirstStartShowsLogoThenMenuWithNewStatsAndSignsIn()
    {
        // The logo is still showing at 1.4 seconds, and the main menu appears by 1.5 seconds. A
        // new save holds three worlds of 20 levels with only the first open. Sign-in succeeds
        // because Game sets Social.Offline to false.
        Assert.Contains("Studio: Logo", Run("wait 1.4", "show"));
        Assert.Contains("== MainMenu ==", Run("wait 0.1", "show"));
        Assert.Equal(new[] { 20, 20, 20 }, Stats.Worlds.Select(w => w.Level.Count));
        Assert.Equal(new[] { true, false, false }, Stats.Worlds.Select(w => w.isOpen));
        Assert.True(Find<PlayGames>().isActive && Config.instance.GPSOK);

        string select = Run("click Play", "show");
        // 60 stars is 20 levels times 3 stars.
        Assert.Matches(@"\[World1\]\s+Name: Garden Day\s+Stars: 0/60\s+Opened: 1/20\s+Points: 0", select);
        Assert.Matches(@"\[World2\] \(not interactable\)\s+Name: Garden Night\s+Opened: LOCKED\s+\[World3\] \(not interactable\)\s+Name: Lake Night\s+Opened: LOCKED", select);
    }

    [Fact]
    public void BackAndEscapeGoBackAndEscapeOnMainMenuQuits()
    {
        Assert.Contains("== WorldSelect ==", Run("wait 2", "click Play", "show"));
        Assert.Contains("== MainMenu ==", Run("click Back", "show"));
        // Escape on world select acts like Back. Only Escape on the main menu requests quit.
        Assert.Contains("== MainMenu ==", Run("click Play", "key Escape", "show"));
        Assert.False(Engine.quitRequested);
        Run("key Escape");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void WorldButtonLoadsWorldWithProgressAndMusic()
    {
        string loading = Run("wait 2", "click Play", "click World1", "wait 1.2", "show");
        Assert.Contains("== WorldSelect ==", loading);
        // Loading takes more than 1.2 seconds: progress is between 0.1 and 0.9 while the screen is
        // still WorldSelect. One second later the world's level select and theme are up.
        Assert.Matches(@"LoadProgress = 0\.[1-9]", loading);
        string world = Run("wait 1", "show");
        Assert.Contains("== LevelSelect ==", world);
        Assert.Contains("Sounds: World1Theme", world);
    }

    [Fact]
    public void MenuButtonInWorldReturnsToWorldSelect()
    {
        string menu = Run("wait 2", "click Play", "click World1", "wait 3", "click Menu", "wait 1", "show");
        Assert.Contains("== WorldSelect ==", menu);
        Assert.Contains("Sounds: MenuTheme", menu);
        // After returning from a world, ReturnFromWorld is reset to -1.
        Assert.Equal(-1, Config.instance.ReturnFromWorld);
    }

    [Fact]
    public void WinningWorldsLastLevelUnlocksNextWorld()
    {
        // The Unlock animator trigger is checked on worldButton[0].
        MarkWon(0, 19);
        string menu = WinLastLevel(0);
        Assert.Matches(@"\[World2\]\s+Name: Garden Night\s+Stars: 0/60\s+Opened: 1/20\s+Points: 0", menu);
        Assert.Contains("[World3] (not interactable)", menu);
        Assert.Contains("Unlock", Find<GameLoader>().worldButton[0].GetComponent<Animator>().triggers);
    }

    [Fact]
    public void WinningEveryLevelShowsGameCompletedAndPrize()
    {
        // Every level is won except world 3's level 20. Winning it shows GameCompleted, Collect
        // gives a prize from 1 to 3, and all_worlds_completed reaches 100%.
        MarkWon(0, 20);
        MarkWon(1, 20);
        MarkWon(2, 19);
        Assert.Matches(@"== GameCompleted ==\s+Message: All worlds completed!", WinLastLevel(2));
        Assert.Matches(@"== WinDialog ==\s+Prize: You won prize [1-3]!", Run("click Collect", "show"));
        Assert.Contains("all_worlds_completed 100%", Run("key Escape", "click Achievements"));
    }

    [Fact]
    public void MainMenuButtonsReachPlayGamesWebsiteAndQuit()
    {
        string output = Run("wait 2", "click Achievements", "click Leaderboard", "click Website");
        Assert.Contains("Achievements: ", output);
        Assert.Contains("Leaderboards: ", output);
        Assert.Contains("OpenURL: http://www.studio.example", output);
        Run("click Quit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void ProgressLastsAfterRestart()
    {
        PlayFirstLevel();
        // OK dismisses the first-play tutorial before solving. Progress must survive quitting and
        // a Restart.
        Run("click OK");
        Solve();
        Run("wait 2", "click LevelSelect", "click Menu", "wait 1", "key Escape", "click Quit");
        Restart();
        Assert.Matches(@"\[World1\]\s+Name: Garden Day\s+Stars: [1-3]/60\s+Opened: 1/20\s+Points: [1-9]", Run("wait 2", "click Play", "show"));
    }

    [Fact]
    public void NextWorldOpensOnlyWhenEveryLevelHasPointsAndAStar()
    {
        // A level with 100 points but 0 stars and a level with 1 star but 0 points both fail to
        // count, so LevelsWon is 18 of 20. A level counts only with points and at least one star.
        MarkWon(0, 20);
        Stats.Worlds[0].Level[19].Update(100, 10, 0);
        Stats.Worlds[0].Level[18].Update(0, 10, 1);
        Assert.Equal(18, Stats.Worlds[0].LevelsWon);
        Stats.Save();
        Restart();
        Assert.Contains("[World2] (not interactable)", Run("wait 2", "click Play", "show"));

        // MarkWon saves on its own, so the Restart sees all 20 levels won and World2 opens.
        MarkWon(0, 20);
        Restart();
        Assert.Matches(@"\[World2\]\s+Name: Garden Night\s+Stars: 0/60\s+Opened: 1/20", Run("wait 2", "click Play", "show"));
    }

    [Fact]
    public void ThirdWorldUnlockShowsGameCompletedOnlyWhenEveryLevelIsWon()
    {
        MarkWon(0, 20);
        MarkWon(1, 20);
        MarkWon(2, 20);
        // Level 5 is left with 0 stars. WorldUnlocked is set to 3 while inside world 1, so
        // returning to the menu runs the third-world check. GameCompleted must wait until every
        // level is won again.
        Stats.Worlds[0].Level[4].Update(100, 10, 0);
        Stats.Save();
        Run("wait 2", "click Play", "click World1", "wait 3");
        Config.instance.WorldUnlocked = 3;
        string menu = Run("click Menu", "wait 1", "show");
        Assert.Contains("== WorldSelect ==", menu);
        Assert.DoesNotContain("GameCompleted", menu);

        MarkWon(0, 20);
        Run("click World1", "wait 3");
        Config.instance.WorldUnlocked = 3;
        Assert.Contains("== GameCompleted ==", Run("click Menu", "wait 1", "show"));
    }
}
