using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Google Play Games through Unity's Social API: sign-in, achievements and one leaderboard per world.
/// Failures are raised through OnPlayGamesError.
/// </summary>
public class PlayGames : MonoBehaviour
{
    public enum ErrorType
    {
        LogInError,
        LogInSucceeded,
        SaveError
    }

    public delegate void PlayGamesError(ErrorType et);
    public static event PlayGamesError OnPlayGamesError;

    // 0: first play of world 1, 1: of world 3, 2: of world 2, 3: EagleEye (a level past 3 with no miss).
    public string[] Achievements = { "first_play_world1", "first_play_world3", "first_play_world2", "eagle_eye" };
    public string[] PerfectAchievements = { "perfect_world1", "perfect_world2", "perfect_world3" };
    public string GameOverAchievement = "all_worlds_completed";
    public string[] Leaderboards = { "leaderboard_world1", "leaderboard_world2", "leaderboard_world3" };
    // A perfect-level achievement is complete after this many perfect levels.
    public int PerfectSteps = 20;

    public bool isActive { get; private set; }

    public void Init()
    {
        Social.localUser.Authenticate(success =>
        {
            isActive = success;
            Config.instance.GPSOK = success;
            Raise(success ? ErrorType.LogInSucceeded : ErrorType.LogInError);
        });
    }

    public void Achivment(int i)
    {
        Social.ReportProgress(Achievements[i], 100.0, Saved);
    }

    /// <summary>
    /// One step of the world's perfect-level achievement, added to the progress already reported.
    /// </summary>
    public void StepAchivment(int world)
    {
        string id = PerfectAchievements[world];
        Social.LoadAchievements(all =>
        {
            IAchievement done = all.FirstOrDefault(a => a.id == id);
            double progress = done == null ? 0 : done.percentCompleted;
            Social.ReportProgress(id, Math.Min(100.0, progress + 100.0 / PerfectSteps), Saved);
        });
    }

    public void Score(int points, int world)
    {
        Social.ReportScore(points, Leaderboards[world], Saved);
    }

    public void ShowScore(int world)
    {
        Log.info("Leaderboard: " + Leaderboards[world]);
        Social.ShowLeaderboardUI();
    }

    public void ShowScore()
    {
        Social.ShowLeaderboardUI();
    }

    public void ShowAchivments()
    {
        Social.ShowAchievementsUI();
    }

    public void GameOver()
    {
        Social.ReportProgress(GameOverAchievement, 100.0, Saved);
    }

    void Saved(bool success)
    {
        if (!success) Raise(ErrorType.SaveError);
    }

    void Raise(ErrorType et)
    {
        Log.info("PlayGames: " + et);
        if (OnPlayGamesError != null) OnPlayGamesError(et);
    }
}
