/*
 * Plays the boss stage through scripted steps and checks the boss fight: the trigger's warning and
 * music change, the boss's wait, chase and run speeds, its stacked and shot rock volleys, the
 * off-screen dash, the timed glyph duel and the final round at the last boss heart, plus the
 * stage's looping sections. ToTrigger must come first in each boss test, since it stores the boss
 * in _boss and sets its hearts. ToDuel then reads _boss.HP to pick the per-heart entry it zeroes.
 * Press and WinDuel work only once the duel's glyphs and buttons exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : GameTest
{
    const string Duel = HUD + "/ATBPattern(Clone)";
    const string Btns = Duel + "/PatternBtnsCon";
    const string Mask = Duel + "/PatternBar/TimeBarMask";
    const string CloseUp = HUD + "/CloseUpScreen(Clone)";
    const string Final = HUD + "/FinalRound(Clone)";

    /// <summary>
    /// Set only by ToTrigger. Its per-heart arrays are indexed by hearts left minus one.
    /// </summary>
    BossHulkLemur _boss;

    static float PlayerX { get { return Find("Player").transform.position.x; } }

    /// <summary>
    /// Matches the exact name, so clones can be counted. FindAll gives an empty list when none
    /// match.
    /// </summary>
    static List<GameObject> All(string name) { return Engine.SceneObjects().FindAll(go => go.name == name); }

    /// <summary>
    /// Uses activeInHierarchy, so an object under an inactive parent counts as off.
    /// </summary>
    static bool On(string path) { return Find(path).activeInHierarchy; }

    /// <summary>
    /// Into the boss stage with the boss at that many hearts; the player meets the trigger at 20.
    /// </summary>
    void ToTrigger(int hp = 3)
    {
        ToStage(3);
        _boss = Get<BossHulkLemur>("Stage/Boss");
        // Set before the trigger is touched, so the heart bar shows this count: at 3, Heart3 is on
        // and Heart4 off; at 1, Heart2 is off.
        _boss.HP = hp;
        // Grounds the player, puts it at x 20 and makes its collider touch the boss trigger.
        Run("wait 3.1", "touch Player/GroundCollider Stage/Ground 0 1", "move Player 20 1",
            "touch Player/Red/Collider Stage/BossTrigger", "wait 0.1");
    }

    /// <summary>
    /// The boss dashes at its first cooldown, is pinned off-screen, shoots, then the player closes
    /// in and the duel's countdown starts.
    /// </summary>
    void ToDuel()
    {
        // Read once, so every position below is relative to the player: from x 20 the boss goes to
        // 27 and then 37, and the player goes to 32.
        float x = PlayerX;
        // At 3 hearts this is entry 2. Zero makes the boss dash at its first attack cooldown.
        _boss.AttacksBeforeDash[_boss.HP - 1] = 0;
        Run("move Stage/Boss " + (x + 7) + " 1.5", "wait 2.6", "move Stage/Boss " + (x + 17) + " 1.5", "wait 4.6",
            "move Player " + (x + 12) + " 1", "wait 1.5");
    }

    static void Press(bool correct)
    {
        // The duel test checks that the glyph this path resolves to is the current one.
        int id = Get<PatternGlyphScript>(Mask + "/PatternGlyph(Clone)").Id;
        // Takes the first button whose glyph matches for a correct press, or the first that
        // doesn't for a wrong one. First throws when no button qualifies.
        PatternBtnScript btn = Find(Btns).GetComponentsInChildren<PatternBtnScript>().First(b => (b.GlyphId == id) == correct);
        Run("tap " + Btns + "/" + btn.name + " BtnClicked", "wait 0.05");
    }

    void WinDuel()
    {
        // A duel opens with three glyphs, so three correct presses clear it.
        for (int i = 0; i < 3; i++) Press(true);
        Run("wait 0.5");
    }

    /// <summary>
    /// Full path at 3 hearts: warning, boss music 2.4 s later, chase, a won duel, then the boss
    /// loses one heart while the player keeps all three.
    /// </summary>
    [Fact]
    public void J21_TheBossTriggerWarnsThenTheBossFightsAndAWonDuelTakesABossHeart()
    {
        ToTrigger();
        Assert.True(Printed("audio: ControlCenter stops PlaygroundBGM"));
        Assert.True(On(HUD + "/Warning"));
        Assert.True(On("Stage/Boss"));
        Assert.True(On("Camera/StaticCanvas/BossHeartContainer/Heart3"));
        Assert.False(On("Camera/StaticCanvas/BossHeartContainer/Heart4"));
        Assert.False(Printed("audio: ControlCenter plays BossFightBGM"));

        Run("wait 2.4");
        Assert.True(Printed("audio: ControlCenter plays BossFightBGM"));
        Assert.False(On(HUD + "/Warning"));
        Assert.Equal(_boss.MaxChaseSpeed, Get<Rigidbody2D>("Stage/Boss").velocity.x);

        ToDuel();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(On(Duel + "/Modal"));
        Assert.True(On(CloseUp + "/EnemyDefault") && On(CloseUp + "/PlayerDefault"));
        WinDuel();
        Assert.False(On(Duel + "/Modal"));
        Assert.True(On(CloseUp + "/PlayerWin") && On(CloseUp + "/EnemyLose"));
        Assert.Equal("BossBeaten1", Get<Image>(HUD + "/ATBNormalRes(Clone)/ResSpr").sprite.name);

        // After the win, 2.1 s later the boss is at 2 hearts with time still frozen. 1.7 s more
        // hides the win pose, and 1.5 s more restores time and slides the HUD back.
        Run("wait 2.1");
        Assert.Equal(2, _boss.HP);
        Assert.Equal(0f, Time.timeScale);
        Run("wait 1.7");
        Assert.False(On(CloseUp + "/PlayerWin"));
        Run("wait 1.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("GameHUDSlideBtnIn", Get<Animator>(HUD)._state);
        // The lost heart is faded to alpha 0, not deactivated.
        Assert.Equal(0f, Get<Image>("Camera/StaticCanvas/BossHeartContainer/Heart3").color.a);
        // After a duel the boss is put back 15 units behind the player.
        Assert.Equal(PlayerX - 15, Find("Stage/Boss").transform.position.x);
        Assert.Equal(3, HP);
    }

    /// <summary>
    /// Ground loops are laid 50 apart and platform loops 40 apart. Passing 35 drops the scene's
    /// platforms and adds a loop at 60. Passing 41 drops the scene's ground and adds one at 80. By
    /// 91 the loops at 30 and 20 are gone.
    /// </summary>
    [Fact]
    public void SectionChainsLayASectionAheadAsThePlayerPassesOneAndDropThePassedOne()
    {
        ToStage(3);
        Run("wait 3.1");
        Func<string, float[]> xs = name => All(name).Select(go => go.transform.position.x).ToArray();
        Assert.Equal(new[] { 30f }, xs("GroundLoop(Clone)"));
        Assert.Equal(new[] { 20f }, xs("PlatformLoop(Clone)"));

        Run("move Player 35 1", "wait 0.1");
        Assert.Null(Find("Stage/Platforms"));
        Assert.Equal(new[] { 20f, 60f }, xs("PlatformLoop(Clone)"));
        Assert.NotNull(Find("Stage/Ground"));

        Run("move Player 41 1", "wait 0.1");
        Assert.Null(Find("Stage/Ground"));
        Assert.Equal(new[] { 30f, 80f }, xs("GroundLoop(Clone)"));

        Run("move Player 91 1", "wait 0.1");
        Assert.Equal(new[] { 80f, 130f }, xs("GroundLoop(Clone)"));
        Assert.Equal(new[] { 60f, 100f }, xs("PlatformLoop(Clone)"));
    }

    /// <summary>
    /// With the player at 20, the boss waits at 31, chases at 25 and runs at 27.5. A stacked volley
    /// then lands, and a forced shot volley flies left.
    /// </summary>
    [Fact]
    public void TheBossChasesWaitsOrRunsByItsOffsetAndThrowsStackedThenShotVolleys()
    {
        ToTrigger();
        Run("wait 2.4", "move Stage/Boss 31 1.5", "wait 0.1");
        Rigidbody2D body = Get<Rigidbody2D>("Stage/Boss");
        Assert.Equal(0f, body.velocity.x);
        Assert.Equal("Wait", Track("Stage/Boss/Anime"));
        Run("move Stage/Boss 25 1.5", "wait 0.2");
        Assert.Equal(_boss.MaxChaseSpeed, body.velocity.x);
        Assert.Equal("Run", Track("Stage/Boss/Anime"));
        Run("move Stage/Boss 27.5 1.5", "wait 0.2");
        Assert.Equal(_boss.MaxRunSpeed, body.velocity.x);

        Run("wait 2.7");
        List<GameObject> rocks = All("HulkRock(Clone)");
        Assert.Equal(3, rocks.Count);
        Assert.All(rocks, r => Assert.True(r.GetComponent<BoxCollider2D>().enabled && r.transform.position.y > 3.5f));
        Run("wait 2");
        Assert.Equal(3, Engine.Output.Count(l => l == "audio: Stage/HulkRock(Clone) plays once RockImpact"));
        // Rocks sharing an x form a pile. At least one pile holds more than one rock, every pile
        // lies within 26 to 29, and a pile of n rocks fills the lowest n of the heights 0.5, 1.5
        // and 2.5.
        IGrouping<float, GameObject>[] piles = rocks.GroupBy(r => r.transform.position.x).ToArray();
        Assert.Contains(piles, pile => pile.Count() > 1);
        foreach (IGrouping<float, GameObject> pile in piles)
        {
            Assert.InRange(pile.Key, 26f, 29f);
            Assert.Equal(new[] { 0.5f, 1.5f, 2.5f }.Take(pile.Count()), pile.Select(r => r.transform.position.y).OrderBy(y => y));
        }
        Assert.All(rocks, r => Assert.Equal("HulkRockLanded", r.GetComponentInChildren<SpriteRenderer>().sprite.name));

        // Stacking off and shooting certain for the 3-heart entry force the next volley to be shot
        // rocks, the ones with circle colliders on.
        _boss.StackChance[2] = 0;
        _boss.ShootChance[2] = 1;
        Run("wait 0.9");
        List<GameObject> shot = All("HulkRock(Clone)").FindAll(r => r.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(3, shot.Count);
        float[] before = shot.Select(r => r.transform.position.x).ToArray();
        Run("wait 0.5");
        // Each shot rock moves 3.5 to 4.5 units left in 0.5 s and is tilted slightly clockwise.
        for (int i = 0; i < 3; i++) Assert.InRange(before[i] - shot[i].transform.position.x, 3.5f, 4.5f);
        Assert.All(shot, r => Assert.InRange(r.transform.localRotation.eulerAngles.z, 340f, 359.9f));
    }

    /// <summary>
    /// Dashing at once with four off-screen attacks, the boss dashes out and stays off-screen with
    /// its collider off. It fires alerted shots, then waits for the player and slows time into the
    /// duel.
    /// </summary>
    [Fact]
    public void TheBossDashesOffScreenShootsWithAlertsThenWaitsForThePlayerAndSlowsTimeIntoTheDuel()
    {
        ToTrigger();
        _boss.AttacksBeforeDash[2] = 0;
        _boss.AttacksOutOfScreen[2] = 4;
        Run("wait 2.4", "move Stage/Boss 27 1.5", "wait 2.6");
        Assert.Equal(_boss.DashOutSpeed, Get<Rigidbody2D>("Stage/Boss").velocity.x);

        Run("move Stage/Boss 37 1.5", "wait 0.1", "move Player 22 1", "wait 0.1");
        // Moved to 37, the boss ends at 38 once the player stands at 22.
        Assert.Equal(38f, Find("Stage/Boss").transform.position.x);
        Assert.False(Get<BoxCollider2D>("Stage/Boss").enabled);
        Run("wait 2.6");
        GameObject rock = All("HulkRock(Clone)").Single();
        Assert.True(rock.GetComponent<CircleCollider2D>().enabled);
        Assert.True(rock.transform.position.x < 43);
        Assert.True(On("Stage/HulkRock(Clone)/Alert"));
        Assert.Equal(30.5f, Find("Stage/HulkRock(Clone)/Alert").transform.position.x, 3);
        // Touching the shot rock costs the player one heart.
        Run("touch Player/Red/Collider Stage/HulkRock(Clone)", "wait 0.1");
        Assert.Equal(2, HP);
        Run("wait 1.1");
        Assert.Equal(3, All("HulkRock(Clone)").Count);

        // At x 30 the boss only prepares and time runs normally. At 33 the HUD slides, motion blur
        // turns on and time slows; 1 s later time stops, with three buttons and glyphs at local x
        // -60, 10 and 70.
        Run("wait 7.4", "move Player 30 1", "wait 0.1");
        Assert.Equal("PrepareDown", Track("Stage/Boss/Anime"));
        Assert.Equal(1f, Time.timeScale);
        Run("move Player 33 1", "wait 0.6");
        Assert.Equal("GameHUDSlideBtn", Get<Animator>(HUD)._state);
        Assert.True(Get<MainCamTrace>("Camera").MotionBlur.enabled);
        Assert.InRange(Time.timeScale, 0.01f, 0.9f);
        Assert.True(On(CloseUp + "/EnemyDefault"));
        Run("wait 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(3, Find(Btns).GetComponentsInChildren<PatternBtnScript>().Length);
        Assert.Equal(new[] { -60f, 10f, 70f }, All("PatternGlyph(Clone)").Select(g => g.transform.localPosition.x));
    }

    /// <summary>
    /// With GenGlyph 1 and the only glyph already at local zero, one correct press must still lead
    /// to a win.
    /// </summary>
    [Fact]
    public void ASingleGlyphAlreadyInPlaceStillStartsTheCountdown()
    {
        ToTrigger();
        Run("wait 2.4");
        ATBPatternPhraseScript duel = Get<ATBPatternPhraseScript>(Duel);
        duel.GenGlyph = 1;
        duel.PatternBar.PatternGlyphObj.transform.localPosition = Vector3.zero;
        ToDuel();
        Press(true);
        Run("wait 0.5");
        Assert.True(On(CloseUp + "/PlayerWin"));
    }

    /// <summary>
    /// A correct press pops a glyph, taking three down to two, and marks the next one current. Nine
    /// wrong presses would reach 11, but the count stops at 10.
    /// </summary>
    [Fact]
    public void DuelPressesPopCorrectGlyphsAWrongOneAddsAGlyphUpToTenAndATimeoutCostsAPlayerHeart()
    {
        ToTrigger();
        Run("wait 2.4");
        ToDuel();
        Press(true);
        Assert.Equal(2, All("PatternGlyph(Clone)").Count);
        Assert.NotNull(Find(Mask + "/PatternExplode(Clone)"));
        Assert.True(Get<PatternGlyphScript>(Mask + "/PatternGlyph(Clone)").IsCurrent);
        Assert.Single(Find(Btns).GetComponentsInChildren<Animator>(), a => a._state == "PatternBtn_correct");

        for (int i = 0; i < 9; i++) Press(false);
        Assert.Equal(10, All("PatternGlyph(Clone)").Count);
        Assert.Equal(9, Engine.Output.Count(l => l == "audio: " + Duel + " plays once ATBWrong"));
        // Every press plays the click sound, so 1 + 9 = 10, while only the nine wrong ones play
        // ATBWrong.
        Assert.Equal(10, Engine.Output.Count(l => l == "audio: " + Duel + " plays once PatternBtnClicked"));

        // On timeout the enemy wins and the player loses a heart 2.1 s later. Time returns 1.2 s
        // after that, and the boss keeps its 3 hearts and runs from 15 behind.
        Run("wait 10.5");
        Assert.Equal("0 s", Get<Text>(Duel + "/PatternBar/TimeBarText").text);
        Assert.False(On(Duel + "/Modal"));
        Assert.True(On(CloseUp + "/EnemyWin") && On(CloseUp + "/PlayerLose"));
        Assert.Equal(3, HP);
        Run("wait 2.1");
        Assert.Equal(2, HP);
        Run("wait 1.2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("GameHUDSlideBtnIn", Get<Animator>(HUD)._state);
        Assert.Equal(3, _boss.HP);
        Assert.Equal(PlayerX - 15, Find("Stage/Boss").transform.position.x);
        Assert.Equal("Run", Track("Stage/Boss/Anime"));
    }

    /// <summary>
    /// At 1 boss heart, a won duel opens the final round. Two taps move the bar to local x 80, but
    /// no more taps lose it and cost a player heart. Six taps win and bring the win menu.
    /// </summary>
    [Fact]
    public void AtTheLastBossHeartTheFinalRoundDrainsToALossThenMashingOverTheTopWins()
    {
        ToTrigger(1);
        Assert.False(On("Camera/StaticCanvas/BossHeartContainer/Heart2"));
        Run("wait 2.4");
        ToDuel();
        WinDuel();
        Assert.True(On(Final));
        Run("wait 1.1");
        Assert.True(On(Final + "/UI/Button"));
        Run("tap " + Final + " BtnClicked", "tap " + Final + " BtnClicked", "wait 0.1");
        Assert.Equal(80f, Find(Final + "/UI/Bar").transform.localPosition.x);
        Assert.Equal("ComboBtn_GlowCircle", Get<Animator>(Final + "/UI/Button")._state);

        Run("wait 4.1");
        Assert.Equal("FinalRoundLose", Get<Image>(Final + "/Resolution/ResSpr").sprite.name);
        Run("wait 3.5");
        Assert.False(On(Final));
        Assert.True(On(CloseUp + "/EnemyWin"));
        Run("wait 3.2");
        Assert.Equal("Monkeys_CloseUp_out", Get<Animator>(CloseUp + "/PlayerLose")._state);
        Assert.Equal(2, HP);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, _boss.HP);
        Assert.Null(Find(HUD + "/WinMenu(Clone)"));

        // No ToTrigger here: _boss still has 1 heart, so ToDuel zeroes entry 0 for the retry.
        ToDuel();
        WinDuel();
        Run("wait 1.1");
        for (int i = 0; i < 6; i++) Run("tap " + Final + " BtnClicked");
        Assert.False(On(Final + "/UI/Button"));
        Assert.Equal("FinalRoundWin", Get<Image>(Final + "/Resolution/ResSpr").sprite.name);
        Run("wait 1.6");
        Assert.NotNull(Find(HUD + "/WinMenu(Clone)"));
    }
}
