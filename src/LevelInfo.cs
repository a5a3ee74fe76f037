using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level as stored in the level assets; LevelsManager turns it into an Info.
/// </summary>
public class LevelInfo : ScriptableObject
{
    public int LevelIndex;
    public string LevelName;
    public int Bricks;
    public int Layers;
    public int Cost;
    public int Points;
    public List<int> Seeds = new List<int>();
    public string LevelData;
    public string LevelImage;
}
