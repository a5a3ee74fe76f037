/*
 * Holds the levels of each world as serialized assets and converts them into Info values for play.
 * A level can be fetched from the assets or downloaded from a server; either way, listeners get it
 * through OnLevelDataLoaded, with a flag telling local from server data. Level counts come from
 * the assets, for one world or for all of them added up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class World
{
    public LevelInfo[] Levels;
    public int Count
    {
        get { return Levels.Length; }
    }
};

public class LevelsManager : MahjongObject
{
    public struct Info
    {
        public int LevelIndex;
        public string LevelName;
        public int Bricks;
        public int Layers;
        public int Cost;
        public int Points;
        public List<int> Seeds;
        public string LevelData;
        public string LevelImage;
    }

    /// <summary>
    /// isLocal is true for a level from the assets and false for one parsed from the server.
    /// </summary>
    public delegate void LevelDataRecived(int World, int Level, Info li, bool isLocal);
    public static event LevelDataRecived OnLevelDataLoaded;

    Info netLevel;

    /// <summary> Serialized levels data </summary>
    [SerializeField]
    public World[] LevelAssets = new World[3];
    public LevelInfo TempLevelAsset;

    private void DumpToTxt()
    {
        string levelString = "";
        int worldCount = 0;
        StreamWriter sr = File.CreateText( Path.Combine(Application.dataPath,"levelsDUMPjson.txt"));


        // Writes each world as a heading followed by one JSON line per level. levelString is reset
        // for each world, so the length logged at the end covers only the last world.
        foreach (World w in LevelAssets)
        {
            levelString = string.Empty;
            levelString += "\r\n\r\nWorld " + worldCount;
            foreach (LevelInfo ls in w.Levels)
            {
                levelString += "\r\n";
                levelString += JsonUtility.ToJson(AssetLevelToLevel(ls));
            }
            sr.Write(levelString);
            worldCount++;
        }
        sr.Flush();
        sr.Close();
        Debug.Log(Application.dataPath + " " + levelString.Length);
    }



    public int Count
    {
        get { return CountAll(); }
    }

    private int CountAll()
    {
        int counter = 0;
        // Adds up the level counts of every world.
        foreach (World w in LevelAssets)
        {
            counter += w.Count;
        }
        return counter;
    }

    string url = "";
    /// <summary> Address of the level server; {0} is the level index, written with two digits. </summary>
    public string LevelsUrl = "http://levels.example/ML/{0:00}.json";
    /// <summary>
    /// On success the level is handed on through OnLevelDataLoaded as server data; on error the
    /// message is shown in a dialog.
    /// </summary>
    private IEnumerator LoadFromNet()
    {
        WWW www = new WWW(url);
        yield return www;


        if (www.error == null)
        {
            netLevel = JsonUtility.FromJson<Info>(www.text);
            // The world passed on is the current GameManager.World; the level index comes from the
            // downloaded JSON.
            if (OnLevelDataLoaded != null) OnLevelDataLoaded(GameManager.World, netLevel.LevelIndex, netLevel, false);
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
            UiManager.ShowInfoDialog(www.error);
        }
        www.Dispose();
    }

    public void GetLevelNet(int index)
    {
        url = string.Format(LevelsUrl, index);
        StartCoroutine(LoadFromNet());
    }



    public int GetLevelsCount(int world)
    {
        return LevelAssets[world].Count;
    }

    public int GetLevelsCount()
    {
        return CountAll();
    }



    public Info GetLevelAsset(int world, int index)
    {

        // An index past the end returns the world's last level and does not raise the event. A
        // negative index passes this check and makes the array access throw.
        if (index < LevelAssets[world].Count)
        {
            Info levelInfo = AssetLevelToLevel(LevelAssets[world].Levels[index]);
            if (OnLevelDataLoaded != null) OnLevelDataLoaded(world, index, levelInfo, true);
            return levelInfo;
        }
        else
        {
            return AssetLevelToLevel(LevelAssets[world].Levels[GetLevelsCount(world) - 1]);
        }
    }

    public Info GetTempLevel()
    {
        return AssetLevelToLevel(TempLevelAsset);
    }

    Info AssetLevelToLevel(LevelInfo li)
    {
        // Spaces are removed from LevelData. Seeds is a List, so the Info shares the same list
        // object with the asset.
        return new Info()
        {
            LevelData = li.LevelData.Replace(" ", ""),
            LevelImage = li.LevelImage,
            Bricks = li.Bricks,
            Layers = li.Layers,
            LevelIndex = li.LevelIndex,
            LevelName = li.LevelName,
            Cost = li.Cost,
            Points = li.Points,
            Seeds = li.Seeds
        };
    }

}
