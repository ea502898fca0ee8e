using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the example's host in a fresh save folder, driven by typed commands.</summary>
public sealed class Game : IDisposable
{
    public readonly StringWriter Out = new StringWriter();
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public Host Host;

    /// <summary>The title, Slot1, then the loading until the player is free.</summary>
    public static readonly string[] Load = { "wait 1", "click Slot1", "wait 4" };

    /// <summary>A new run entered through Slot1, then the commands.</summary>
    public static Game Play(params string[] commands) => new Game().Start(commands: Load.Concat(commands).ToArray());

    public Game()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Dir);
    }

    /// <summary>Starts the program (again, as a new run, keeping the save folder).</summary>
    public Game Start(bool vr = false, bool mobile = false, params string[] commands)
    {
        Host = new Host(vr, mobile, Out);
        Host.Start();
        Do(commands);
        return this;
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int mark = Out.GetStringBuilder().Length;
        foreach (string c in commands) Host.Run(c);
        return Out.ToString().Substring(mark);
    }

    public string[] Show() => Do("show").Split('\n').Select(l => l.TrimEnd()).ToArray();

    public void Save(int slot, string json) => File.WriteAllText(Path.Combine(Dir, "save_" + slot + ".json"), json);
    public string SavePath(int slot) => Path.Combine(Dir, "save_" + slot + ".json");

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();
    public static GameObject Obj(string name) => Host.Find(name, false);
    public static GameManager GM => Find<GameManager>();
    public static bool On(string name) => Obj(name).activeInHierarchy;

    public void Dispose() => Directory.Delete(Dir, true);
}
