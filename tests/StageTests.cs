/*
 * Drives the second stage with scripted input and checks the outcome in the scene, the log and the
 * save data. Each test enters with ToStage(2), then passes Run commands that wait, move the
 * player, touch one collider with another, or tap a named handler. It then asserts on positions,
 * animator states, Time.timeScale and the lines collected in Engine.Output. Most steps first wait
 * 3.1 s so that the countdown is over before any input.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest
{
    /// <summary>
    /// World x of the object at the path; used to compare the camera, player and background.
    /// </summary>
    static float X(string path) { return Find(path).transform.position.x; }

    [Fact]
    public void J12_TheStageStartsAfterTheCountdownAndTheCameraFollowsForward()
    {
        ToStage(2);
        // During the countdown the camera's Edge object is still inactive.
        Assert.Equal("CountDown", Get<Animator>(HUD + "/CountDown")._state);
        Assert.False(Find("Camera/Edge").activeSelf);

        // After the countdown and the landing, the HUD buttons slide in, Edge turns on and the
        // player runs at MaxVelocityX or faster.
        Run("wait 3.1", "touch Player/GroundCollider Stage/Ground 0 1");
        Assert.Equal("GameHUDSlideBtnIn", Get<Animator>(HUD)._state);
        Assert.True(Find("Camera/Edge").activeSelf);
        Assert.True(Get<Rigidbody2D>("Player").velocity.x >= Get<PlayerMovement>("Player").MaxVelocityX);

        Run("move Player 50 1", "wait 1");
        float camX = X("Camera");
        Assert.InRange(camX, 45f, 47f);
        // The bottom bar maps 0..150 onto -300..300, so at x 50 the marker is at -300 + 600 * 50 /
        // 150 = -100, checked to one decimal place.
        Assert.Equal(-300 + 600 * 50f / 150f, Find(HUD + "/BottomBar/MonkeyImg").transform.localPosition.x, 1);
        // The background moves -100 units per 200 of camera x, so a camera near 46 puts it near
        // -23.
        Assert.Equal(-100 * camX / 200f, X("Stage/Background"), 1);

        // Moving the player back to 20 leaves the camera where it was, because it follows forward
        // only.
        Run("move Player 20 1", "wait 1");
        Assert.Equal(camX, X("Camera"));
        // Raising the player to y 4.5 lifts the camera into the 2..3 band and spawns a speed line.
        Run("move Player 20 4.5", "wait 1");
        Assert.InRange(Find("Camera").transform.position.y, 2f, 3f);
        Assert.NotNull(Find("Camera/StaticCanvas/SpeedLine(Clone)"));
        Assert.True(Printed("log: Create Speed Line"));
    }

    [Fact]
    public void J19_PauseResumeRestartAndReturnToTheMap()
    {
        ToStage(2);
        // Pausing at x 75, half of 150, sets timeScale to 0 and puts the pause menu's marker at 0.
        Run("wait 3.1", "move Player 75 1", "tap Camera/HUD pauseBtnPressed", "wait 0.5");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, Find(HUD + "/PauseMenu(Clone)/UI/ProgressMonkey").transform.localPosition.x, 1);

        Run("tap Camera/HUD/PauseMenu(Clone) ResumeBtnClicked", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find(HUD + "/PauseMenu(Clone)"));

        // Restart fades the black screen in, then reloads the stage, so the load line appears
        // twice in total and the player is back at x 0.
        Run("tap Camera/HUD pauseBtnPressed", "tap Camera/HUD/PauseMenu(Clone) RestartBtnClicked", "wait 0.3");
        Assert.Equal("BlackScreenIn", Get<Animator>("SwitchScreen")._state);
        Run("wait 0.3");
        Assert.Equal(0f, X("Player"));
        Assert.Equal(2, Engine.Output.FindAll(l => l == "scene: Stage2 loaded").Count);
        // IsStart is still false right after the reload and becomes true 0.6 s later.
        Assert.False(Get<TransitionManager>("ControlCenter").IsStart);
        Run("wait 0.6");
        Assert.True(Get<TransitionManager>("ControlCenter").IsStart);

        Run("wait 3.1", "tap Camera/HUD pauseBtnPressed", "tap Camera/HUD/PauseMenu(Clone) ReturnToMapBtnClicked", "wait 1");
        Assert.Equal(Handlers.GameStates.Map, Get<TransitionManager>("ControlCenter").State);
        Assert.Null(Find("Player"));
    }

    [Fact]
    public void J18_LosingTheLastHeartKillsAndTheGameOverMenuOffersRestart()
    {
        ToStage(2);
        Run("wait 3.1", "move Player 30 1");
        // Three spike hits 1.1 s apart empty all three hearts; the third comes after switching
        // with the purple button.
        for (int i = 0; i < 2; i++) Run("touch Player/Red/Collider Stage/Spike", "wait 1.1");
        Run("tap Camera/HUD PurpleBtnPressed", "touch Player/Red/Collider Stage/Spike", "wait 1.1");
        Assert.Equal(0, HP);
        Assert.Equal(MONKEY_STATE.DEAD, Get<PlayerAction>("Player").getMonkeyState());
        Assert.False(Find("Player/GroundCollider").activeSelf);
        // Death turns off the ground collider and throws the player back and up at (-3, 10).
        Assert.Equal(new Vector2(-3, 10), Get<Rigidbody2D>("Player").velocity);
        Assert.True(Printed("audio: Player plays once Die"));

        // Falling to y -11 brings up the game-over menu, whose marker spans -200..200: -200 + 400
        // * 30 / 150 = -120.
        Run("move Player 30 -11", "wait 0.1");
        Assert.Equal(-200 + 400 * 30f / 150f, Find(HUD + "/GameOverMenu(Clone)/UI/ProgressMonkey").transform.localPosition.x, 1);
        Run("tap Camera/HUD/GameOverMenu(Clone) RestartBtnClicked", "wait 1.2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, HP);
        Assert.True(Find("Player/GroundCollider").activeSelf);
    }

    [Fact]
    public void HeartsFadeWhenLostAndFadeInWhenGainedButNotPastTheMaximum()
    {
        ToStage(2);
        Image heart3 = Get<Image>("Camera/StaticCanvas/HeartContainer/Heart3");
        // The heart is tinted first so the check below proves that the fade changes only alpha and
        // keeps the colour.
        heart3.color = new Color(1, 0.5f, 0.5f, 1);
        Run("wait 3.1", "move Player 30 1", "touch Player/Red/Collider Stage/Spike", "wait 0.6");
        Assert.Equal(new Color(1, 0.5f, 0.5f, 0), heart3.color);

        Run("move Player 35 1", "touch Player/Red/Collider Stage/Heart", "wait 0.6");
        Assert.Equal(1f, Get<Image>("Camera/StaticCanvas/HeartContainer/Heart3").color.a);
        Assert.Equal(3, HP);

        // Three AddHP calls starting from 3 stop at 5, and the fifth heart is shown.
        StaticController sc = Get<StaticController>("Camera/StaticCanvas");
        sc.AddHP();
        sc.AddHP();
        sc.AddHP();
        Assert.Equal(5, sc.HP);
        Assert.True(Find("Camera/StaticCanvas/HeartContainer/Heart5").activeSelf);
    }

    [Fact]
    public void J17_TheEndPointBlowsTheHeartsIntoBananasThenTheWinMenuSaves()
    {
        ToStage(2);
        Run("wait 3.1", "move Player 150 1", "touch Player/Red/Collider Stage/EndPoint", "wait 0.1");
        Assert.Equal("Finish", Track("Stage/EndPoint/Anime"));
        Assert.True(Printed("audio: Player plays once EndPoint"));
        Assert.Equal("GameHUDSlideBtn", Get<Animator>(HUD)._state);
        float camX = X("Camera");
        // After the end point the camera stays put while the player moves on, and within 2.5 s two
        // hearts are blown but no win menu shows yet.
        Run("move Player 160 1", "wait 2.5");
        Assert.Equal(camX, X("Camera"));
        Assert.Equal(2, Engine.Output.FindAll(l => l.StartsWith("audio: Camera/StaticCanvas plays once BlowHeart")).Count);
        Assert.Null(Find(HUD + "/WinMenu(Clone)"));

        // Two more seconds bring the win menu, and the total of 15 bananas is shown, stored and
        // written to the save file.
        Run("wait 2");
        Assert.NotNull(Find(HUD + "/WinMenu(Clone)"));
        Assert.Equal("15", Get<Text>("Camera/StaticCanvas/BananaText").text);
        PlayerData pd = PlayerData.GetInstance();
        Assert.Equal(15, pd.GetBanana());
        Assert.False(pd.IsFirstStarted);
        Assert.True(File.Exists(Path.Combine(SaveDir, "CEMonkey.dat")));

        // Every share button is tapped but only the Facebook share line is checked; Restart then
        // reloads the stage a second time.
        Run("tap Camera/HUD/WinMenu(Clone) FBBtnClicked", "tap Camera/HUD/WinMenu(Clone) TRBtnClicked",
            "tap Camera/HUD/WinMenu(Clone) WCBtnClicked", "tap Camera/HUD/WinMenu(Clone) RestartBtnClicked", "wait 1.2");
        Assert.True(Printed("url: https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fmonkeyband.example.com"));
        Assert.Equal(2, Engine.Output.FindAll(l => l == "scene: Stage2 loaded").Count);
    }
}
