/*
 * Tests the world scene: level select paging and buying, seeded level building, scoring and
 * combos, game over stars and coins, dead ends, pause, and the board rules. Tap clicks bricks by
 * their object names and prints the screen. Brick makes loose BrickBase objects that a test adds
 * to Board.BaseBricks to probe isFree, isOnTop and FindSeed. KeepHintedPair retypes every brick
 * except the hinted pair, so taking that pair leaves a dead end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>World scene: level select, play, score, game over, hint, undo, pause; board rules.</summary>
public class WorldTests : Game
{
    static WorldStat World1 => Stats.Worlds[0];

    string Tap(params BrickBase[] bricks) => Run(bricks.Select(b => "click " + b.Brick.name).Append("show").ToArray());

    /// <summary>
    /// The id also serves as the index, and the position is zero.
    /// </summary>
    static BrickBase Brick(int id, int x, int y, int z, int type) => new BrickBase(id, x, y, z, type, id, Vector3.zero);

    /// <summary>Gives each brick but the pair the tutorial hint lit a type of its own.</summary>
    BrickBase[] KeepHintedPair()
    {
        // Brick names are read from the printed lines of bricks in hint state.
        var lit = Regex.Matches(Run("show"), @"(\d+) tile\d\d hint").Select(m => Board.GetBrickBaseByName(m.Groups[1].Value)).ToArray();
        Assert.Equal(2, lit.Length);
        // 10 + Index gives each other brick its own type as long as indices differ, so none of
        // them can match.
        foreach (var b in Board.BaseBricks.Except(lit)) b.Type = 10 + b.Index;
        return lit;
    }

    [Fact]
    public void LevelSelectShowsScrollsAndBuysALevel()
    {
        Run("wait 2");
        // Level 1 is won in 65 seconds, shown as 01:05. Level 2 is unlocked but not open, so it
        // shows a cost of 1 coin.
        World1.Level[0].Update(100, 65, 3); World1.Level[1].Unlock(); World1.LastPlayed = 1; Stats.Save();
        string s = Run("click Play", "click World1", "wait 3", "show");
        Assert.Matches(@"\[LeftLevel\]\s+Number: Level 1\s+Bricks: 8\s+Stars: 3\s+Points: 100\s+Time: 01:05", s);
        Assert.Matches(@"\[MiddleLevel\]\s+Number: Level 2\s+Bricks: 12\s+Cost: 1", s);
        Assert.Matches(@"\[RightLevel\] \(not interactable\)\s+Number: Level 3\s+Bricks: 16\s+\[Left\]", s);
        Assert.All(Find<LevelsSelect>().levelButton, b => Assert.Equal(1, b.rImage.texture.width));

        // Paging stops at level 20, so only the 19th Right press is refused. Likewise only the
        // 20th Left press is refused on the way back.
        Assert.Single(Regex.Matches(Run(Enumerable.Repeat("click Right", 19).ToArray()), "Can't press Right"));
        Assert.Matches(@"\[MiddleLevel\] \(not interactable\)\s+Number: Level 20\s+Bricks: 136\s+\[Left\]", Run("show"));
        Assert.Single(Regex.Matches(Run(Enumerable.Repeat("click Left", 20).ToArray()), "Can't press Left"));
        Assert.Matches(@"^== LevelSelect ==\s+\[MiddleLevel\]\s+Number: Level 1", Run("show"));

        // Buying level 2 with 0 coins opens NoCoins.
        Assert.Contains("== NoCoins ==", Run("click Right", "click MiddleLevel", "show"));
        Find<Bank>().Put(3, false);
        Assert.Contains("Coins: 3", Run("click Close", "wait 1", "show"));
        // After 3 coins are added, the purchase costs 1, leaving 2. Stats.Load shows the opening
        // was saved.
        Assert.Contains("Counter: 12", Run("click MiddleLevel", "wait 1", "show"));
        Assert.Equal(2, Find<Bank>().Cash);
        Stats.Load();
        Assert.True(World1.Level[1].isOpen);
        Run("click OK");
        Solve();
        // A first 3-star win pays one coin per new star: 2 + 3 = 5.
        Assert.Contains("Coins: 5", Run("click LevelSelect", "show"));
    }

    [Fact]
    public void PlayGameBuildsLevelsFromTheirSeedsWithTutorialsOnFirstPlay()
    {
        PlayFirstLevel();
        string s = Run("wait 1", "show");
        // First play of level 1 shows 8 bricks, a tutorial, a camera field of view of 35, faded
        // bricks and exactly two hinted ones.
        Assert.Matches(@"Counter: 8[\s\S]*== Tutorial1 ==[\s\S]*field of view 35[\s\S]* faded", s);
        Assert.Equal(2, Regex.Matches(s, " hint").Count);
        var free = Regex.Matches(s, @"tile(\d\d) (normal|hint)").GroupBy(m => m.Groups[1].Value);
        // Moves must equal the number of tile types with more than one brick in normal or hint
        // state.
        Assert.Contains("Moves: " + free.Count(g => g.Count() > 1), s);
        Assert.Contains("Timer: 00:03", Run("click OK", "wait 3", "show"));

        // Opens each next level and moves to it from Pause. Every board must be built from one of
        // the level's seeds with its brick count. Only levels 2, 3 and 10 show a tutorial.
        for (int i = 1; i < 20; i++)
        {
            World1.Level[i].Open();
            s = Run("click OK", "click Pause", "click NextLevel", "show");
            var level = GameManager.CurrentLevelJson;
            Assert.Contains(Board.CurrentSeed, level.Seeds);
            Assert.Contains("Counter: " + level.Bricks, s);
            Assert.Equal(i == 1 || i == 2 || i == 9, s.Contains("== Tutorial"));
            Assert.DoesNotContain("== Pause ==", s);
        }
        Run("click Pause", "click NextLevel");
        // NextLevel after world 1's level 20 goes to world 2's first level, indices (1, 0).
        Assert.Equal((1, 0), (GameManager.World, GameManager.Level));
    }

    [Fact]
    public void TapsScoreAtARisingComboCappedAtTenThatAMissResets()
    {
        Run("wait 2");
        // Level 5 is index 4.
        World1.Level[4].Open(); World1.LastPlayed = 4; Stats.Save();
        Run("click Play", "click World1", "wait 3", "click MiddleLevel", "wait 1");
        var free = Free();
        // Tapping the same free brick twice selects it, then deselects it.
        Assert.Matches(free[0].Brick.name + @" tile\d\d selected", Tap(free[0]));
        Assert.Matches(free[0].Brick.name + @" tile\d\d normal", Tap(free[0]));
        Solve();
        // A solve with no miss scores the maximum, 750.
        Assert.Matches(@"Points: 750\s+MaxPoints: 750[\s\S]*Stars: 3/3", Run("wait 1", "show"));

        Run("click Replay");
        MatchPair(); MatchPair();
        // The first two pairs score 10 and then 20, so 30 at combo x2.
        Assert.Matches(@"Counter: 20\s+Moves: \d+\s+Coins: 3\s+Score: 30\s+Combo: x2", Run("show"));
        free = Free();
        // A mismatched tap removes nothing, since the counter stays 20, but it resets the combo to
        // x1. The score falls to 580 and 2 stars.
        Assert.Matches(@"Counter: 20[\s\S]*Combo: x1", Tap(free[0], free.First(b => b.Type != free[0].Type)));
        Solve();
        Assert.Matches(@"Points: 580[\s\S]*Stars: 2/3", Run("wait 1", "show"));

        // Slot 3 is renamed so its progress can be read. A clean replay after a miss earns it.
        Find<PlayGames>().Achievements[3] = "eagle_eye_after_a_miss";
        Run("click Replay");
        Solve();
        Assert.Contains("eagle_eye_after_a_miss 100%", Run("wait 1", "click LevelSelect", "click Menu", "wait 1", "click Back", "click Achievements"));
    }

    [Fact]
    public void GameOverGivesStarsOverStrictThresholdsAndCoinsForNewStars()
    {
        PlayFirstLevel();
        Run("click OK");
        MatchPair(); Run("wait 1"); MatchPair();
        // The combo holds at 6.5 seconds after a pair and is gone by 7.5.
        Assert.Contains("Combo: x2", Run("wait 6.5", "show"));
        Assert.Contains("Combo: x1", Run("wait 1", "show"));
        MatchPair(); Run("wait 8"); MatchPair();
        // 50 points against star thresholds 30/50/85 earns only 1 star, so a threshold must be
        // beaten, not met. One new star pays +1. The save records the points, unlocks level 2 and
        // sets LastPlayed to 1.
        Assert.Matches(@"== GameOver ==\s+Points: 50\s+MaxPoints: 100\s+Time: 00:1\d\s+Stars: 1/3\s+CoinsWon: \+1\s+StarPoints: 30 / 50 / 85", Run("wait 2", "show"));
        Run("wait 1");
        Assert.Equal(1, Find<Bank>().Cash);
        Stats.Load();
        Assert.Equal((50, 1, true, 1), (World1.Level[0].Points, World1.Level[0].Stars, World1.Level[1].isUnlocked, World1.LastPlayed));

        Run("click Replay");
        Solve();
        // Replaying for 3 stars pays only the two new stars, bringing cash to 3.
        Assert.Matches(@"Points: 100[\s\S]*Stars: 3/3\s+CoinsWon: \+2", Run("wait 1", "show"));
        Run("wait 1");
        Assert.Equal(3, Find<Bank>().Cash);
        // Next starts level 2 with 12 bricks, and no section header is printed before Sounds.
        Assert.Matches(@"Counter: 12[^=]*Sounds", Run("click Next", "show"));
    }

    [Fact]
    public void DeadEndRestartsAndAutoPlayWinsOrCountsTheBricksLeft()
    {
        PlayFirstLevel();
        // The retyping is done before dismissing the tutorial, so after the pair no move is left.
        var pair = KeepHintedPair();
        Run("click OK");
        Tap(pair);
        Assert.Contains("Sorry, bad moves", Run("wait 1", "show"));
        // The restart rebuilds the board from its seed, so the bricks are retyped again before
        // AutoPlay.
        Assert.Contains("Counter: 8", Run("wait 2", "show"));
        KeepHintedPair();
        // On the retyped board, AutoPlay stops with 6 bricks left. After a Restart restores the
        // real types, it clears the board.
        Assert.Contains("some bricks left: 6", Run("click OK", "click AutoPlay", "show"));
        Assert.Contains("Great, I made it, WIN!", Run("click OK", "click Pause", "click Restart", "click OK", "click AutoPlay", "show"));
        Assert.Contains("== GameOver ==", Run("wait 2", "show"));
        string s = Run("click Share", "show");
        Assert.Contains("== Share ==", s);
        Assert.DoesNotContain("== GamePlay ==", s);
        Assert.Contains("== LevelSelect ==", Run("click Close", "show"));
    }

    [Fact]
    public void PauseStopsTheTimerAndLeadsToRestartLevelsExitOrReset()
    {
        PlayFirstLevel();
        Run("click OK");
        MatchPair();
        // The timer stays at 00:02 through 5 seconds of pause.
        Assert.Contains("Timer: 00:02", Run("wait 2", "click Pause", "wait 5", "show"));
        Assert.Contains("== Pause ==", Run("click Resume", "key Escape", "show"));
        string s = Run("click Restart", "show");
        // Restart resets the counter and the score and closes Pause.
        Assert.Matches(@"Counter: 8[\s\S]*Score: 0", s);
        Assert.DoesNotContain("== Pause ==", s);
        Assert.Matches(@"== LevelSelect ==\s+\[MiddleLevel\]\s+Number: Level 1", Run("click OK", "click Pause", "click Levels", "show"));
        // After leaving for level select, the joystick canvas must no longer block raycasts.
        Assert.False(Find<UIManager>().JoyCanvas.blocksRaycasts);
        Find<Bank>().Put(2, false);
        // Two coins are put in the bank before reaching world select through Pause and Exit.
        Assert.Contains("== WorldSelect ==", Run("click MiddleLevel", "wait 1", "click OK", "click Pause", "click Exit", "wait 1", "show"));
        Run("click World1", "wait 3", "click MiddleLevel", "wait 1", "click OK", "click Pause", "click ResetGame");
        // ResetGame requests quit and leaves cash at 0.
        Assert.True(Engine.quitRequested);
        Assert.Equal(0, Find<Bank>().Cash);
    }

    [Fact]
    public void NextLevelStopsAtTheLastLevelOfTheLastWorld()
    {
        Run("wait 2");
        var world3 = Stats.Worlds[2];
        world3.OpenWorld(); world3.Level[19].Open(); world3.LastPlayed = 19; Stats.Save();
        Restart();
        string s = Run("wait 2", "click Play", "click World3", "wait 3", "click MiddleLevel", "wait 1", "click Pause", "click NextLevel", "show");
        // On world 3's level 20, NextLevel stays on the same level. That board has 144 bricks and
        // a field of view of 45.
        Assert.Equal((2, 19), (GameManager.World, GameManager.Level));
        Assert.Matches(@"Counter: 144[\s\S]*field of view 45", s);
    }

    [Fact]
    public void FreeOnTopAndFindSeedRules()
    {
        Run("wait 2", "click Play", "click World1", "wait 3");
        // left sits two units left of mid on the same row and right two units right, one row off.
        // top is on layer 1, offset by one in x and y. With left and right beside it and top over
        // it, mid is neither free nor on top. Once left and top are dead, mid is both.
        BrickBase mid = Brick(1, 4, 4, 0, 0), left = Brick(2, 2, 4, 0, 1), right = Brick(3, 6, 5, 0, 0), top = Brick(4, 5, 3, 1, 1);
        Board.BaseBricks.AddRange(new[] { mid, left, right, top });
        Assert.True(!Board.isFree(mid) && Board.isFree(left) && !Board.isOnTop(mid));
        left.isDead = top.isDead = true;
        Assert.True(Board.isFree(mid) && Board.isOnTop(mid));

        var row = Enumerable.Range(0, 4).Select(i => Brick(i + 1, 2 * i, 0, 0, i % 2)).ToList();
        // Types 0,1,0,1 in a row give no free matching pair, so all 4 bricks stay. Types 0,1,1,0
        // clear fully. A single brick leaves 1.
        Assert.Equal(4, new FindSeed().FindSolution(row, 0).RestBricks);
        row[2].Type = 1; row[3].Type = 0;
        Assert.Equal(0, new FindSeed().FindSolution(row, 0).RestBricks);
        Assert.Equal(1, new FindSeed().FindSolution(row.Take(1).ToList(), 0).RestBricks);
        var sorted = new List<BrickBase> { top, row[3], row[1] };
        sorted.Sort();
        // The expected order puts the two layer-0 bricks, by x, before the layer-1 brick.
        Assert.Equal(new[] { row[1], row[3], top }, sorted);
    }

    [Fact]
    public void HintAndUndoCostACoinOrOpenNoCoins()
    {
        PlayFirstLevel();
        Run("click OK");
        MatchPair(); MatchPair();
        // Two pairs leave no coins, so Hint and Undo both open NoCoins.
        Assert.Contains("== NoCoins ==", Run("click Hint", "show"));
        Assert.Contains("== NoCoins ==", Run("click Close", "click Undo", "show"));
        Find<Bank>().Put(2, false);
        string s = Run("click Close", "wait 1", "click Hint", "wait 1", "show");
        var lit = Regex.Matches(s, @"tile(\d\d) hint");
        Assert.Equal(2, lit.Count);
        // The hint lights two bricks of the same type and costs one coin.
        Assert.Equal(lit[0].Groups[1].Value, lit[1].Groups[1].Value);
        Assert.Equal(1, Find<Bank>().Cash);
        // Undo returns the last pair, bringing the count from 4 back to 6 of 8, and spends the
        // last coin.
        Assert.Contains("Counter: 6 · 8", Run("click Undo", "show"));
        Assert.Equal(0, Find<Bank>().Cash);
    }
}
