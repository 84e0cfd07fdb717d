using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with its own PlayerPrefs file, and drives it with the
/// example's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string mPrefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", mPrefsFile);
        Restart();
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(mPrefsFile);
    }

    /// <summary>Starts the game again over the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        Host.Reset();
        Host.ThrowErrors = true;
        Scenes.Start();
    }

    protected string Run(params string[] _commands)
    {
        return string.Join("\n", _commands.SelectMany(Commands.Execute));
    }

    /// <summary>Starts the game and waits for the start screen.</summary>
    protected void ToStartScreen()
    {
        Run("wait 8");
        Assert.Equal("StartScreen", ScreenName);
    }

    protected string ScreenName
    {
        get { return CoreObject.GetComponent<BaseGameScreen>().GetType().Name; }
    }

    protected static GameObject CoreObject
    {
        get { return GameObject.Find("Core"); }
    }

    protected static bool Drawn(string _name)
    {
        return Host.Drawn.Any(_d => _d.Object == _name);
    }

    protected static bool Logged(string _text)
    {
        return Host.Log.Any(_l => _l.Contains(_text));
    }
}
