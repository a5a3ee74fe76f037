/*
 * Checks coins, rewarded ads, store purchases, analytics lines, Play Games and server levels
 * through the printed output. Serve runs a small loopback HTTP server that returns fixed JSON.
 * Tests point LevelsManager.LevelsUrl at it with a {0:00} pattern, so GetLevelNet(12) asks for
 * /12.json, then wait 0.1 seconds for the board to rebuild. Perfect reads the progress of
 * perfect_world1 from printed achievement lines so before and after values can be compared.
 */
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Coins, ads, purchases, analytics, Play Games and the level server.</summary>
public class ServiceTests : Game
{
    [Fact]
    public void AdWinsCoinsThatShowAndAreKeptBetweenRuns()
    {
        PlayFirstLevel();
        // With no coins, Undo opens the dialog that offers WatchAd. The reward is one digit read
        // from the message. The coin counter still shows 0 while that dialog is open and updates
        // about a second later.
        string ad = Run("click OK", "click Undo", "click WatchAd", "show");
        Assert.Contains("Advertisement: rewardedVideo plays", ad);
        int won = int.Parse(Regex.Match(ad, @"== WinCoins ==\s+Message: \+(\d) coins").Groups[1].Value);
        Assert.Contains("Coins: 0", ad);
        Assert.Contains("Coins: " + won, Run("wait 1", "show"));
        Assert.DoesNotContain("WinCoins", Run("click OK", "show"));

        MatchPair();
        string hint = Run("click Hint", "show");
        // A hint costs one coin, and its analytics line reports the cash after that coin is taken.
        Assert.Contains($"Analytics: Hint world=0, level=0, cash={won - 1}", hint);
        Assert.Contains("Coins: " + (won - 1), hint);
        Restart();
        Assert.Contains("Coins: " + (won - 1), Run("wait 2", "click Play", "click World1", "wait 3", "show"));
    }

    [Fact]
    public void StoreAnswersUnpaidAndOnlyAProcessedPurchasePays()
    {
        PlayFirstLevel();
        // Clicking Buy45 in the test store fails, logs both click and cancel, and leaves cash at
        // 0.
        string failed = Run("click OK", "click Undo", "click Buy45", "show");
        Assert.Contains("Analytics: IapButtonClick id=45.coins", failed);
        Assert.Matches(@"== Info ==\s+Message: Purchase failed! 45.coins", failed);
        Assert.Contains("Analytics: IapButtonCancel id=45.coins", failed);
        Assert.Equal(0, Find<Bank>().Cash);

        Run("click OK", "click Undo");
        // Calling ProcessPurchase directly pays out: 20 + 45 + 100 = 165 coins. The message names
        // only the last purchase.
        foreach (int n in new[] { 20, 45, 100 }) GameObject.Find("Buy" + n).GetComponent<IAPButton>().ProcessPurchase();
        string paid = Run("wait 1", "show");
        Assert.Contains("Message: Item purchased! 100 coins added", paid);
        Assert.Contains("Coins: 165", paid);
    }

    [Fact]
    public void ShuffleAdLeavesASolvableBoard()
    {
        PlayFirstLevel();
        // Shuffle mode makes the dead-end ad reshuffle the board instead of paying coins.
        Find<Bank>().AdShowMode = Bank.AdMode.Shuffle;
        Run("click OK");
        MatchPair();
        for (int i = 0; i < 20; i++)
        {
            Board.Shuffle();
            // After every shuffle, each tile type must still have an even number of live bricks,
            // so pairs can always be formed.
            Assert.All(Board.BaseBricks.Where(b => !b.isDead).GroupBy(b => b.Type), g => Assert.Equal(0, g.Count() % 2));
        }
        string ad = Run("wait 1", "click Undo", "click WatchAd", "click OK");
        Assert.Matches(@"DeadEndShuffleAd world=0, level=0, cash=\d", ad);
        Assert.Contains("DeadEndShuffleWin win=True", ad);
        // Each live brick's mesh must be named tile plus its two-digit type, so the visible tile
        // agrees with the shuffled type.
        Assert.All(Board.BaseBricks.Where(b => !b.isDead), b => Assert.Equal($"tile{b.Type:00}", b.Brick.GetComponent<MeshFilter>().mesh.name));
        Solve();
        Assert.Equal(0, Board.GetLiveBricks());
    }

    [Fact]
    public void ShuffleAdRestartsABoardNoShuffleCanClear()
    {
        PlayFirstLevel();
        Find<Bank>().AdShowMode = Bank.AdMode.Shuffle;
        // A five-tile stack beside three single tiles can't be cleared by any shuffle.
        string Layer(string row) => row.PadRight(32, '0') + row.Replace('1', '3').Replace('2', '4').PadRight(544, '0');
        // Eight bricks in five layers with a single seed. The first layer string comes from a
        // four-group row, and the four upper layers repeat the row "12".
        var stack = new LevelsManager.Info { Bricks = 8, Layers = 5, Seeds = new() { 1 }, LevelData = Layer("1200120012001200") + string.Concat(Enumerable.Repeat(Layer("12"), 4)) };
        Run("click OK");
        // Disposing the listener at the end of the using block stops the server once the board has
        // loaded.
        using (Serve("/01.json", JsonUtility.ToJson(stack), out string url))
        {
            Find<LevelsManager>().LevelsUrl = url + "{0:00}.json";
            Find<LevelsManager>().GetLevelNet(1);
            Run("wait 0.1");
            // Five layers means the highest Z is 4.
            Assert.Equal(5, Board.BaseBricks.Max(b => b.Z) + 1);
            string failed = Run("click Undo", "click WatchAd", "show");
            Assert.Contains("DeadEndShuffleWin win=False", failed);
            Assert.Contains("Can't find solution here, restarting board.", failed);
        }
        Run("wait 2");
        // The restarted board has all its bricks on layer 0.
        Assert.Equal(0, Board.BaseBricks.Max(b => b.Z));
    }

