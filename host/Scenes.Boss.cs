using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stage3, the boss stage: ground and platform sections looping ahead of the player, the boss
/// trigger, the boss with its rocks, and the fight screens handed to the HUD.
/// </summary>
public static partial class Scenes
{
    static void Stage3()
    {
        Rig rig = StageRig();
        EndPoint(rig.Stage, 1000);
        GameObject trigger = At(Obj("BossTrigger", rig.Stage, "BossTrigger"), 20, 1);
        Box(trigger, 1, 20, true);

        BossControlCenter bcc = Obj("BossControlCenter", rig.Stage, "BossControlCenter").AddComponent<BossControlCenter>();
        bcc.CurrGroundObj = GroundSection(rig.Stage, "Ground", 50);
        bcc.LoopGroundObj = Prefab(GroundSection(null, "GroundLoop", 50));
        bcc.CurrPlatformObj = PlatformSection(rig.Stage, "Platforms", 40);
        bcc.LoopPlatformObj = Prefab(PlatformSection(null, "PlatformLoop", 40));
        bcc.DisposeTolerance = 10;
        bcc.BossObj = Boss(rig.Stage);
        bcc.BossCloseUpObj = CloseUpScreen();
        bcc.ATBPatternObj = PatternDuel();
        bcc.ATBNormalResObj = Prefab(Resolution("ATBNormalRes", null));
        bcc.ATBClimaxResObj = FinalRound();
    }

    /// <summary>
    /// A section whose x is its left end: the ground edge runs Width from there.
    /// </summary>
    static GameObject GroundSection(GameObject stage, string name, float width)
    {
        GameObject section = At(Obj(name, stage, "PlayArea"), -20, 0);
        EdgeCollider2D edge = section.AddComponent<EdgeCollider2D>();
        edge._width = width;
        edge.offset = new Vector2(width / 2, 0);
        section.AddComponent<SectionData>().SectionWidth = width;
        return section;
    }

    static GameObject PlatformSection(GameObject stage, string name, float width)
    {
        GameObject section = At(Obj(name, stage), -20, 0);
        Box(At(Obj("Ledge", section, "PlayArea"), width / 2, 4), 6, 0.5f);
        section.AddComponent<SectionData>().SectionWidth = width;
        return section;
    }

    static GameObject Boss(GameObject stage)
    {
        GameObject boss = Off(At(Obj("Boss", stage), 5, 1.5f));
        boss.AddComponent<Rigidbody2D>();
        Box(boss, 2, 3);
        Obj("Anime", boss).AddComponent<SkeletonAnimation>();
        BossHulkLemur hulk = boss.AddComponent<BossHulkLemur>();
        hulk.HulkRockObj = Rock();
        hulk.RunSpeed = 1;
        hulk.MaxRunSpeed = 8;
        hulk.MaxChaseSpeed = 10;
        hulk.DashOutSpeed = 16;
        hulk.OffsetWithPlayer = 6;
        hulk.OffsetTolerance = 2;
        hulk.StartWaitingOffset = 4;
        hulk.DashOffsetWithPlayer = 10;
        hulk.MinTargetThrowOffsetX = 6;
        hulk.TargetThrowOffsetVariance = 3;
        hulk.ShootBaseY = 0;
        hulk.ShootVarianceY = 0.2f;
        hulk.StackThrowRockOffsetY = 2;
        hulk.ShootThrowRockOffsetX = -1;
        hulk.ShootThrowRockOffsetY = 1;
        hulk.StackHeight = -1;
        // per phase, indexed by HP - 1: the last boss heart first
        hulk.StackChance = new List<float> { 1, 1, 1 };
        hulk.ShootChance = new List<float> { 2, 1, 0 };
        hulk.ThrowAtkCooldown = new List<float> { 1.5f, 2, 2.5f };
        hulk.MinStoneThrew = new List<int> { 2, 2, 3 };
        hulk.MaxStoneThrew = new List<int> { 5, 4, 3 };
        hulk.AttacksBeforeDash = new List<int> { 3, 2, 2 };
        hulk.OutOfScreenAtkCooldown = new List<float> { 2.2f, 2.2f, 2.2f };
        hulk.AttacksOutOfScreen = new List<int> { 3, 3, 3 };
        hulk.NumStoneThrewOutOfScreen = new List<int> { 3, 3, 3 };
        hulk.ATBNormlResImgList = new List<Sprite>(Sprites("BossRes1", "BossRes2", "BossRes3"));
        hulk.CloseUpResDur = 1.5f;
        hulk.GroundY = 0.5f;
        hulk.LemurGroundY = 1.5f;
        hulk.HP = 3;
        hulk.BeatenSprite1 = Sprite("BossBeaten1", 400, 200);
        hulk.BeatenSprite2 = Sprite("BossBeaten2", 400, 200);
        return boss;
    }

