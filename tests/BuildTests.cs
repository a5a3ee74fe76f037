/*
 * Checks that levels are built from their seeds. One test expects a fixed seed to build the same
 * board twice and another seed to build a different one. The other expects every seed of every
 * level to build bricks with distinct IDs that FindSeed's solver clears completely.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class BuildTests : Game
{
    /// <summary>A level played with one seed: its bricks' places, tiles and IDs.</summary>
    string BoardOf(int seed)
    {
        Run("wait 2", "click Play", "click World1", "wait 3");
        // Cutting the first level's seed list down to this one seed fixes which layout the next
        // MiddleLevel click builds.
        Find<LevelsManager>().LevelAssets[0].Levels[0].Seeds = new List<int> { seed };
        Run("click MiddleLevel", "wait 1");
        return string.Join(",", Board.BaseBricks.Select(b => b.X + ":" + b.Y + ":" + b.Z + ":" + b.Type + ":" + b.ID));
    }

    [Fact]
    public void ASeedAlwaysBuildsTheSameBoard()
    {
        string first = BoardOf(303114919);
        Restart();
        Assert.Equal(first, BoardOf(303114919));
        Restart();
        Assert.NotEqual(first, BoardOf(471885900));
    }

    [Fact]
    public void EverySeedOfEveryLevelBuildsABoardOfUniqueIDsThatCanBeCleared()
    {
        Run("wait 2", "click Play", "click World1", "wait 3");
        World[] worlds = Find<LevelsManager>().LevelAssets;
        var faults = new List<string>();
        for (int w = 0; w < worlds.Length; w++)
            for (int l = 0; l < worlds[w].Count; l++)
                foreach (int seed in worlds[w].Levels[l].Seeds.ToArray())
                {
                    // The seeds are read from a copy taken before the loop, so narrowing Seeds to
                    // one entry here makes NewGame use just this seed.
                    worlds[w].Levels[l].Seeds = new List<int> { seed };
                    Board.NewGame(w, l);
                    // A seed is reported when any ID repeats or the solver leaves RestBricks other
                    // than zero.
                    if (Board.BaseBricks.Select(b => b.ID).Distinct().Count() < Board.BaseBricks.Count
                        || new FindSeed().FindSolution(Board.BaseBricks, 0).RestBricks != 0)
                        faults.Add("world " + (w + 1) + ", level " + (l + 1) + ": " + seed);
                }
        Assert.Empty(faults);
    }
}
