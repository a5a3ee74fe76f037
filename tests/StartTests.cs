/*
 * Walks from the logo through the main menu and level select to the board, checking each printed
 * screen. On a new save only level 1 is playable. Board lines show a six-digit brick name, its
 * tile type and its state.
 */
using Xunit;

public class StartTests : Game
{
    [Fact]
    public void LogoThenMenuThenLevelSelectThenBoard()
    {
        Assert.Contains("Studio: Logo", Run("show"));
        string menu = Run("wait 2", "show");
        Assert.Contains("[Play]", menu);
        Assert.DoesNotContain("Logo", menu);

        string levels = Run("click Play", "click World1", "wait 3", "show");
        Assert.Contains("== LevelSelect ==", levels);
        Assert.Matches(@"\[MiddleLevel\]\s+Number: Level 1", levels);
        Assert.Matches(@"\[RightLevel\] \(not interactable\)\s+Number: Level 2", levels);

        string board = Run("click MiddleLevel", "wait 2", "show");
        Assert.Contains("== GamePlay ==", board);
        Assert.Matches(@"Bricks: [1-9]\d*\s+\d{6} tile\d\d (normal|faded|hint)", board);
    }
}
