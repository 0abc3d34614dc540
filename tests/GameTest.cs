using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine stand-in and fresh game singletons, with its own save
/// folder, and fails if game code threw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string HUD = "Camera/HUD";

    protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "monkey-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Restart();
    }

    /// <summary>
    /// As a new run of the program: nothing of the last run is left but the save folder.
    /// </summary>
    protected void Restart()
    {
        Engine.Reset();
        Engine.Echo = false;
        foreach (Type t in new[] { typeof(PlayerData), typeof(PlayData), typeof(ItemData), typeof(SmartLocalization.LocalizationManager) })
        {
            t.GetField("_sInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }

    protected void Boot() { Program.Start(SaveDir); }

    /// <summary>
    /// From the start to the map, as a player who has played before.
    /// </summary>
    protected void ToMap()
    {
        Boot();
        PlayerData.GetInstance().IsFirstStarted = false;
        SkipIntroAndPressPlay();
    }

    protected static void SkipIntroAndPressPlay() { Run("tap Intro SkipBtnClicked", "wait 0.7", "tap MainMenu PlayBtnPressed", "wait 1.5"); }

    /// <summary>
    /// From the map into a stage: the dots reveal its area button, which opens the pre-game
    /// popup, whose Start goes to the stage; waits until the countdown runs.
    /// </summary>
    protected void ToStage(int stageId)
    {
        ToMap();
        for (int i = 1; i < stageId; i++) Run("tap MapControlCenter NextStagePressed", "wait 4.1");
        Run("tap MapCanvas/Map/AreaBtns/AreaBtn" + stageId + " OnBtnPressed", "wait 0.6",
            "tap PopupLayer/PreGameUI(Clone) StartBtnPressed", "wait 1.6");
    }

    /// <summary>
    /// Stage2 after its countdown, the player landed, then the commands.
    /// </summary>
    protected void Play(params string[] commands)
    {
        ToStage(2);
        Run("wait 3.1", "touch Player/GroundCollider Stage/Ground 0 1");
        Run(commands);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string c in commands) Program.Execute(c);
    }

    protected static GameObject Find(string path) { return Engine.Find(path); }

    protected static T Get<T>(string path)
    {
        GameObject go = Engine.Find(path);
        Assert.True(go != null, "no object " + path);
        return go.GetComponent<T>();
    }

    protected static string Track(string path, int track = 0) { return Get<SkeletonAnimation>(path).state.GetCurrent(track)._name; }

    protected static int HP { get { return Get<StaticController>("Camera/StaticCanvas").HP; } }

    protected static bool Printed(string line) { return Engine.Output.Contains(line); }

    public void Dispose()
    {
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
        Assert.Empty(Engine.Errors);
    }
}
