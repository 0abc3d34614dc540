/*
 * Plays endless mode from the map through scripted steps and checks how sections are laid and
 * dropped, the distance shown, the loading screen, the pause menu, the result and the saved
 * record. Sections and SectionAt find laid sections by x. Loads reads section names back out of
 * the printed log, so tests can count loads and check for repeats. Shown distances are x divided
 * by 10: 123.4 reads 12.34 m, and a stored record of 500 reads 50 m.
 */
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndlessTests : GameTest
{
    const string Result = HUD + "/EndlessResult(Clone)";
    const string Pause = HUD + "/EndlessPauseMenu(Clone)";

    /// <summary>
    /// From the map into endless mode: the mode switch, then its start button.
    /// </summary>
    void ToEndless(bool untilCountdown = true)
    {
        ToMap();
        Run("tap MapControlCenter EndlessModeBtnPressed", "wait 0.6", "tap MapControlCenter StartEndlessMode", "wait 0.1");
        // Passing false skips the last 1.5 s, so the loading test can watch the loading screen.
        if (untilCountdown) Run("wait 1.5");
    }

    /// <summary>
    /// The section roots in the scene, left to right.
    /// </summary>
    static List<GameObject> Sections()
    {
        // Only root objects carrying SectionData count, so a section's children are never listed.
        List<GameObject> list = Engine.SceneObjects().FindAll(go => go.transform.parent == null && go.GetComponent<SectionData>() != null);
        list.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        return list;
    }

    /// <summary>
    /// Needs an exact x match. With no section there, Find gives null and reading name throws.
    /// </summary>
    static string SectionAt(float x) { return Sections().Find(s => s.transform.position.x == x).name; }

    static List<string> Loads()
    {
        List<string> names = new List<string>();
        foreach (string l in Engine.Output)
        {
            // Keeps the last space-separated word of each load line, the section name, in print
            // order across the whole run.
            if (l.StartsWith("log: Loaded ") || l.StartsWith("log: Load Async ")) names.Add(l.Substring(l.LastIndexOf(' ') + 1));
        }
        return names;
    }

    static string Text(string path) { return Get<Text>(path).text; }

    [Fact]
    public void J22_EndlessModeLaysSectionPatchesShowsTheDistanceAndEndsInTheResult()
    {
        ToEndless();
        Run("wait 3.1", "touch Player/GroundCollider EndlessHead/Ground 0 1", "move Player 31 1", "wait 0.5",
            "move Player 71 1", "wait 0.5", "move Player 123.4 1", "wait 0.1");
        Assert.Equal(new[] { 110f, 150f }, Sections().ConvertAll(s => s.transform.position.x));
        Assert.Equal("12.34 m", Text(HUD + "/BottomBar/DistanceText"));
        Assert.False(Find(HUD + "/BottomBar/MonkeyImg").activeSelf);

        // Falling to y -11 ends the run: the result opens and time freezes.
        Run("move Player 123.4 -11", "wait 0.1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("12.34 m", Text(Result + "/UI/RecordText"));
        Assert.Equal("GameHUDSlideBtn", Get<Animator>(HUD)._state);
        Run("tap " + Result + " ShareToTwitterClicked");
        Assert.True(Printed("url: https://twitter.com/intent/tweet?url=https%3A%2F%2Fmonkeyband.example.com"));
    }

    /// <summary>
    /// After 0.65 s three sections exist, but setup isn't done and the loading screen stays. 0.1 s
    /// later it leaves, with the head at 0 and two different patches at 30 and 70. After 0.6 s more
    /// the countdown starts.
    /// </summary>
    [Fact]
    public void TheLoadingScreenStaysUntilTheFirstSectionsAreLaidThenTheCountdownStarts()
    {
        ToEndless(false);
        TransitionManager tm = Get<TransitionManager>("ControlCenter");
        Run("wait 0.65");
        EndlessControlCenter ecc = Get<EndlessControlCenter>("Stage/EndlessControlCenter");
        Assert.False(ecc.HasInit);
        Assert.Equal("SwitchScreen_stay", Get<Animator>("SwitchScreen")._state);
        Assert.Equal(3, Sections().Count);
        Assert.False(Find("EndlessHead/Ground").activeSelf);

        Run("wait 0.1");
        Assert.True(ecc.HasInit);
        Assert.Equal("SwitchScreen_out", Get<Animator>("SwitchScreen")._state);
        Assert.False(tm.IsStart);
        List<GameObject> sections = Sections();
        Assert.Equal("EndlessHead", sections[0].name);
        Assert.Equal(new[] { 0f, 30f, 70f }, sections.ConvertAll(s => s.transform.position.x));
        Assert.NotEqual(sections[1].name, sections[2].name);
        Assert.True(Find(sections[1].name + "/Lemur").activeSelf);
        Assert.True(Find(sections[1].name + "/Banana1").activeSelf);
        // The lemur sits 25 units into the patch at 30.
        Assert.Equal(55f, Find(sections[1].name + "/Lemur").transform.position.x);

        Run("wait 0.6");
        Assert.True(tm.IsStart);
        Run("wait 0.1");
        Assert.Equal("CountDown", Get<Animator>(HUD + "/CountDown")._state);
    }

    [Fact]
    public void PassingASectionRemovesItRaisesTheSpeedAndLoadsOnePatchAtATimeWithoutRepeats()
    {
        ToEndless();
        Run("wait 3.1", "move Player 31 1", "wait 0.1");
        Assert.Null(Find("EndlessHead"));
        Assert.Equal(8.5f, Get<PlayerMovement>("Player").MaxVelocityX);
        Assert.Equal(3, Loads().Count);

        Run("move Player 71 1");
        // A single frame step shows the loads happen as the player crosses, before any wait.
        Engine.Step(Program.FrameTime);
        Assert.Equal(5, Loads().Count);
        Run("move Player 111 1");
        Engine.Step(Program.FrameTime);
        Assert.True(Printed("log: RemoveKey 70"));
        Assert.Equal(9.5f, Get<PlayerMovement>("Player").MaxVelocityX);
        Run("wait 0.2");
        // Still 5 after 0.2 s, since only one patch loads at a time.
        Assert.Equal(5, Loads().Count);
        Assert.Equal(new[] { 110f, 150f }, Sections().ConvertAll(s => s.transform.position.x));
        // Loads 1 to 4 must be four different names, and load 4 must not return in the next two.
        Assert.Equal(4, new HashSet<string>(Loads().GetRange(1, 4)).Count);

        Run("move Player 151 1", "wait 0.2", "move Player 191 1", "wait 0.2");
        List<string> loads = Loads();
        Assert.Equal(7, loads.Count);
        Assert.DoesNotContain(loads[4], loads.GetRange(5, 2));
        Assert.True(Printed("log: Finished Count 5"));
    }

    [Fact]
    public void ThePauseMenuShowsCurrentAndBestDistanceAndItsButtonsWork()
    {
        ToEndless();
        PlayerData.GetInstance().EndlessRecord = 500;
        Run("wait 3.1", "move Player 25 1", "tap Camera/HUD pauseBtnPressed", "wait 0.1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("2.5 m", Text(Pause + "/UI/CurrDistText"));
        Assert.Equal("50 m", Text(Pause + "/UI/PersonalText"));
        Assert.Equal("-", Text(Pause + "/UI/ChallengeText"));

        Run("tap " + Pause + " ResumeBtnClicked", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find(Pause));

        Run("tap Camera/HUD pauseBtnPressed", "tap " + Pause + " RestartBtnClicked", "wait 0.6");
        // Counts the first load too, so two means one restart.
        Assert.Equal(2, Engine.Output.FindAll(l => l == "scene: Endless loaded").Count);
        Assert.Equal(0f, Find("Player").transform.position.x);
        Assert.Equal("EndlessHead", Sections()[0].name);
        Run("wait 0.6");
        Assert.True(Get<TransitionManager>("ControlCenter").IsStart);

        Run("wait 3.1", "tap Camera/HUD pauseBtnPressed", "tap " + Pause + " ReturnToMapBtnClicked", "wait 1");
        Assert.Equal(Handlers.GameStates.Map, Get<TransitionManager>("ControlCenter").State);
        Assert.Empty(Sections());
    }

    /// <summary>
    /// The first death at 80, after one banana and one lemur, is a new record of 8 m. Dying at 80
    /// again only equals it. The saved record and banana total survive a restart.
    /// </summary>
    [Fact]
    public void DeathShowsTheResultAndOnlyALongerRunIsANewRecord()
    {
        ToEndless();
        string section = SectionAt(30);
        Run("wait 3.1", "move Player 40 1", "touch Player/Red/Collider " + section + "/Banana1",
            "move Player 55 1", "touch Player/Red/Collider " + section + "/Lemur", "wait 0.1",
            "move Player 80 -11", "wait 0.1");
        Assert.Equal("8 m", Text(Result + "/UI/RecordText"));
        Assert.Equal("1", Text(Result + "/UI/BananaCollectedText"));
        Assert.Equal("1", Text(Result + "/UI/LemursBeatenText"));
        Assert.True(Find(Result + "/UI/NewRecordImg").activeSelf);
        Assert.True(Printed("audio: " + Result + " plays BeatRecord"));
        Run("wait 0.6");
        Assert.NotNull(Find(Result + "/RecordParticle(Clone)"));

        Run("tap " + Result + " RestartBtnClicked", "wait 1.2", "wait 3.1", "move Player 80 -11", "wait 1");
        Assert.False(Find(Result + "/UI/NewRecordImg").activeSelf);
        Assert.True(Printed("audio: " + Result + " plays NotBeatRecord"));
        Assert.Null(Find(Result + "/RecordParticle(Clone)"));

        Restart();
        // The save path is set before Load, so the data written during the runs is read back.
        Engine.SetPersistentDataPath(SaveDir);
        PlayerData.GetInstance().Load();
        Assert.Equal(80f, PlayerData.GetInstance().EndlessRecord);
        Assert.Equal(1, PlayerData.GetInstance().GetBanana());
    }
}
