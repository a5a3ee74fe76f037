/*
 * Keeps progress for each world and level as a list of WorldStat, stored in PlayerPrefs under
 * LevelsStats as a Base64 BinaryFormatter blob. When nothing is stored, Load falls back to Init,
 * which builds a fresh table, opens the first world and saves it. The total level count and play
 * time are summed from the worlds on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class LevelsStats:MonoBehaviour
{
    public List<WorldStat> Worlds= new List<WorldStat>();

    public string TotalGameTimeString { get { return GameTimeCountString(); } }
    public float TotalGameTime { get { return GameTimeCount(); } }
    public int Count { get { return LevelsCount(); } }

    private int LevelsCount()
    {
        int sum=0;
        foreach (var o in Worlds)
        {
            sum += o.Level.Count;
        }
        return sum;
    }


    /// <summary>
    /// Rebuilds the table from scratch and discards existing progress. worlds must be at least 1,
    /// because world 0 is opened right after the loop.
    /// </summary>
    public void Init(int worlds, int levels)
    {
        Worlds.Clear();
        for (int x = 0; x < worlds; x++)
        {
            Worlds.Add(new WorldStat());

            for (int y = 0; y < levels; y++)
            {

               Worlds[x].Level.Add(new Stat(y));

            }
        }
        //Unlock first Level
        Worlds[0].OpenWorld();

        Save();
        Log.info(this + " INIT DONE!");
    }

    public void Save()
    {
        var ms = new MemoryStream();
        var bf = new BinaryFormatter();
        bf.Serialize(ms, Worlds);
        var saveString = Convert.ToBase64String(ms.ToArray());
        PlayerPrefs.SetString("LevelsStats", saveString);

        Log.info(string.Format("LevelStats Saved,lenght: {0}, count: {1}", ms.Length, saveString.Length));
    }

    public bool Load()
    {
        var bf = new BinaryFormatter();
        var stringToRead = PlayerPrefs.GetString("LevelsStats");
        if (stringToRead != string.Empty)
        {
            var ms = new MemoryStream(Convert.FromBase64String(stringToRead));
            Worlds = (List<WorldStat>)bf.Deserialize(ms);
        }
        else Init(3, GameManager.LevelsCount);

        // Returns true on both paths; an empty store is answered by creating defaults with three
        // worlds.
        return true;
    }


    private string GameTimeCountString()
    {
        float timer = 0;
        foreach (var x in Worlds)
        {
            timer += x.GameTime;
        }
        return GameTimer(timer);
    }

    private float GameTimeCount()
    {
        float timer = 0;
        foreach (var x in Worlds)
        {
            timer += x.GameTime;
        }
        return timer;
    }

    private string GameTimer(float timer)
    {
        // Formats seconds as minutes and seconds, so 125.7 becomes 02:05. Minutes above 99 print
        // with more digits.
        int minutes = (int)(timer / 60f);
        int seconds = (int)(timer % 60f);
        return System.String.Format("{0:00}:{1:00}", minutes, seconds);
    }
}
