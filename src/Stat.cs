/*
 * A serializable record for one level: open and unlocked flags, points, stars and time, plus the
 * time formatted as minutes and seconds.
 */
using UnityEngine;
using System;

[Serializable]
public class Stat{

    public int Index { get;private set; }
    public bool isOpen { get; private set; }
    public bool isUnlocked { get; private set; }

    public int Points { get; private set; }
    public int Stars { get; private set; }
    public float Time { get; private set; }
    public string TimeString { get { return GameTimer(Time); } }


    /// <summary>
    /// Creates a level that is already open and has a result. isUnlocked stays false in both
    /// constructors.
    /// </summary>
    public Stat(int index,  int points,float time)
    {
        Index=index;
         
        isOpen = true;
        Points = points;
        Time = time;
        Stars = 0;
    }

    public Stat(int index)
    {
        Index = index;
        isOpen = false;
        Points = 0;
        Time = 0;
        Stars = 0;
    }

    public void Open()
    {
        Log.info(this+"Opened Lvl: "+Index.ToString());
        isOpen = true;
    }

    public void Unlock()
    {
        Log.info(this+"Unlocked Lvl: " + Index.ToString());
        isUnlocked = true;
    }

    /// <summary>
    /// Overwrites every result and opens the level, without comparing against the previous values.
    /// </summary>
    public void Update(int points,float time,int stars)
    {
        isOpen = true;
        Points = points;
        Time = time;
        Stars = stars;
    }

    /// <summary>
    /// For example, 75 seconds gives 01:15.
    /// </summary>
    private string GameTimer(float timer)
    {
        int minutes = (int)(timer / 60f);
        int seconds = (int)(timer % 60f);
        return System.String.Format("{0:00}:{1:00}", minutes, seconds);
    }


}
