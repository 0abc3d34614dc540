/*
 * Exercises the lemur enemies of stage 2. Each test enters the stage through Play or ToStage from
 * GameTest, then drives time, movement, taps and contacts as command strings through Run. It reads
 * the results back from the engine's output lines, the skeleton tracks on each lemur's Anime
 * child, rigidbodies and the player's beaten-enemy counter. Every test starts from the Restart
 * done in the GameTest constructor. Within a test, order matters: each assertion reads the state
 * left by the waits before it.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>
    /// The brave lemur's animated body sits one level below a parent object. The cleanup test
    /// expects that parent, Stage/BraveLemur, to disappear.
    /// </summary>
    const string Normal = "Stage/NormalLemur", Brave = "Stage/BraveLemur/Lemur", Stupid = "Stage/StupidLemur";

    /// <summary>
    /// Counts only whole-line matches, not substrings. It is used where a sound must play an exact
    /// number of times, not just at least once.
    /// </summary>
    static int Count(string line) { return Engine.Output.FindAll(l => l == line).Count; }

    /// <summary>
    /// Only parentless objects are returned, so a spawned object that was reparented is left out.
    /// The brave-lemur test takes index 1 of this list as the stone of the first throw, after the
    /// single stone from the swing.
    /// </summary>
    static List<GameObject> Roots(string name) { return Engine.SceneObjects().FindAll(g => g.name == name && g.transform.parent == null); }

    /// <summary>
    /// Read from the Player object on each access, so it reflects the counter after the latest
    /// command.
    /// </summary>
    static int Beaten { get { return Get<PlayerAction>("Player").EnemiesBeaten; } }

    [Fact]
    public void J16_LemursAlertAttackThrowStonesAndAreBeaten()
    {
        // The bullet is made to touch the lemur directly instead of flying to it, so the hit does
        // not depend on bullet travel.
        Play("move Player 96 1", "wait 1.7", "tap Camera/HUD specialBtnBegin", "touch Bullet(Clone) Stage/NormalLemur", "wait 0.1");
        // The Hit track, the die sound and a beaten count of 1 all come from this one bullet
        // contact.
        Assert.Equal("Hit", Track(Normal + "/Anime"));
        Assert.True(Printed("audio: Stage/NormalLemur plays once LemurDie"));
        Assert.Equal(1, Beaten);

        // At x=105 the brave lemur throws. The stone's touch then costs one of the three starting
        // hearts, which leaves 2.
        Run("move Player 105 1", "wait 0.5");
        Assert.True(Printed("audio: Stage/BraveLemur/Lemur plays once BraveLemurThrow"));
        Run("touch Player/Red/Collider Stone(Clone)", "wait 0.1");
        Assert.Equal(2, HP);
    }

    [Fact]
    public void ALemurAlertsOnlyForAPlayerInRangeOnItsLeftWithAClearRayAndTheStupidOneNeverAttacks()
    {
        Play();
        // No alert may follow any of these positions. The spike moved to 143 stands between the
        // player at 141 and the lemur, and the next step proves it blocks the ray: with the player
        // unmoved, removing the spike brings the alert.
        Run("move Player 146 1", "wait 0.5", "move Player 134.5 1", "wait 0.5");
        Run("move Stage/Spike 143 1", "move Player 141 1", "wait 0.5");
        Assert.False(Printed("audio: Stage/StupidLemur plays once StupidLemurAlert"));
        Assert.Equal("Eat", Track(Stupid + "/Anime"));

        // The spike goes to x=30, far behind, which clears the ray.
        Run("move Stage/Spike 30 0.5", "wait 0.1");
        Assert.True(Printed("audio: Stage/StupidLemur plays once StupidLemurAlert"));
        Assert.Equal("Shock", Track(Stupid + "/Anime"));
        // After 3 s the lemur has settled on Alert. The single-line check counts every audio line
        // for this lemur, so an attack sound would fail it.
        Run("wait 3");
        Assert.Equal("Alert", Track(Stupid + "/Anime"));
        Assert.Single(Engine.Output.FindAll(l => l.StartsWith("audio: Stage/StupidLemur ")));
    }

    [Fact]
    public void TheNormalLemurAttacksOnItsCooldownWithBothSounds()
    {
        Play();
        // No attack sound plays by 1.5 s, but the Attack track runs 0.2 s later. So the first
        // cooldown ends between those two times.
        Run("move Player 96 1", "wait 1.5");
        Assert.Equal(0, Count("audio: Stage/NormalLemur plays once NormalLemurAttack1"));
        Run("wait 0.2");
        Assert.Equal("Attack", Track(Normal + "/Anime"));
        // After another 1.5 s, two attacks have happened, and each one logged both of its sounds.
        Run("wait 1.5");
        Assert.Equal(2, Count("audio: Stage/NormalLemur plays once NormalLemurAttack1"));
        Assert.Equal(2, Count("audio: Stage/NormalLemur plays once NormalLemurAttack2"));
    }

    [Fact]
    public void TheBraveLemurClimbsSwingsAndJumpsDownThenThrowsStonesAimedAheadButLeftwards()
    {
        // ToStage alone is used, without landing, and the brave lemur is already climbing.
        ToStage(2);
        Assert.Equal("Climb", Track(Brave + "/Anime"));
        Run("move Player 105 1", "wait 1");
        Assert.Equal("Swing", Track(Brave + "/Anime"));
        Run("wait 1.5");
        // The swing spawns one stone before the jump sequence. No throw sound is heard through
        // JumpDown.
        Assert.Single(Roots("Stone(Clone)"));
        Run("wait 1");
        Assert.Equal("JumpUp", Track(Brave + "/Anime"));
        Run("wait 1");
        Assert.Equal("JumpDown", Track(Brave + "/Anime"));
        Assert.False(Printed("audio: Stage/BraveLemur/Lemur plays once BraveLemurThrow"));

        Run("wait 1.2");
        // While Throw plays on the skeleton track, the lemur's Animator is disabled.
        Assert.False(Get<Animator>(Brave).enabled);
        Assert.Equal("Throw", Track(Brave + "/Anime"));
        Assert.Equal(1, Count("audio: Stage/BraveLemur/Lemur plays once BraveLemurThrow"));
        GameObject stone = Roots("Stone(Clone)")[1];
        // Expected aim: (105,1) minus (109,0.5) gives (-4,0.5), divided by 0.5 gives (-8,1), and
        // the player's velocity is added. The x check holds only if the player moves right faster
        // than 8. The aim is then normalized, scaled to 8 and its x flipped leftward. The stone's
        // velocity must match this to 3 decimals.
        Vector2 aim = (new Vector2(105, 1) - new Vector2(109, 0.5f)) / 0.5f + Get<Rigidbody2D>("Player").velocity;
        Assert.True(aim.x > 0);
        aim.Normalize();
        aim *= 8;
        aim.x = -aim.x;
        Assert.Equal(aim.x, stone.GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal(aim.y, stone.GetComponent<Rigidbody2D>().velocity.y, 3);
        Assert.Equal(new Vector3(108.5f, 1.5f, 0), stone.transform.position);

        Run("wait 2");
        Assert.Equal(2, Count("audio: Stage/BraveLemur/Lemur plays once BraveLemurThrow"));
        // The stone's first contact with the red collider registers as a collision enter. After
        // 1.1 s it has cost a heart, and from then on the pair is ignored, so the same stone
        // cannot hit again.
        Collider2D red = Get<Collider2D>("Player/Red/Collider"), hit = stone.GetComponent<Collider2D>();
        Assert.Equal("collision enter", Engine.Contact(red, hit, Vector2.zero, true));
        Run("wait 1.1");
        Assert.Equal(2, HP);
        Assert.Equal("no contact: the pair is ignored", Engine.Contact(red, hit, Vector2.zero, true));

        // The stone count is captured before the player touches the lemur. A third throw sound
        // follows, yet the number of parentless stones must end up the same.
        int stones = Roots("Stone(Clone)").Count;
        Run("wait 0.5", "touch Player/Red/Collider " + Brave, "wait 0.5");
        Assert.Equal(3, Count("audio: Stage/BraveLemur/Lemur plays once BraveLemurThrow"));
        Assert.Equal(stones, Roots("Stone(Clone)").Count);
    }

    [Fact]
    public void TheFlyLemursAlertAndAttackOnlyOnceLanded()
    {
        ToStage(2);
        const string glide = "Stage/GlideLemur/Lemur", fly = "Stage/FlyLemur/Lemur";
        // The glide lemur goes Glide, then Fly without landing. 3 s later it has landed and
        // attacks, and its sound follows within 2 s.
        Run("move Player 123 1", "wait 1");
        Assert.Equal("Glide", Track(glide + "/Anime"));
        Run("wait 1.5");
        Assert.Equal("Fly", Track(glide + "/Anime"));
        Assert.False(Get<EnemyFlyLemur>(glide).AnimationIsLanded);

        Run("wait 3");
        Assert.True(Get<EnemyFlyLemur>(glide).AnimationIsLanded);
        Assert.Equal("Attack", Track(glide + "/Anime"));
        Run("wait 2");
        Assert.True(Printed("audio: Stage/GlideLemur/Lemur plays once FlyLemurAttack"));

        // The fly lemur shows Attack 0.2 s after the player reaches 114.
        Run("move Player 114 1", "wait 0.2");
        Assert.Equal("Attack", Track(fly + "/Anime"));
        Run("wait 2");
        Assert.True(Printed("audio: Stage/FlyLemur/Lemur plays once FlyLemurAttack"));
    }

    [Fact]
    public void TheSlyLemurThrowsOneBananaThatADiggingPlayerKnocksAwayUnharmed()
    {
        Play();
        // 0.3 s after the player reaches 132, the sly lemur is on its throw animation. After 2 s
        // exactly one banana exists, moving at (-3,6).
        Run("move Player 132 1", "wait 0.3");
        Assert.Equal("SitThrow_right", Track("Stage/SlyLemur/Anime"));
        Run("wait 2");
        Assert.Single(Roots("Banana(Clone)"));
        Assert.Equal(new Vector2(-3, 6), Get<Rigidbody2D>("Banana(Clone)").velocity);
        Assert.True(Printed("audio: Stage/SlyLemur plays once SlyLemurThrow"));
        Assert.True(Printed("audio: Banana(Clone) plays once BananaDrop"));

        // The banana is landed first. The player then switches to yellow and digs, so that it is
        // the YellowDig collider that touches the banana. The banana is knocked up to (1,14) with
        // its collider off, and no heart is lost.
        Run("touch Banana(Clone) Stage/Ground 0 1", "tap Camera/HUD yellowBtnPressed", "wait 0.2", "tap Camera/HUD specialBtnBegin");
        Run("touch Player/YellowDig/Collider Banana(Clone)", "wait 0.1");
        Assert.Equal(3, HP);
        Assert.False(Get<BoxCollider2D>("Banana(Clone)").enabled);
        Assert.Equal(new Vector2(1, 14), Get<Rigidbody2D>("Banana(Clone)").velocity);
    }

    [Fact]
    public void AThrownBananaPassesThroughPlayersInFlightAndOnceLandedTheNextFormSlips()
    {
        Play();
        // A banana still in flight costs the red form nothing on touch. Once it has landed, its
        // sprite changes, and one of these touches logs the pair as ignored.
        Run("move Player 132 1", "wait 0.5", "touch Player/Red/Collider Banana(Clone)", "wait 0.1");
        Assert.Equal(3, HP);
        Run("touch Banana(Clone) Stage/Ground 0 1", "touch Player/Red/Collider Banana(Clone)");
        Assert.True(Printed("no contact: the pair is ignored"));
        Assert.Equal("BananaGround", Get<SpriteRenderer>("Banana(Clone)").sprite.name);

        // Blue touches the landed banana: it slips and loses a heart. The banana's collider turns
        // off and its gravity scale becomes 1.
        Run("tap Camera/HUD BlueBtnPressed", "wait 0.2", "touch Player/Blue/Collider Banana(Clone)", "wait 0.1");
        Assert.Equal(2, HP);
        Assert.Equal(PlayerAnimationState.STATE_SLIP, Get<PlayerAnimation>("Player/Blue").State);
        Assert.False(Get<BoxCollider2D>("Banana(Clone)").enabled);
        Assert.Equal(1f, Get<Rigidbody2D>("Banana(Clone)").gravityScale);
    }

    [Fact]
    public void AContactBeatsALemurForAHeartAndABeatenLemurCountsOnlyOnce()
    {
        Play();
        // Contact with the stupid lemur costs one heart and beats it. The lemur is knocked to
        // (4,8) with gravity 1 and its collider off.
        Run("move Player 141 1", "wait 0.1", "touch Player/Red/Collider Stage/StupidLemur", "wait 0.1");
        Assert.Equal(2, HP);
        Assert.Equal(1, Beaten);
        Assert.Equal(new Vector2(4, 8), Get<Rigidbody2D>(Stupid).velocity);
        Assert.Equal(1f, Get<Rigidbody2D>(Stupid).gravityScale);
        Assert.False(Get<BoxCollider2D>(Stupid).enabled);

        // After touching the normal lemur and then shooting it, HP still reads 2. The beaten count
        // and the die sound each register the normal lemur once.
        Run("move Player 96 1", "wait 1.1", "touch Player/Red/Collider Stage/NormalLemur");
        Run("tap Camera/HUD specialBtnBegin", "touch Bullet(Clone) Stage/NormalLemur", "wait 0.1");
        Assert.Equal(2, Beaten);
        Assert.Equal(2, HP);
        Assert.Equal(1, Count("audio: Stage/NormalLemur plays once LemurDie"));
    }

    [Fact]
    public void LemursLeftBehindOrFallenAreCleanedUpWithTheirParents()
    {
        Play();
        // At x=140, after 2 s, the lemurs behind the player are gone together with their parent
        // objects, while the sly lemur remains.
        Run("move Player 140 1", "wait 2");
        Assert.Null(Find("Stage/NormalLemur"));
        Assert.Null(Find("Stage/BraveLemur"));
        Assert.Null(Find("Stage/FlyLemur"));
        Assert.NotNull(Find("Stage/SlyLemur"));

        // Moving the sly lemur down to y=-21 removes it within 0.1 s.
        Run("move Stage/SlyLemur 136 -21", "wait 0.1");
        Assert.Null(Find("Stage/SlyLemur"));
    }
}
