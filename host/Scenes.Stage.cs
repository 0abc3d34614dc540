using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// What every stage shares: the player with its six forms, the camera holding the static canvas
/// and the button HUD with its menus; and Stage2, a regular stage.
/// </summary>
public static partial class Scenes
{
    public const int WallLayer = 8;

    public class Rig
    {
        public GameObject Stage;
        public GameObject Player;
        public GameObject Camera;
        public BtnBehaviour HUD;
    }

    static Sprite[] Sprites(params string[] names)
    {
        Sprite[] sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++) sprites[i] = Sprite(names[i]);
        return sprites;
    }

    static GameObject Button(string name, GameObject parent)
    {
        GameObject go = UI(name, parent);
        Anim(go);
        return go;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The rig of every stage: Stage (the stage's own objects go under it), Player and Camera.
    /// </summary>
    public static Rig StageRig()
    {
        Rig rig = new Rig();
        rig.Stage = Obj("Stage");
        rig.Player = Player();
        rig.Camera = Obj("Camera", null, "MainCamera");
        rig.Camera.transform.localPosition = new Vector3(0, 1, -10);
        rig.Camera.AddComponent<Camera>();
        MainCamTrace trace = rig.Camera.AddComponent<MainCamTrace>();
        trace.traceSmoothing = 5;
        trace.camOffsetX = 3;
        trace.YTolerance = 2;
        trace.minCamY = 0;
        trace.maxCamY = 3;
        trace.dragDeathSpeed = -0.1f;
        trace.SpawnSpeedLineDelay = 2;
        trace.MotionBlur = rig.Camera.AddComponent<MotionBlur>();
        GameObject edge = Off(At(Obj("Edge", rig.Camera, "DragDeath"), -9, 0));
        Box(edge, 1, 20, true);

        StaticCanvas(rig.Camera);
        rig.HUD = HUD(rig.Camera);
        return rig;
    }

    static GameObject Player()
    {
        GameObject player = At(Obj("Player", null, "Player"), 0, 1);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<AudioSource>();
        GameObject ground = At(Obj("GroundCollider", player), 0, -0.5f);
        Box(ground, 0.8f, 0.2f);
        GameObject run = Obj("RunParticle", player);
        run.AddComponent<ParticleSystem>();
        GameObject doubleJump = Obj("DoubleJumpParticle", player);
        doubleJump.AddComponent<ParticleSystem>();
        GameObject switchParticle = Obj("SwitchParticle", player);
        switchParticle.AddComponent<ParticleSystem>();
        switchParticle.AddComponent<ParticleSystemRenderer>();
        GameObject switchChild = Obj("Sparkle", switchParticle);
        switchChild.AddComponent<ParticleSystem>();
        switchChild.AddComponent<ParticleSystemRenderer>();

        Form<ChachanuAnimation>(player, "Red", 0.8f, 0.8f);
        Form<LalabuAnimation>(player, "Blue", 0.8f, 0.8f);
        Form<LalabuAnimation>(player, "BlueFly", 0.8f, 0.8f);
        Form<GagakuAnimation>(player, "Yellow", 0.8f, 0.6f);
        Form<GagakuAnimation>(player, "YellowDig", 0.8f, 0.3f);
        Form<TululuAnimation>(player, "Purple", 1f, 1f);

        PlayerMovement pm = player.AddComponent<PlayerMovement>();
        pm.JumpPow = 10;
        pm.MovePow = 1;
        pm.FlyPow = 2;
        pm.GlidePow = 0.5f;
        pm.MaxVelocityX = 8;
        pm.MaxFloatVelocityY = 5;
        pm.FlyGravityScale = 0.3f;
        pm.RayLayerMask = 1 << WallLayer;
        pm.RayTolerance = 0.5f;
        pm.ParticleObj = run;
        pm.DoubleJumpObj = doubleJump;
        pm.GroundCollider = ground;

        PlayerAction pa = player.AddComponent<PlayerAction>();
        pa.FlyStrength = 100;
        pa.FlyStrengthUpgraded = 150;
        pa.RechargeSpeedPerSecond = 20;
        pa.DeductSpeedPerSecond = 50;
        pa.BulletPrefab = Bullet();
        pa.NormalShootCD = 0.5f;
        pa.UpgradeShootCD = 0.3f;
        pa.HurtInvulerabilityInSecond = 1;
        pa.SwitchParticleObj = switchParticle;
        pa.SwitchToRedSfx = Clip("SwitchToRed");
        pa.SwitchToBlueSfx = Clip("SwitchToBlue");
        pa.SwitchToYellowSfx = Clip("SwitchToYellow");
        pa.SwitchToPurpleSfx = Clip("SwitchToPurple");
        pa.SwitchMonkeySfx = Clip("SwitchMonkey");
        pa.DieSfx = Clip("Die");
        pa.LandSfx = Clip("Land");
        pa.PropelSfx1 = Clip("Propel1");
        pa.PropelSfx2 = Clip("Propel2");
        pa.MushroomBounce = Clip("MushroomBounce");
        pa.EndPointSfx = Clip("EndPoint");
        pa.DestroyBarrierSfx = Clip("DestroyBarrier");
        pa.DestroyGrassSfx = Clip("DestroyGrass");
        pa.DestroyWoodSfx = Clip("DestroyWood");
        pa.EatBananaSfx = Clip("EatBanana");
        pa.EatHeartSfx = Clip("EatHeart");
        pa.EatASPSfx = Clip("EatASP");
        return player;
    }

    /// <summary>
    /// A form: its animation script, a skeleton child and a body collider child tagged like it.
    /// </summary>
    static void Form<T>(GameObject player, string tag, float width, float height) where T : PlayerAnimation
    {
        GameObject form = Obj(tag, player, tag);
        Obj("Anime", form).AddComponent<SkeletonAnimation>();
        GameObject collider = Obj("Collider", form, tag);
        collider.AddComponent<PlayerCollider>().BodyCollider = Box(collider, width, height);
        T anime = form.AddComponent<T>();
        anime.JumpSfx = Clip("Jump");
        anime.SkillSfx = Clip(tag + "Skill");
        anime.HitSfx = Clip("Hit");
        anime.SlipSfx = Clip("Slip");
        anime.SpikeSfx = Clip("SpikeHit");
    }

    static GameObject Bullet()
    {
        GameObject bullet = Obj("Bullet");
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>();
        BulletFlight flight = bullet.AddComponent<BulletFlight>();
        flight.BoundVX = 2;
        flight.ForwardPow = 600;
        flight.UpPow = 50;
        flight.StoneHitClip = Clip("StoneHit");
        return Prefab(bullet);
    }

    static void StaticCanvas(GameObject camera)
    {
        GameObject canvas = UI("StaticCanvas", camera, 1280, 720);
        canvas.tag = "StaticCanvas";
        UI("FlyPowerBar", canvas, 300, 20).AddComponent<Image>();
        UI("FlyPowerBarUpgraded", canvas, 300, 20).AddComponent<Image>();
        GameObject hearts = UI("HeartContainer", canvas);
        GameObject bossHearts = Off(UI("BossHeartContainer", canvas));
        for (int i = 1; i <= 5; i++)
        {
            UI("Heart" + i, hearts).AddComponent<Image>();
            UI("Heart" + i, bossHearts).AddComponent<Image>();
        }
        canvas.AddComponent<AudioSource>();
        Anim(canvas).Clip("StaticCanvasAnim", 1);

        GameObject line = UI("SpeedLine", null, 1280, 10);
        Anim(line, "SpeedLine").Clip("SpeedLine", 0.5f).Sets(0.5f, "SpeedLineScript", "IsSpdLineCompleted", true);
        line.AddComponent<SpeedLineScript>();

        StaticController sc = canvas.AddComponent<StaticController>();
        sc.BlowHeartClips = new[] { Clip("BlowHeart1"), Clip("BlowHeart2"), Clip("BlowHeart3") };
        sc.DefaultHP = 3;
        sc.MaxHP = 5;
        sc.DeductTime = 0.5f;
        sc.BananaText = Label("BananaText", canvas, "0");
        sc.ASPText = Label("ASPText", canvas, "0");
        sc.HeartContainer = hearts;
        sc.BossHeartContainer = bossHearts;
        sc.BananaIncPerSecond = 10;
        sc.SpdLineObj = Prefab(line);
        sc.SpdLineSpawnTime = 1;
        sc.SpdLineSpawnVar = 0.3f;
        sc.MaxSpdLine = 3;
    }

    static BtnBehaviour HUD(GameObject camera)
    {
        GameObject hud = UI("HUD", camera, 1280, 720);
        hud.tag = "UIBtnController";
        foreach (string color in new[] { "Red", "Blue", "Yellow", "Purple" })
        {
            Button("Image", UI(color + "Btn", hud)).AddComponent<Image>();
        }
        Button("SpecialBtn", hud).AddComponent<Image>();
        Button("JumpBtn", hud);
        Off(UI("SkipWinBtn", hud));
        GameObject bar = UI("BottomBar", hud, 700, 40);
        UI("MonkeyImg", bar).AddComponent<Image>();
        Label("DistanceText", bar);
        HUDBottomBar bottom = bar.AddComponent<HUDBottomBar>();
        bottom.MinRate = -300;
        bottom.MaxRate = 300;
        GameObject countdown = UI("CountDown", hud);
        Anim(countdown).Clip("CountDown", 3).Sets(3, "CountDown", "CountdownCompleted", true);
        countdown.AddComponent<CountDown>();
        Off(UI("Tutorial", hud));
        hud.AddComponent<AudioSource>();
        Animator slide = Anim(hud);
        slide.Clip("GameHUDSlideBtn", 0.5f);
        slide.Clip("GameHUDSlideBtnIn", 0.5f);

        BtnBehaviour bb = hud.AddComponent<BtnBehaviour>();
        bb.BtnClickedClip = Clip("BtnClicked");
        bb.BtnSmoothing = 1;
        bb.ScaleMag = 1.2f;
        bb.SpecialDefaultMag = 1;
        Sprite[] s = Sprites("RedBtn", "RedBtnSelected", "RedBtnHit", "BlueBtn", "BlueBtnSelected", "BlueBtnHit",
            "YellowBtn", "YellowBtnSelected", "YellowBtnHit", "PurpleBtn", "PurpleBtnSelected", "PurpleBtnHit",
            "RedSpecial", "BlueSpecial", "YellowSpecial", "PurpleSpecial");
        bb.RedBtnSpr = s[0];
        bb.RedBtnSprSelected = s[1];
        bb.RedBtnSprHit = s[2];
        bb.BlueBtnSpr = s[3];
        bb.BlueBtnSprSelected = s[4];
        bb.BlueBtnSprHit = s[5];
        bb.YellowBtnSpr = s[6];
        bb.YellowBtnSprSelected = s[7];
        bb.YellowBtnSprHit = s[8];
        bb.PurpleBtnSpr = s[9];
        bb.PurpleBtnSprSelected = s[10];
        bb.PurpleBtnSprHit = s[11];
        bb.RedSpecial = s[12];
        bb.BlueSpecial = s[13];
        bb.YellowSpecial = s[14];
        bb.PurpleSpecial = s[15];
        bb.WarningObj = Off(UI("Warning", hud));
        bb.TutorialOrder = new GameObject[0];
        bb.PauseMenuObj = PauseMenu();
        bb.GameOverMenuObj = Prefab(GameOverMenu<GameOverMenuScript>("GameOverMenu"));
        bb.WinGameMenuObj = WinMenu();
        bb.EndlessPauseMenu = EndlessPauseMenu();
        bb.EndlessResultMenuObj = EndlessResult();
        return bb;
    }

    // ------------------------------------------------------------------ HUD menus

    /// <summary>
    /// A popup prefab: the script, its Modal, its UI with an Animator, and its close button.
    /// </summary>
    static T Menu<T>(string name) where T : Popup
    {
        GameObject root = UI(name, null, 1280, 720);
        GameObject ui = UI("UI", root, 800, 600);
        Anim(ui).Clip("PopupExit", 0.3f);
        T popup = root.AddComponent<T>();
        popup.Modal = UI("Modal", root, 1280, 720);
        popup.UI = ui;
        popup.CloseBtn = Button("CloseBtn", ui);
        popup.ExitAnime = "PopupExit";
        popup.ExitDuration = 0.3f;
        return popup;
    }

    static GameObject GameOverMenu<T>(string name) where T : GameOverMenuScript
    {
        T menu = Menu<T>(name);
        menu.ProgressMonkeyObj = UI("ProgressMonkey", menu.UI);
        menu.StartX = -200;
        menu.EndX = 200;
        menu.RestartBtn = Button("RestartBtn", menu.UI);
        menu.ReturnToMapBtn = Button("ReturnToMapBtn", menu.UI);
        return menu.gameObject;
    }

    static GameObject PauseMenu()
    {
        GameObject menu = GameOverMenu<PauseMenuScript>("PauseMenu");
        PauseMenuScript pause = menu.GetComponent<PauseMenuScript>();
        pause.ResumeBtn = Button("ResumeBtn", pause.UI);
        return Prefab(menu);
    }

    static GameObject WinMenu()
    {
        WinMenuScript menu = Menu<WinMenuScript>("WinMenu");
        menu.RestartBtn = Button("RestartBtn", menu.UI);
        menu.ReturnToMapBtn = Button("ReturnToMapBtn", menu.UI);
        menu.FBBtn = Button("FBBtn", menu.UI);
        menu.TRBtn = Button("TRBtn", menu.UI);
        menu.WCBtn = Button("WCBtn", menu.UI);
        menu.Star1Obj = UI("Star1", menu.UI);
        menu.Star2Obj = UI("Star2", menu.UI);
        menu.Star3Obj = UI("Star3", menu.UI);
        return Prefab(menu.gameObject);
    }

    static GameObject EndlessPauseMenu()
    {
        EndlessPauseMenu menu = Menu<EndlessPauseMenu>("EndlessPauseMenu");
        menu.RestartBtn = Button("RestartBtn", menu.UI);
        menu.ReturnToMapBtn = Button("ReturnToMapBtn", menu.UI);
        menu.ResumeBtn = Button("ResumeBtn", menu.UI);
        menu.CurrDistText = Label("CurrDistText", menu.UI);
        menu.PersonalText = Label("PersonalText", menu.UI);
        menu.ChallengeText = Label("ChallengeText", menu.UI);
        return Prefab(menu.gameObject);
    }

    static GameObject EndlessResult()
    {
        EndlessModeResult menu = Menu<EndlessModeResult>("EndlessResult");
        menu.gameObject.AddComponent<AudioSource>();
        GameObject particle = UI("RecordParticle", null);
        particle.AddComponent<ParticleSystem>();
        menu.RandomParticleObj = Prefab(particle);
        menu.NewRecordImgObj = Off(UI("NewRecordImg", menu.UI));
        menu.RecordText = Label("RecordText", menu.UI);
        menu.BananaCollectedText = Label("BananaCollectedText", menu.UI);
        menu.LemursBeatenText = Label("LemursBeatenText", menu.UI);
        menu.ParticleReplaceDuration = 0.5f;
        menu.ParticleMinX = -300;
        menu.ParticleMaxX = 300;
        menu.ParticleMinY = -200;
        menu.ParticleMaxY = 200;
        menu.BeatRecordAudio = Clip("BeatRecord");
        menu.NotBeatRecordAudio = Clip("NotBeatRecord");
        return Prefab(menu.gameObject);
    }

    // ------------------------------------------------------------------ stage parts

    /// <summary>
    /// A stretch of ground the player lands on, Width long from x.
    /// </summary>
    public static GameObject Ground(GameObject stage, string name, float x, float width)
    {
        GameObject ground = At(Obj(name, stage, "PlayArea"), x + width / 2, 0);
        ground.AddComponent<EdgeCollider2D>()._width = width;
        return ground;
    }

    public static GameObject EndPoint(GameObject stage, float x)
    {
        GameObject end = At(Obj("EndPoint", stage, "EndPoint"), x, 1);
        Box(end, 1, 10, true);
        Obj("Anime", end).AddComponent<SkeletonAnimation>();
        end.AddComponent<EndPointScript>();
        return end;
    }

    public static GameObject Spike(GameObject stage, string name, float x)
    {
        GameObject spike = At(Obj(name, stage, "Spike"), x, 0.5f);
        Box(spike, 1, 1, true);
        return spike;
    }

    /// <summary>
    /// Something to eat (tag Banana, Heart or ASP): sprite, trigger and eat particle.
    /// </summary>
    public static T Eatable<T>(GameObject stage, string name, string tag, float x, float y) where T : EatableItemBase
    {
        GameObject item = At(Obj(name, stage, tag), x, y);
        item.AddComponent<SpriteRenderer>().sprite = Sprite(tag);
        Box(item, 0.5f, 0.5f, true);
        T eatable = item.AddComponent<T>();
        GameObject particle = Obj("EatParticle");
        particle.AddComponent<ParticleSystem>();
        eatable.EatParticle = Prefab(particle);
        return eatable;
    }

    static void Background(GameObject stage)
    {
        BgSlider bg = Obj("Background", stage).AddComponent<BgSlider>();
        bg.fromX = 0;
        bg.toX = -100;
        bg.fromY = 0;
        bg.toY = -5;
    }

    // ------------------------------------------------------------------ Stage2

    static partial void Stage2Hazards(GameObject stage);
    static partial void Stage2Enemies(GameObject stage);

    /// <summary>
    /// A regular stage: ground, the background, a spike, a heart and the end point at x 150.
    /// </summary>
    static void Stage2()
    {
        Rig rig = StageRig();
        Ground(rig.Stage, "Ground", -20, 200);
        Background(rig.Stage);
        Spike(rig.Stage, "Spike", 30);
        Eatable<EatableItemBase>(rig.Stage, "Heart", "Heart", 35, 1);
        EndPoint(rig.Stage, 150);
        Stage2Hazards(rig.Stage);
        Stage2Enemies(rig.Stage);
    }
}
