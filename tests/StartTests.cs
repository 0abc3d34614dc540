/*
 * Follows the program from boot through the intro and main menu into play, and checks save data
 * across a program restart. Tests call Boot, drive the intro and menu with timed taps, and check
 * logged audio, scene and analytics lines together with the TransitionManager state.
 */
using Handlers;
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void J1_TheIntroPlaysWithItsMusicThenTheMainMenuComes()
    {
        Boot();
        // After 1 s the intro music plays and no menu is up; by 6 s the intro is gone and the menu
        // has its own music.
        Run("wait 1");
        Assert.True(Printed("audio: ControlCenter plays IntroBGM"));
        Assert.Null(Find("MainMenu"));

        Run("wait 5");
        Assert.Null(Find("Intro"));
        Assert.NotNull(Find("MainMenu"));
        Assert.True(Printed("audio: ControlCenter plays MainMenuBGM"));
    }

    [Fact]
    public void J1_SkipGoesToTheMainMenuAtOnce()
    {
        Boot();
        // Skipping brings the menu 0.7 s later, and ControlCenter and Constants stay alive.
        Run("wait 0.5", "tap Intro SkipBtnClicked", "wait 0.7");
        Assert.NotNull(Find("MainMenu"));
        Assert.NotNull(Find("ControlCenter"));
        Assert.NotNull(Find("Constants"));
    }

    [Fact]
    public void J2_PlayOnAFirstStartGoesToTheTutorialStage()
    {
        Boot();
        // On a fresh profile Play loads Stage1 and its music; the analytics line shows within 0.1
        // s and the Game state 0.6 s later.
        Run("tap Intro SkipBtnClicked", "wait 1", "tap MainMenu PlayBtnPressed", "wait 0.1");
        Assert.True(Printed("analytics: PlayBtnPressed"));
        Run("wait 0.6");
        TransitionManager tm = Get<TransitionManager>("ControlCenter");
        Assert.Equal(GameStates.Game, tm.State);
        Assert.True(Printed("scene: load Stage1"));
        Assert.True(Printed("audio: ControlCenter plays PlaygroundBGM"));
    }

    [Fact]
    public void J2_MenuButtonsPulseAndTheLogoShowsAfterItsDelay()
    {
        Boot();
        // The logo has no animation 2.1 s after the skip and shows 0.2 s later.
        Run("tap Intro SkipBtnClicked", "wait 0.7", "wait 1.4");
        SkeletonAnimation logo = Get<SkeletonAnimation>("Background/Logo");
        Assert.Null(logo.state.GetCurrent(0));
        Run("wait 0.2");
        Assert.Equal("Logo_show", logo.state.GetCurrent(0)._name);

        foreach (string button in new[] { "More", "About", "Facebook" })
        {
            // The Facebook handler's button object is named FBBtn.
            string path = "MainMenu/" + (button == "Facebook" ? "FB" : button) + "Btn";
            // Each press scales the button past 1.05, and it is back at 1 within 2 s, with one
            // click sound per button, three in all.
            Run("tap MainMenu " + button + "BtnPressed", "wait 0.1");
            Assert.True(Find(path).transform.localScale.x > 1.05f, path);
            Run("wait 2");
            Assert.Equal(1f, Find(path).transform.localScale.x, 3);
        }
        Assert.Equal(3, Engine.Output.FindAll(l => l == "audio: ControlCenter plays once BtnClicked").Count);
    }

    [Fact]
    public void J23_ProgressSurvivesARestartOfTheProgram()
    {
        Boot();
        PlayerData pd = PlayerData.GetInstance();
        pd.AddBanana(12);
        pd.ObtainASP("asp-1");
        pd.addInventory(2, 3);
        pd.EndlessRecord = 345;
        pd.IsFirstStarted = false;
        pd.Save();

        // After the save, Restart and Boot come again; with IsFirstStarted false, Play goes to the
        // Map and every saved value reads back.
        Restart();
        Boot();
        Run("tap Intro SkipBtnClicked", "wait 1", "tap MainMenu PlayBtnPressed", "wait 1");
        Assert.Equal(GameStates.Map, Get<TransitionManager>("ControlCenter").State);
        Assert.True(Printed("scene: load Map"));
        pd = PlayerData.GetInstance();
        Assert.Equal(12, pd.GetBanana());
        Assert.True(pd.HasObtainedASP("asp-1"));
        Assert.Equal(3, pd.getInventoryCount(2));
        Assert.Equal(345f, pd.EndlessRecord);
        Assert.False(pd.IsFirstStarted);
    }

    [Fact]
    public void LoadingWithNoSaveFileKeepsTheStartingValues()
    {
        Boot();
        PlayerData pd = PlayerData.GetInstance();
        // With no save file the defaults stay: nothing owned, no record, and first start still
        // set.
        pd.Load();
        Assert.Equal(0, pd.GetBanana());
        Assert.Equal(0, pd.GetASPCount());
        Assert.Equal(0f, pd.EndlessRecord);
        Assert.True(pd.IsFirstStarted);
    }
}
