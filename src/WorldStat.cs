/*
 * Serializable progress for one world: an open flag, the index of the last level played, and the
 * list of Stat records for its levels. Every total (points, stars, time, opened and won counts) is
 * recomputed from Level each time a property is read, so nothing is cached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class WorldStat
{
    public int LastPlayed { get; set; }
    public bool isOpen { get; private set; }
    public string GameTimeText { get { return GameTimeString(); } }
    public float GameTime { get { return GameTimeFloat(); } }

    public int OpenedCount { get { return CountOpened(); } }
    public int TotalPoints { get { return CountPoints(); } }
    public int TotalStars { get { return CountStars(); } }
    public int LevelsWon { get { return CountWon(); } }

    public List<Stat> Level = new List<Stat>();

    public WorldStat()
    {
        // -1 means no level of this world has been played yet.
        LastPlayed = -1;
        isOpen = false;
    }

    public void OpenWorld()
    {
        //first level of the world is opened
        isOpen = true;
        // Level must already hold at least one Stat; LevelsStats.Init adds them before calling
        // this.
        Level[0].Open();
        Debug.Log("World Opened");
    }


    #region Properties calculations
    private int CountWon()
    {
        int sum = 0;
        foreach (var l in Level)
        {
            // A level counts as won only when it is open, has positive points and has at least one
            // star.
            if (l.isOpen && l.Points > 0 && l.Stars >= 1) sum++;
        }
        return sum;
    }
    private int CountPoints()
    {
        int sum = 0;
        foreach (var l in Level)
        {
            sum += l.Points;
        }
        return sum;
    }
    private int CountOpened()
    {
        int sum = 0;
        foreach (var l in Level)
        {
            if (l.isOpen) sum++;
        }
        return sum;
    }
    private int CountStars()
    {
        int sum = 0;
        foreach (var l in Level)
        {
            sum += l.Stars;
        }
        return sum;
    }
    /// <summary>
    /// Sums the level times, so 40 s and 35 s give 01:15.
    /// </summary>
    private string GameTimeString()
    {
        float sum = 0;
        foreach (var l in Level)
        {
            sum += l.Time;
        }
        return GameTimer(sum);
    }
    private float GameTimeFloat()
    {
        float sum = 0;
        foreach (var l in Level)
        {
            sum += l.Time;
        }
        return sum;
    }

    private string GameTimer(float timer)
    {
        int minutes = (int)(timer / 60f);
        int seconds = (int)(timer % 60f);
        return System.String.Format("{0:00}:{1:00}", minutes, seconds);
    }
    #endregion

}