    static GameObject Rock()
    {
        GameObject rock = Obj("HulkRock", null, "HulkShooting");
        rock.AddComponent<AudioSource>();
        BoxCollider2D stack = Box(rock, 1, 1);
        stack.enabled = false;
        CircleCollider2D shoot = rock.AddComponent<CircleCollider2D>();
        shoot.isTrigger = true;
        shoot.enabled = false;
        Obj("Sprite", rock).AddComponent<SpriteRenderer>().sprite = Sprite("HulkRock");
        GameObject alert = Off(Obj("Alert", rock));
        alert.AddComponent<SpriteRenderer>().sprite = Sprite("RockAlert");
        Anim(alert, "RockAlert").Clip("RockAlert", 0.5f, true);
        HulkStoneFlight flight = rock.AddComponent<HulkStoneFlight>();
        flight.StackCollider = stack;
        flight.ShootCollider = shoot;
        flight.ImpactGroundClip = Clip("RockImpact");
        flight.AlertObj = alert;
        flight.UpSpeed = 12;
        flight.DownSpeed = 14;
        flight.UpBound = 10;
        flight.ShootSpeed = 8;
        flight.LandedSpr = Sprite("HulkRockLanded");
        flight.PlayerZ = 0;
        return Prefab(rock);
    }

    static GameObject CloseUpScreen()
    {
        GameObject screen = UI("CloseUpScreen", null, 1280, 720);
        CloseUpScreenScript script = screen.AddComponent<CloseUpScreenScript>();
        script.EnemyDefault = Figure(screen, "EnemyDefault", "Boss");
        script.EnemyWin = Figure(screen, "EnemyWin", "Boss");
        script.EnemyLose = Figure(screen, "EnemyLose", "Boss");
        script.PlayerDefault = Figure(screen, "PlayerDefault", "Monkeys");
        script.PlayerWin = Figure(screen, "PlayerWin", "Monkeys");
        script.PlayerLose = Figure(screen, "PlayerLose", "Monkeys");
        return Prefab(screen);
    }

    static GameObject Figure(GameObject screen, string name, string who)
    {
        GameObject figure = Off(UI(name, screen, 640, 720));
        figure.AddComponent<Image>().sprite = Sprite(name);
        Animator a = Anim(figure);
        a.Clip(who + "_CloseUp_in", 0.5f);
        a.Clip(who + "_CloseUp_out", 0.5f);
        return figure;
    }

    static GameObject PatternDuel()
    {
        GameObject duel = UI("ATBPattern", null, 1280, 720);
        duel.AddComponent<AudioSource>();
        GameObject modal = Off(UI("Modal", duel, 1280, 720));
        GameObject btns = UI("PatternBtnsCon", duel, 800, 200);
        for (int i = 1; i <= 4; i++)
        {
            GameObject btn = Off(At(UI("PatternBtn" + i, btns), -300 + 200 * (i - 1), 0));
            btn.AddComponent<Image>();
            Animator a = Anim(btn);
            a.Clip("PatternBtn_appear", 0.3f);
            a.Clip("PatternBtn_default", 0.5f);
            a.Clip("PatternBtn_correct", 0.27f);
            a.Clip("PatternBtn_wrong", 0.13f);
            PatternBtnScript pb = btn.AddComponent<PatternBtnScript>();
            pb.PatternBtnIconSprs = Sprites("PatternBtnIcon0", "PatternBtnIcon1", "PatternBtnIcon2", "PatternBtnIcon3");
            pb.ShakeAnimeMedian = 3;
            pb.ShakeAnimeVariance = 1;
        }

        GameObject bar = At(UI("PatternBar", duel, 800, 120), 0, 250);
        Animator ba = Anim(bar);
        ba.Clip("ATB_PatternBar_drop", 0.13f);
        ba.Clip("ATB_PatternBar_up", 0.13f);
        GameObject timeBar = UI("TimeBar", bar, 400, 20);
        timeBar.AddComponent<Image>().sprite = Sprite("TimeBar", 400, 20);
        GameObject mask = UI("TimeBarMask", bar, 800, 100);
        PatternBarScript pbs = bar.AddComponent<PatternBarScript>();
        pbs.ExplodeParticleObj = GlyphExplode();
        pbs.CurrIconSprs = Sprites("GlyphCurr0", "GlyphCurr1", "GlyphCurr2", "GlyphCurr3");
        pbs.PendingIconSprs = Sprites("GlyphPending0", "GlyphPending1", "GlyphPending2", "GlyphPending3");
        pbs.PatternGlyphObj = Glyph();
        pbs.TimeBarObj = timeBar;
        pbs.TimeBarMask = mask;
        pbs.TimeBarText = Label("TimeBarText", bar);
        pbs.AdjustGlyphTime = 4;

        ATBPatternPhraseScript script = duel.AddComponent<ATBPatternPhraseScript>();
        script.ATBCorrectClip = Clip("ATBCorrect");
        script.ATBWrongClip = Clip("ATBWrong");
        script.PatternBtnClickedClip = Clip("PatternBtnClicked");
        script.PatternBar = pbs;
        script.PatternBtnsCon = btns;
        script.MaxBtn = 5;
        script.NumGlyphIcon = 4;
        script.GenGlyph = 3;
        script.Modal = modal;
        return Prefab(duel);
    }

