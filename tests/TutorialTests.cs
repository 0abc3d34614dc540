/*
 * Walks the first-start tutorial stage, where each of thirteen triggers stops time, shows its step
 * overlay and reveals more HUD buttons until the expected handler or SkipTutorial is tapped.
 * ToTutorial boots, presses Play and lands after the countdown. Step(i) moves the player and
 * touches trigger i. Own holds the expected handler for each step, and Buttons the six handlers
 * tried against it.
 */
using System.IO;
using Handlers;
using StandIn;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// specialBtnRelease is left out, so it is never tried as a wrong button.
    /// </summary>
    static readonly string[] Buttons = { "jumpBtnPressed", "specialBtnBegin", "RedBtnPressed", "BlueBtnPressed", "yellowBtnPressed", "PurpleBtnPressed" };
    static readonly string[] Own =
    {
        "jumpBtnPressed", "jumpBtnPressed", "jumpBtnPressed", "specialBtnBegin", "BlueBtnPressed", "specialBtnBegin", "specialBtnRelease",
        "yellowBtnPressed", "specialBtnBegin", "specialBtnBegin", "PurpleBtnPressed", "specialBtnBegin", "specialBtnBegin"
    };

    void ToTutorial()
    {
        Boot();
        SkipIntroAndPressPlay();
        Run("wait 3.1", "touch Player/GroundCollider Stage/Ground 0 1");
    }

    static void Step(int i)
    {
        // The player is placed at x 10 + 10 * i, for example 50 at step 4, before the trigger is
        // touched.
        Run("move Player " + (10 + 10 * i) + " 1", "touch Stage/TutorialTrigger" + i + " Player/GroundCollider", "wait 0.1");
    }

    static GameObject Overlay(int i) { return Find(HUD + "/Tutorial/Step" + i); }

    static bool Shown(string button) { return Find(HUD + "/" + button).activeSelf; }

    [Fact]
    public void J20_WalkingTheStepsWithTheirButtonsWinsAndTheNextPlayGoesToTheMap()
    {
        ToTutorial();
        for (int i = 0; i < Own.Length; i++)
        {
            Step(i);
            Run("tap Camera/HUD " + Own[i], "wait 0.1");
            // Special presses are released at once except at step 5, whose hold is ended by the
            // release that step 6 expects.
            if (Own[i] == "specialBtnBegin" && i != 5) Run("tap Camera/HUD specialBtnRelease");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Overlay(i).activeSelf);
            // Between steps 2 and 3 the player picks up the ASP, later checked as the tutorial's
            // special item.
            if (i == 2) Run("move Player 33 3", "touch Player/Red/Collider Stage/ASP", "wait 0.1");
        }
        Assert.True(Printed("audio: Player plays once RedSkill"));
        Assert.True(Printed("audio: Player plays once BlueFlySkill"));
        Assert.True(Printed("audio: Player plays once SwitchToYellow"));
        Assert.True(Printed("audio: Player plays once PurpleSkill"));

        // The purple collider touches the end point, since purple was the last switch, and 5.5 s
        // is enough for the win menu to appear.
        Run("move Player 150 1", "touch Player/Purple/Collider Stage/EndPoint", "wait 5.5");
        Assert.NotNull(Find(HUD + "/WinMenu(Clone)"));
        PlayerData pd = PlayerData.GetInstance();
        Assert.False(pd.IsFirstStarted);
        Assert.True(pd.HasObtainedASP(Scenes.TutorialASP));
        Assert.True(File.Exists(Path.Combine(SaveDir, "CEMonkey.dat")));

        // With the tutorial won and saved, Play on the next boot goes to the Map.
        Restart();
        Boot();
        SkipIntroAndPressPlay();
        Assert.Equal(GameStates.Map, Get<TransitionManager>("ControlCenter").State);
        Assert.True(Printed("scene: load Map"));
    }

    [Fact]
    public void OnlyTheContainerShowsAtStartAndEachTriggerRevealsItsButtonsShowsItsStepAndStopsTimeUntilSkipped()
    {
        ToTutorial();
        Assert.True(Find(HUD + "/Tutorial").activeSelf);
        // At the start only the Tutorial container is active: no step overlay and no gameplay
        // button.
        for (int i = 0; i < Own.Length; i++) Assert.False(Overlay(i).activeSelf);
        foreach (string b in new[] { "JumpBtn", "SpecialBtn", "RedBtn", "BlueBtn", "YellowBtn", "PurpleBtn" }) Assert.False(Shown(b), b);

        for (int i = 0; i < Own.Length; i++)
        {
            Step(i);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Overlay(i).activeSelf);
            Assert.False(Find("Stage/TutorialTrigger" + i).activeSelf);
            GameObject finger = Find(HUD + "/Tutorial/Step" + i + "/Finger");
            // Step 6 is not checked against a finger animation.
            if (i != 6) Assert.Equal(Get<TutorialController>("Stage/TutorialTrigger" + i).FingerAnimation, finger.GetComponent<Animator>()._state);
            Assert.True(Shown("JumpBtn"));
            // Each button appears at the first step that expects it: special at 3, red and blue at
            // 4, yellow at 7 and purple at 10, as in Own.
            Assert.Equal(i >= 3, Shown("SpecialBtn"));
            Assert.Equal(i >= 4, Shown("RedBtn") && Shown("BlueBtn"));
            Assert.Equal(i >= 7, Shown("YellowBtn"));
            Assert.Equal(i >= 10, Shown("PurpleBtn"));

            Run("tap Camera/HUD SkipTutorial", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Overlay(i).activeSelf);
        }
        Assert.Equal("TutorialShowBtn", Get<Animator>(HUD + "/JumpBtn")._state);
        Assert.Equal("TutorialShowBtn", Get<Animator>(HUD + "/PurpleBtn/Image")._state);
    }

    [Fact]
    public void AtEachStepEveryOtherButtonDoesNothing()
    {
        ToTutorial();
        for (int i = 0; i < Own.Length; i++)
        {
            Step(i);
            // Each handler except the step's own must leave time stopped and the overlay up, and
            // no jump, switch or red-skill sound may follow.
            foreach (string b in Buttons)
            {
                if (b == Own[i]) continue;
                Run("tap Camera/HUD " + b);
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Overlay(i).activeSelf, i + " " + b);
            }
            Run("tap Camera/HUD SkipTutorial");
        }
        Assert.False(Printed("audio: Player plays once Jump"));
        Assert.False(Printed("audio: Player plays once SwitchMonkey"));
        Assert.False(Printed("audio: Player plays once RedSkill"));
    }

    [Fact]
    public void ReleasingTheSpecialButtonPausesAgainAtStepsFiveAndSevenAndGoesOnAtSix()
    {
        ToTutorial();
        for (int i = 0; i < 5; i++)
        {
            Step(i);
            Run("tap Camera/HUD SkipTutorial");
        }
        // Switch to blue before step 5, as the walkthrough does at step 4.
        Run("tap Camera/HUD BlueBtnPressed");

        Step(5);
        // At step 5 a press and release stops time again with the overlay still up; a new press
        // resumes play.
        Run("tap Camera/HUD specialBtnBegin", "wait 0.1", "tap Camera/HUD specialBtnRelease");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Overlay(5).activeSelf);
        Run("tap Camera/HUD specialBtnBegin", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);

        Step(6);
        // At step 6 the release itself goes on and hides the overlay.
        Run("tap Camera/HUD specialBtnRelease");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Overlay(6).activeSelf);

        Step(7);
        // At step 7, tapping yellow and then releasing special leaves time stopped and overlay 7
        // shown.
        Run("tap Camera/HUD yellowBtnPressed", "tap Camera/HUD specialBtnRelease");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Overlay(7).activeSelf);
    }

    [Fact]
    public void ATriggerWhoseSpecialItemIsOwnedIsGoneAtLoad()
    {
        Boot();
        // The tutorial item is granted before Play, and the stage still loads, but trigger 2 and
        // the ASP are inactive while trigger 3 stays active.
        PlayerData.GetInstance().ObtainASP(Scenes.TutorialASP);
        SkipIntroAndPressPlay();
        Assert.Equal(GameStates.Game, Get<TransitionManager>("ControlCenter").State);
        Assert.False(Find("Stage/TutorialTrigger2").activeSelf);
        Assert.False(Find("Stage/ASP").activeSelf);
        Assert.True(Find("Stage/TutorialTrigger3").activeSelf);
    }
}
