using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the program does, with its saves in a fresh folder, and types commands.</summary>
public abstract class Game : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("mahjong").FullName;

    protected Game()
    {
        Application.persistentDataPath = folder;
        Social.Offline = false;
        Program.Start();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { foreach (string c in commands) Program.Execute(c); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>A fresh start of the program that keeps the saves.</summary>
    protected void Restart() { Program.Start(); }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    protected static BoardManager Board { get { return Find<BoardManager>(); } }
    protected static LevelsStats Stats { get { return Config.instance.stats; } }

    /// <summary>The live bricks a player may take: uncovered and free on a side.</summary>
    protected static BrickBase[] Free() { return Board.BaseBricks.Where(b => !b.isDead && Board.isOnTop(b) && Board.isFree(b)).ToArray(); }

    /// <summary>Taps a free matching pair, lowest tile first as FindSeed plays; false when there is none.</summary>
    protected bool MatchPair()
    {
        var pair = Free().GroupBy(b => b.Type).OrderBy(g => g.Key).FirstOrDefault(g => g.Count() >= 2);
        if (pair == null) return false;
        Run("click " + pair.First().Brick.name, "click " + pair.Skip(1).First().Brick.name);
        return true;
    }

    /// <summary>Clears the board pair by pair, a second between pairs.</summary>
    protected void Solve()
    {
        while (MatchPair()) Run("wait 1");
    }

    /// <summary>From the menu into world 1's first level.</summary>
    protected string PlayFirstLevel()
    {
        return Run("wait 2", "click Play", "click World1", "wait 3", "click MiddleLevel", "wait 1");
    }

    public void Dispose()
    {
        Assert.Empty(Engine.Exceptions);
        Directory.Delete(folder, true);
    }
}