    [Fact]
    public void PlayedLevelReachesAnalyticsAndPlayGamesAndLinksOpen()
    {
        // Perfect is read before playing so the level's gain of 5 can be checked after.
        double perfect = Perfect(Run("wait 2", "click Achievements"));
        string over = Run("click Play", "click World1", "wait 3", "click MiddleLevel", "wait 1", "click OK");
        while (MatchPair()) over += Run("wait 1");
        over += Run("wait 1");
        Assert.Contains($"Analytics: Score world=0, level=0, score={Find<ScoreManager>().Total}, stars=3", over);

        string links = Run("click LevelSelect", "click Leaderboards", "click RateUs", "click Menu", "wait 3", "click Back", "click Achievements", "click Website");
        Assert.Matches(@"Leaderboards: .*leaderboard_world1 [1-9]", links);
        // RateUs opens the store page for the app's own identifier.
        Assert.Contains("OpenURL: market://details?id=" + Application.identifier, links);
        Assert.Matches(@"Achievements: .*first_play_world1 100%", links);
        Assert.Equal(perfect + 5, Perfect(links));
        Assert.Contains("OpenURL: http://www.studio.example", links);
    }

    [Fact]
    public void SignInFailureIsShownAndDisablesLeaderboardsUntilSignedIn()
    {
        Assert.True(Config.instance.play.isActive && Config.instance.GPSOK);
        // Going offline before Restart makes sign-in fail. The program then shows the error dialog
        // and disables the Leaderboards button.
        UnityEngine.Social.Offline = true;
        Restart();
        string off = Run("wait 2", "click Play", "click World1", "wait 3", "show");
        Assert.False(Config.instance.play.isActive || Config.instance.GPSOK);
        Assert.Contains("[Leaderboards] (not interactable)", off);
        Assert.Matches(@"== Info ==\s+Message: \[LogInError\] PlayGames can't connect!", off);

        UnityEngine.Social.Offline = false;
        // Once back online, entering a world again signs in and re-enables Leaderboards.
        string on = Run("click OK", "click Menu", "wait 1", "click World1", "wait 3", "show");
        Assert.True(Config.instance.play.isActive && Config.instance.GPSOK);
        Assert.DoesNotContain("[Leaderboards] (not", on);
    }

    [Fact]
    public void ServerLevelRebuildsTheBoardAndAnUnreachableServerShowsItsError()
    {
        PlayFirstLevel();
        Run("click OK");
        LevelsManager levels = Find<LevelsManager>();
        // GetLevelAsset(0, 12) is served as /12.json because GetLevelNet(12) formats 12 into the
        // URL. The board's seed must come from the served level's first seed.
        LevelsManager.Info level = levels.GetLevelAsset(0, 12);
        using (Serve("/12.json", JsonUtility.ToJson(level), out string url))
        {
            levels.LevelsUrl = url + "{0:00}.json";
            levels.GetLevelNet(12);
            Assert.Contains("Bricks: " + level.Bricks, Run("wait 0.1", "show"));
        }
        Assert.Equal(level.Seeds[0], Board.CurrentSeed);
        level = levels.GetLevelAsset(0, 4);
        // A level with an empty seed list must still build a board with its brick count.
        level.Seeds.Clear();
        using (Serve("/05.json", JsonUtility.ToJson(level), out string url))
        {
            levels.LevelsUrl = url + "{0:00}.json";
            levels.GetLevelNet(5);
            Assert.Contains("Bricks: " + level.Bricks, Run("wait 0.1", "show"));
        }

        // Nothing listens on port 1, so the request fails and its error text is shown in an Info
        // dialog.
        levels.LevelsUrl = "http://127.0.0.1:1/{0:00}.json";
        levels.GetLevelNet(12);
        Assert.Matches(@"== Info ==\s+Message: Connection refused", Run("wait 0.1", "show"));
    }

    static double Perfect(string printed)
    {
        // Returns 0 when no perfect_world1 line was printed. Invariant culture makes "." parse as
        // the decimal point under any locale.
        Match m = Regex.Match(printed, @"perfect_world1 ([\d.]+)%");
        return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
    }

    /// <summary>Serves json at path on a free loopback port (404 elsewhere).</summary>
    static HttpListener Serve(string path, string json, out string url)
    {
        // Binding to port 0 lets the OS pick a free port. The probe is stopped so HttpListener can
        // take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // Answers requests on a background task until the listener is stopped. GetContext then
        // throws, and the empty catch ends the loop. The JSON body is written even with a 404.
        Task.Run(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    c.Response.StatusCode = c.Request.Url.AbsolutePath == path ? 200 : 404;
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
                    c.Response.Close();
                }
            }
            catch { }
        });
        // The caller owns the listener and disposes it to stop serving.
        return http;
    }
}