    /// <summary>
    /// A glyph on the bar: a larger image while it is the one to press, a smaller one while it
    /// waits. It starts outside the bar and slides in.
    /// </summary>
    static GameObject Glyph()
    {
        GameObject glyph = At(UI("PatternGlyph", null, 80, 80), 500, 0);
        GameObject current = UI("Current", glyph, 80, 80);
        current.AddComponent<Image>();
        GameObject await = UI("Await", glyph, 60, 60);
        await.AddComponent<Image>();
        PatternGlyphScript script = glyph.AddComponent<PatternGlyphScript>();
        script.CurrentObj = current;
        script.AwaitObj = await;
        return Prefab(glyph);
    }

    static GameObject GlyphExplode()
    {
        GameObject particle = UI("PatternExplode", null);
        particle.AddComponent<ParticleSystem>();
        particle.AddComponent<PatternCorrectParticleScript>().ParticleDuration = 0.5f;
        return Prefab(particle);
    }

    static GameObject Resolution(string name, GameObject parent)
    {
        GameObject res = UI(name, parent, 1280, 720);
        Off(UI("ResSpr", res, 400, 200)).AddComponent<Image>();
        Animator a = Anim(res);
        a.Clip("ATBResIn", 0.5f);
        a.Clip("ATBResOut", 0.5f);
        res.AddComponent<ATBNormalResolutionScript>().ResolutionStayDur = 1;
        return res;
    }

    static GameObject FinalRound()
    {
        GameObject round = Off(UI("FinalRound", null, 1280, 720));
        GameObject background = UI("Background", round, 1280, 720);
        background.AddComponent<Image>();
        Animator bg = Anim(background);
        bg.Clip("FinalRound_in", 1);
        bg.Clip("FinalRound_MonkeysWin", 1);
        bg.Clip("FinalRound_BossWin", 1);
        bg.Clip("FinalRound_out", 0.5f);
        GameObject ui = Off(UI("UI", round, 800, 300));
        Animator ua = Anim(ui);
        ua.Clip("FinalRoundUIIn", 0.3f);
        ua.Clip("FinalRoundUIOut", 0.3f);
        GameObject barObj = UI("Bar", ui, 40, 40);
        barObj.AddComponent<Image>();
        GameObject button = Off(UI("Button", ui, 200, 200));
        button.AddComponent<Image>();
        Animator btnAnim = Anim(button);
        btnAnim.Clip("ComboBtn_GlowCircle", 0.3f);

        FinalRoundScript script = round.AddComponent<FinalRoundScript>();
        script.BGAnimator = bg;
        script.BtnAnimator = btnAnim;
        script.UI = ui;
        script.BarObj = barObj;
        script.MinBarX = -200;
        script.MaxBarX = 200;
        script.Button = button;
        script.ResObj = Resolution("Resolution", round);
        script.WinResImg = Sprite("FinalRoundWin", 500, 250);
        script.LoseResImg = Sprite("FinalRoundLose", 500, 250);
        script.BarMaxPow = 10;
        script.BarPow = 5;
        script.BarPowDeductionInterval = 0.5f;
        script.BarDeductPow = 1;
        script.BarGainPow = 1;
        return Prefab(round);
    }
}
