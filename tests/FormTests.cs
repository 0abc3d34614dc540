/*
 * Covers the player's forms in stage 2 after landing. Forms switch by HUD taps, and each form has
 * its own special action. The tests also cover pickups, damage and invulnerability, tunnels,
 * digging terrain, barriers, jumping and the mushroom. Commands go through Run, and results are
 * read from the player's rigidbody, PlayerAction state, each form's Anime skeleton track, HUD
 * images and logged lines. A form switch lands only after a short delay, so the tests wait 0.15 s
 * after each tap before checking the new form.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FormTests : GameTest
{
    /// <summary>
    /// Looked up anew on each access, so it sees the current component after scene changes.
    /// </summary>
    static PlayerAction Action { get { return Get<PlayerAction>("Player"); } }

    static Rigidbody2D Body { get { return Get<Rigidbody2D>("Player"); } }

    [Fact]
    public void J13_AFormButtonSwitchesAfterATenthOfASecondAndRedShootsOncePerCooldown()
    {
        // Right after the tap, the sounds, particle, button sprites and special sprite have all
        // changed. Red is still the active form until the wait.
        Play("tap Camera/HUD PurpleBtnPressed");
        Assert.True(Printed("audio: Player plays once SwitchToPurple") && Printed("audio: Player plays once SwitchMonkey"));
        Assert.True(Get<ParticleSystem>("Player/SwitchParticle")._plays > 0);
        Assert.Equal("PurpleBtnSelected", Get<Image>(HUD + "/PurpleBtn/Image").sprite.name);
        // The button of the form being left returns to its plain sprite at alpha 0.5.
        Assert.Equal("RedBtn", Get<Image>(HUD + "/RedBtn/Image").sprite.name);
        Assert.Equal(0.5f, Get<Image>(HUD + "/RedBtn/Image").color.a, 2);
        Assert.Equal("PurpleSpecial", Get<Image>(HUD + "/SpecialBtn").sprite.name);
        Assert.True(Find("Player/Red").activeSelf);

        Run("wait 0.15");
        Assert.Equal(MONKEY_STATE.PURPLE_NORMAL, Action.getMonkeyState());
        // After the switch, exactly one of the six form colliders is active in the hierarchy:
        // Purple's.
        foreach (string form in new[] { "Red", "Blue", "BlueFly", "Yellow", "YellowDig", "Purple" })
        {
            Assert.Equal(form == "Purple", Find("Player/" + form + "/Collider").activeInHierarchy);
        }
        Assert.Equal("Run_LowerBody", Track("Player/Purple/Anime"));

        // Back in red, a press and release of the special button shoots. The attack plays on track
        // 1, the upper-body track.
        Run("tap Camera/HUD RedBtnPressed", "wait 0.15", "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
        Assert.Equal("Run_attack_UpperBody", Track("Player/Red/Anime", 1));
        Assert.True(Printed("audio: Player plays once RedSkill"));
        // A press 0.3 s after the first shot adds no bullet. One 0.6 s after it does, so red's
        // cooldown ends between those times.
        Run("wait 0.3", "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
        Assert.Single(Engine.SceneObjects().FindAll(g => g.name == "Bullet(Clone)"));
        Run("wait 0.3", "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
        Assert.Equal(2, Engine.SceneObjects().FindAll(g => g.name == "Bullet(Clone)").Count);
        // The newest bullet spawns at the player's position and moves right.
        Assert.Equal(Find("Player").transform.position, Find("Bullet(Clone)").transform.position);
        Assert.True(Get<Rigidbody2D>("Bullet(Clone)").velocity.x > 0);
    }

    [Fact]
    public void J14_BananasHeartsAndTheSpecialItemAreEatenAndCounted()
    {
        // Two bananas are eaten in turn, and the counter, the text and the EatBanana count each
        // reach 2.
        Play("move Player 40 1", "touch Player/Red/Collider Stage/Banana1", "wait 0.1",
            "move Player 41 1", "touch Player/Red/Collider Stage/Banana2", "wait 0.3");
        // An eaten banana stays in the scene with its renderer and collider off, and it holds the
        // eat particle as a child.
        Assert.False(Get<SpriteRenderer>("Stage/Banana1").enabled);
        Assert.False(Get<BoxCollider2D>("Stage/Banana1").enabled);
        Assert.True(Get<ParticleSystem>("Stage/Banana1/EatParticle(Clone)")._plays > 0);
        Assert.Equal(2, Action.Banana);
        Assert.Equal("2", Get<Text>("Camera/StaticCanvas/BananaText").text);
        Assert.Equal(2, Engine.Output.FindAll(l => l == "audio: Player plays once EatBanana").Count);

        // A heart raises HP from the starting 3 to 4 and shows the fourth heart icon.
        Run("move Player 35 1", "touch Player/Red/Collider Stage/Heart", "wait 0.1");
        Assert.Equal(4, HP);
        Assert.True(Find("Camera/StaticCanvas/HeartContainer/Heart4").activeSelf);

        Run("move Player 44 1", "touch Player/Red/Collider Stage/ASP", "wait 0.1");
        // The special item adds exactly one entry, this stage's ID.
        Assert.Equal(new[] { Scenes.Stage2ASPID }, Action.ASPIDList);
        Assert.Equal("1", Get<Text>("Camera/StaticCanvas/ASPText").text);
        Assert.False(Get<SpriteRenderer>("Stage/ASP").enabled);
        Assert.True(Printed("audio: Player plays once EatASP"));
    }

    [Fact]
    public void J15_ASpikeCostsAHeartThenNoDamageUntilTheInvulnerabilityEnds()
    {
        // A spike costs one heart, 3 to 2, plays Stephit and shows the hit sprite on the button.
        Play("move Player 30 1", "touch Player/Red/Collider Stage/Spike", "wait 0.1");
        StaticController sc = Get<StaticController>("Camera/StaticCanvas");
        Assert.Equal(2, sc.HP);
        Assert.Equal("Stephit", Track("Player/Red/Anime"));
        Assert.True(Printed("audio: Player plays once SpikeHit"));
        Assert.Equal("RedBtnHit", Get<Image>(HUD + "/RedBtn/Image").sprite.name);

        // A second touch within 0.8 s costs nothing, and the button is back to its selected
        // sprite. By 1 s red runs again, and the next spike costs a heart, 2 to 1.
        Run("touch Player/Red/Collider Stage/Spike", "wait 0.8");
        Assert.Equal(2, sc.HP);
        Assert.Equal("RedBtnSelected", Get<Image>(HUD + "/RedBtn/Image").sprite.name);
        Run("wait 0.2");
        Assert.Equal("Run_LowerBody", Track("Player/Red/Anime"));
        Run("touch Player/Red/Collider Stage/Spike", "wait 0.1");
        Assert.Equal(1, sc.HP);
    }

    [Fact]
    public void AShotDoesNotCutTheSpikeThatFollowsItAndAHitDuringTheSpikeReturnsToRunning()
    {
        Play("move Player 30 1");
        // Invulnerability is shortened to 0.5 s so that the lemur touch after the 0.5 s wait can
        // cost a heart.
        Action.HurtInvulerabilityInSecond = 0.5f;
        PlayerAnimation red = Get<PlayerAnimation>("Player/Red");
        // The shot comes right before the spike, and the spike state must still hold afterwards.
        Run("tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease", "touch Player/Red/Collider Stage/Spike", "wait 0.5");
        Assert.Equal(PlayerAnimationState.STATE_SPIKE, red.State);

        Run("touch Player/Red/Collider Stage/StupidLemur", "wait 0.1");
        // HP 1 is 3 minus the spike and the lemur. Hurt replaces Spike, and by 2.5 s later the
        // player is running again.
        Assert.Equal(PlayerAnimationState.STATE_HURT, red.State);
        Assert.Equal(1, HP);
        Run("wait 2.5");
        Assert.Equal(PlayerAnimationState.STATE_RUNNING, red.State);
    }

    [Fact]
    public void ATunnelTooSmallForTheFormStopsThePlayerUntilTheFormFitsOrDigs()
    {
        // Red is too big for the medium tunnel. The body stops with zero velocity and zero
        // gravity, and the Red collider object is deactivated.
        Play("move Player 54 1", "touch Player/Red/Collider Stage/TunnelMedium", "wait 0.1");
        Assert.Equal("Stuck_level2", Track("Player/Red/Anime"));
        Assert.Equal(Vector2.zero, Body.velocity);
        Assert.Equal(0f, Body.gravityScale);
        Assert.False(Find("Player/Red/Collider").activeSelf);

        // Switching to yellow restores forward speed and gravity 1 and activates its collider, so
        // yellow fits the medium tunnel.
        Run("tap Camera/HUD yellowBtnPressed", "wait 0.15");
        Assert.True(Body.velocity.x > 0);
        Assert.Equal(1f, Body.gravityScale);
        Assert.True(Find("Player/Yellow/Collider").activeInHierarchy);

        // The small tunnel stops yellow too. Digging then frees it, in the YellowDig state.
        Run("move Player 58 1", "touch Player/Yellow/Collider Stage/TunnelSmall", "wait 0.1");
        Assert.Equal("Stuck_level1", Track("Player/Yellow/Anime"));
        Assert.Equal(Vector2.zero, Body.velocity);

        Run("tap Camera/HUD specialBtnBegin", "wait 0.1");
        Assert.Equal(MONKEY_STATE.YELLOW_DIG, Action.getMonkeyState());
        Assert.True(Body.velocity.x > 0);
        Assert.Equal("Digrun", Track("Player/YellowDig/Anime"));
    }

    [Fact]
    public void BlueFliesWhileTheBarDrainsGlidesOnReleaseOrWhenDryAndTheBarRecharges()
    {
        // One second of flight: gravity scale is 0.3, the player rises and the power bar is 150
        // wide.
        Play("tap Camera/HUD BlueBtnPressed", "wait 0.15", "tap Camera/HUD specialBtnBegin", "wait 1");
        RectTransform bar = (RectTransform)Find("Camera/StaticCanvas/FlyPowerBar").transform;
        Assert.Equal(MONKEY_STATE.BLUE_FLY, Action.getMonkeyState());
        Assert.True(Find("Player/BlueFly").activeSelf && !Find("Player/Blue").activeSelf);
        Assert.Equal("Fly", Track("Player/BlueFly/Anime"));
        Assert.Equal(0.3f, Body.gravityScale);
        Assert.True(Body.velocity.y > 0);
        Assert.Equal(150, bar.sizeDelta.x, 0);

        // After release, one second of gliding brings the bar back to 210.
        Run("tap Camera/HUD specialBtnRelease", "wait 1");
        Assert.Equal(MONKEY_STATE.BLUE_GLIDE, Action.getMonkeyState());
        Assert.Equal("Glide", Track("Player/BlueFly/Anime"));
        Assert.Equal(210, bar.sizeDelta.x, 0);

        // Without a release, flight turns to glide within 1.6 s. Touching ground then returns to
        // plain blue.
        Run("tap Camera/HUD specialBtnBegin", "wait 0.1");
        Assert.Equal(MONKEY_STATE.BLUE_FLY, Action.getMonkeyState());
        Run("wait 1.5");
        Assert.Equal(MONKEY_STATE.BLUE_GLIDE, Action.getMonkeyState());
        Run("touch Player/GroundCollider Stage/Ground 0 1");
        Assert.Equal(MONKEY_STATE.BLUE_NORMAL, Action.getMonkeyState());
        Assert.Equal("Run_LowerBody", Track("Player/Blue/Anime"));
    }

    [Fact]
    public void JumpAndDoubleJumpButNotAThirdAndLandingRunsAgain()
    {
        // The first tap jumps. The second tap, 0.1 s later, double-jumps and plays its particle.
        Play("tap Camera/HUD jumpBtnPressed", "wait 0.1");
        Assert.Equal("Jump_up_LowerBody", Track("Player/Red/Anime"));
        Assert.True(Printed("audio: Player plays once Jump"));
        Run("tap Camera/HUD jumpBtnPressed", "wait 0.2");
        Assert.Equal("DoubleJump", Track("Player/Red/Anime"));
        Assert.True(Get<ParticleSystem>("Player/DoubleJumpParticle")._plays > 0);
        // The velocity after the double jump must be exactly the same after a third tap, so a
        // third jump never happens.
        Vector2 v = Body.velocity;

        Run("tap Camera/HUD jumpBtnPressed", "wait 0.05");
        Assert.Equal(v, Body.velocity);
        // A ground touch returns to running and plays the landing sound.
        Run("touch Player/GroundCollider Stage/Ground 0 1");
        Assert.Equal("Run_LowerBody", Track("Player/Red/Anime"));
        Assert.True(Printed("audio: Player plays once Land"));
    }

    [Fact]
    public void YellowSubmergesOnGroundBreaksGrassAndFailsOnWoodOrRock()
    {
        // On plain ground, yellow's special submerges at once, and release returns to
        // YELLOW_NORMAL.
        Play("tap Camera/HUD yellowBtnPressed", "wait 0.15", "tap Camera/HUD specialBtnBegin");
        Assert.True(Printed("log: Submerge"));
        Assert.Equal("Digrun", Track("Player/YellowDig/Anime"));
        Run("tap Camera/HUD specialBtnRelease");
        Assert.Equal(MONKEY_STATE.YELLOW_NORMAL, Action.getMonkeyState());

        foreach (string terrain in new[] { "Wood", "Rock" })
        {
            // Wood at x=69 and rock at x=72 both play Digfail and fall back to normal yellow
            // running after 0.2 s.
            Run("move Player " + (terrain == "Wood" ? 69 : 72) + " 1", "touch Player/Yellow/Collider Stage/" + terrain, "wait 0.05",
                "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
            Assert.Equal("Digfail", Track("Player/YellowDig/Anime"));
            Run("wait 0.2");
            Assert.Equal(MONKEY_STATE.YELLOW_NORMAL, Action.getMonkeyState());
            Assert.Equal("Run_LowerBody", Track("Player/Yellow/Anime"));
        }

        // On a grass patch, digging breaks the ground. It disables the grass edge and the next
        // patch's collider, collapses Patch2 and leaves the player in the air.
        Run("move Player 63.5 1", "touch Player/Yellow/Collider Stage/Grass/Patch1", "wait 0.05", "tap Camera/HUD specialBtnBegin");
        Assert.True(Printed("log: Breakground"));
        Assert.Equal("Dig_pose", Track("Player/Yellow/Anime"));
        Assert.False(Get<EdgeCollider2D>("Stage/Grass").enabled);
        Assert.False(Get<BoxCollider2D>("Stage/Grass/Patch2").enabled);
        Assert.Equal("Collapse", Track("Stage/Grass/Patch2/Anime"));
        Assert.True(Get<PlayerMovement>("Player").IsInAir);
    }

    [Fact]
    public void PurpleBreaksAWoodBarrierButIsBlockedAtRockWhereTheCameraDragsAndItsEdgeKills()
    {
        // Purple's charge at the wood barrier collapses it and disables its collider. One second
        // later the camera x lies between 74 and 77.
        Play("tap Camera/HUD PurpleBtnPressed", "wait 0.15", "move Player 79.2 1", "wait 0.05",
            "touch Player/Purple/Collider Stage/WoodBarrier", "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
        Assert.Equal("Collapse", Track("Stage/WoodBarrier/Anime"));
        Assert.False(Get<BoxCollider2D>("Stage/WoodBarrier").enabled);
        Assert.Equal("Charge", Track("Player/Purple/Anime"));
        Assert.True(Printed("audio: Player plays once DestroyBarrier"));
        Run("wait 1");
        Assert.InRange(Find("Camera").transform.position.x, 74f, 77f);

        // The rock barrier blocks the charge. After 3.5 s the camera's Edge collider overlaps
        // purple's, and touching it kills the player and deactivates the ground collider.
        Run("move Player 87.2 1", "wait 0.05", "touch Player/Purple/Collider Stage/RockBarrier", "tap Camera/HUD specialBtnBegin", "tap Camera/HUD specialBtnRelease");
        Assert.Equal("Block", Track("Player/Purple/Anime"));
        Run("wait 3.5");
        Assert.True(Get<BoxCollider2D>("Camera/Edge").bounds.Intersects(Get<BoxCollider2D>("Player/Purple/Collider").bounds));
        Run("touch Player/Purple/Collider Camera/Edge", "wait 0.05");
        Assert.Equal(MONKEY_STATE.DEAD, Action.getMonkeyState());
        Assert.False(Find("Player/GroundCollider").activeSelf);
    }

    [Fact]
    public void TheMushroomPropelsAlongItsTurnedUpVectorAndDropsItsBreakGroup()
    {
        // The mushroom gives (7.5, 13), enters propel and disables both ledge edges.
        Play("move Player 92 1", "touch Player/Red/Collider Stage/Mushroom");
        Assert.Equal(7.5f, Body.velocity.x, 2);
        Assert.Equal(13f, Body.velocity.y, 1);
        Assert.True(Get<PlayerMovement>("Player").IsPropel());
        Assert.False(Get<EdgeCollider2D>("Stage/Ledge1").enabled || Get<EdgeCollider2D>("Stage/Ledge2").enabled);
        Assert.True(Printed("audio: Player plays once MushroomBounce"));
    }
}
