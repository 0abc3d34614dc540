/*
 * Builds every scene and prefab in code and registers each scene under its name. Each builder
 * creates objects through small helpers (Obj, UI, At, Off, Label, Anim, Box, Piece) that return
 * what they made, so calls nest, and then fills script fields with the objects, clips and numbers
 * those scripts read. Stage builders start from StageRig, which makes the player, the camera and
 * its canvases, and the HUD with all its popup menus, and then add their own pieces under the
 * rig's Stage root. Many parts are built as ordinary objects, finished, and only then passed to
 * Prefab, whose result is what goes into a field. Animator clips are given a length, and Sets or
 * Activates record field changes or activations at given times within them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The scenes and prefabs, built in code with just the objects, names, tags and fields the
/// scripts look up. Clips and sprites are named placeholders; animator clips carry the lengths
/// and the fields their end sets that the animations would give.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Each name is what Engine.LoadScene takes, paired with the method that builds that
        // scene's objects.
        Engine.RegisterScene("Intro", Intro);
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Map", Map);
        Engine.RegisterScene("Stage1", Stage1);
        Engine.RegisterScene("Stage2", Stage2);
        Engine.RegisterScene("Stage3", Stage3);
        Engine.RegisterScene("Endless", Endless);
        // The Endless mode's section scenes are registered separately, one scene name per section.
        RegisterSections();
    }

    // ------------------------------------------------------------------ kit

    public static GameObject Obj(string name, GameObject parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        // A null tag leaves the default tag, and a null parent leaves the object at the root.
        if (tag != null) go.tag = tag;
        // Passing false to SetParent keeps the local transform as created, so a later At sets the
        // offset relative to the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// A UI object with a RectTransform of the given size.
    /// </summary>
    public static GameObject UI(string name, GameObject parent, float width = 100, float height = 100)
    {
        // The RectTransform is requested at creation so the cast on the next line sees a
        // RectTransform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static GameObject At(GameObject go, float x, float y)
    {
        // Positions are local and z is always 0, so a child placed with At sits relative to its
        // parent.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static GameObject Off(GameObject go)
    {
        // Returning the object lets creation and deactivation nest, as in Off(UI(...)).
        go.SetActive(false);
        return go;
    }

    public static AudioClip Clip(string name) { return new AudioClip(name); }

    /// <summary>
    /// Sprites default to 100 by 100 units; only a few callers pass a size.
    /// </summary>
    public static Sprite Sprite(string name, float width = 100, float height = 100) { return new Sprite(name, width, height); }

    public static Text Label(string name, GameObject parent, string text = "")
    {
        // The label sits on a 100 by 100 UI object; text defaults to empty.
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Animator Anim(GameObject go, string defaultState = null)
    {
        Animator a = go.AddComponent<Animator>();
        // The default state is stored as given and stays null when none is passed.
        a._defaultState = defaultState;
        return a;
    }

    /// <summary>
    /// Callers keep the returned prefab, not the object passed in.
    /// </summary>
    public static GameObject Prefab(GameObject go) { return Engine.MakePrefab(go); }

    /// <summary>
    /// Paths resolve under the program's base folder, not the current directory; Intro reads
    /// ItemData.xml through this, so a missing file fails the scene build.
    /// </summary>
    public static string Resource(string name) { return Path.Combine(AppContext.BaseDirectory, "Resources", name); }

    // ------------------------------------------------------------------ Intro

    /// <summary>
    /// The first scene: the control center, the constants and the switch screen, all kept across
    /// scenes, and the intro itself.
    /// </summary>
    static void Intro()
    {
        // Tagged "Constants" so scripts can find it by tag; it carries both the world and the
        // enemy constant components.
        GameObject constants = Obj("Constants", null, "Constants");
        WorldConstants wc = constants.AddComponent<WorldConstants>();
        wc.StageWidth = 200;
        wc.StageHeight = 20;
        wc.DeadHeight = -10;
        wc.WinBlowHeartBonus = 5;
        wc.BtnClickedSfx = Clip("BtnClicked");
        wc.FacebookUID = "monkeyband";
        wc.WordpressPageURL = "https://monkeyband.example.com";
        EnemyConstants ec = constants.AddComponent<EnemyConstants>();
        ec.EnemyDeadFlyForceX = 200;
        ec.EnemyDeadFlyForceY = 400;
        ec.EnemyLemurDie = Clip("LemurDie");
        ec.NormalLemurAlertSqrRange = 100;
        ec.NormalLemurAttackCD = 1.5f;
        ec.EnemyNormalLemurAttack1 = Clip("NormalLemurAttack1");
        ec.EnemyNormalLemurAttack2 = Clip("NormalLemurAttack2");
        ec.BraveLemurAlertSqrRange = 144;
        ec.BraveLemurAttackCD = 2;
        ec.BraveLemurProjectileAssumption = 0.5f;
        ec.BraveLemurProjectileSpd = 8;
        ec.EnemyBraveLemurThrow = Clip("BraveLemurThrow");
        ec.FlyLemurAlertSqrRange = 100;
        ec.FlyLemurAttackCD = 2;
        ec.EnemyFlyLemurAttack = Clip("FlyLemurAttack");
        ec.SlyLemurAlertSqrRange = 100;
        ec.EnemySlyLemurThrow = Clip("SlyLemurThrow");
        ec.StupidLemurAlertSqrRange = 100;
        ec.EnemyStupidLemurAlert = Clip("StupidLemurAlert");

        // A full-screen 1280 by 720 UI root; its AudioSource plays the slide clip set below.
        GameObject switchScreen = UI("SwitchScreen", null, 1280, 720);
        switchScreen.AddComponent<AudioSource>();
        // The in and out slides take 0.6 s each and the black fades 0.5 s; the stay clip is 1 s
        // long.
        Animator sa = Anim(switchScreen);
        sa.Clip("SwitchScreen_in", 0.6f);
        sa.Clip("SwitchScreen_stay", 1, true);
        sa.Clip("SwitchScreen_out", 0.6f);
        sa.Clip("BlackScreenIn", 0.5f);
        sa.Clip("BlackScreenOut", 0.5f);
        SwitchScreenScript ss = switchScreen.AddComponent<SwitchScreenScript>();
        ss.SlideClip = Clip("ScreenSlide");

        // Tagged "ControlCenter"; it holds the audio, transition and analytic scripts on one
        // object with one AudioSource.
        GameObject control = Obj("ControlCenter", null, "ControlCenter");
        control.AddComponent<AudioSource>();
        AudioManager am = control.AddComponent<AudioManager>();
        am.IntroBGM = Clip("IntroBGM");
        am.MainMenuBGM = Clip("MainMenuBGM");
        am.MapMenuBGM = Clip("MapBGM");
        am.PlaygroundBGM = Clip("PlaygroundBGM");
        am.BossFight = Clip("BossFightBGM");
        TransitionManager tm = control.AddComponent<TransitionManager>();
        // The item XML is read from disk while the scene is built and handed over as a TextAsset.
        tm.ItemDataXml = new TextAsset(File.ReadAllText(Resource("ItemData.xml")));
        // The switch screen script is created above, so it exists by the time the transition
        // manager takes it.
        tm.SwitchScreen = ss;
        control.AddComponent<Analytic>();

        GameObject intro = UI("Intro", null, 1280, 720);
        // Intro starts in its 5 s clip, and at 5 s the clip sets IntroController.HasIntroCompleted
        // to true.
        Anim(intro, "Intro").Clip("Intro", 5).Sets(5, "IntroController", "HasIntroCompleted", true);
        intro.AddComponent<IntroController>();
        UI("SkipBtn", intro);
    }

    // ------------------------------------------------------------------ MainMenu

    static void MainMenu()
    {
        GameObject menu = UI("MainMenu", null, 1280, 720);
        UI("PlayBtn", menu);
        UI("MoreBtn", menu);
        UI("AboutBtn", menu);
        UI("FBBtn", menu);
        // Four buttons are plain UI children; only the menu script carries the scale factor of
        // 1.2.
        menu.AddComponent<MainMenuScript>().ScaleMag = 1.2f;

        GameObject background = UI("Background", null, 1280, 720);
        SkeletonAnimation logo = Obj("Logo", background).AddComponent<SkeletonAnimation>();
        // The logo's skeleton sits on a child of Background and is handed straight to the
        // background script's field.
        background.AddComponent<MainMenuBGScript>()._logoAnime = logo;

        GameObject idle = UI("Monkeys", background);
        Animator ia = Anim(idle, "Idle");
        // The looping 2 s idle carries a StartAnimation naming Idle_blink as its next state with a
        // PlayChance of 0.01.
        ia.Clip("Idle", 2, true).With(new StartAnimation { NextStateNames = new[] { "Idle_blink" }, PlayChance = 0.01f });
        // Then names Idle as the state following the 0.5 s blink.
        ia.Clip("Idle_blink", 0.5f).Then("Idle");
    }

    // ------------------------------------------------------------------ Map

    /// <summary>
    /// The map: the scrolling map with its area buttons and dot paths, the clouds, the map
    /// buttons with the mode switch, the popup layer, the currency bar and the popup prefabs.
    /// </summary>
    static void Map()
    {
        GameObject canvas = UI("MapCanvas", null, 1280, 720);
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        // The map is 3000 wide inside a 1280 canvas, so MoveMap has room to scroll it; the clouds
        // layer is 2000 wide.
        GameObject map = UI("Map", canvas, 3000, 720);
        GameObject clouds = UI("Clouds", canvas, 2000, 720);
        clouds.AddComponent<MoveCloud>();
        MoveMap mm = map.AddComponent<MoveMap>();
        mm.TraceDiminish = 0.8f;
        mm.TraceTolerance = 0.5f;
        // MoveMap gets both the clouds and the canvas it is scaled by.
        mm.CloudObj = clouds;
        mm.ParentCanvas = canvas;

        GameObject links = UI("AreaLinks", map, 3000, 720);
        GameObject buttons = UI("AreaBtns", map, 3000, 720);
        // Button x positions for areas 1 to 3 within the 3000-wide map.
        float[] x = { -1100, -300, 600 };
        for (int i = 1; i <= 3; i++)
        {
            GameObject btn = At(UI("AreaBtn" + i, buttons), x[i - 1], 0);
            btn.tag = "AreaBtn";
            btn.AddComponent<MapBtnScript>().StageId = i;
            // Area 1 stays active and has no path before it; areas 2 and 3 start off along with
            // their dot paths.
            if (i == 1) continue;
            Off(btn);
            // Names come out as Dots1_2 and Dots2_3, matching DotContainerFormat below. The path
            // is centred 400 left of its button, so for area 2 it is centred at -700 and, 800
            // wide, spans -1100 to -300, from button 1 to button 2.
            GameObject dots = Off(At(UI("Dots" + (i - 1) + "_" + i, links, 800, 50), x[i - 1] - 400, 0));
            // Four dots at d*160-400: local x -240, -80, 80 and 240 within the path.
            for (int d = 1; d <= 4; d++) At(UI("Dot" + d, dots, 20, 20), d * 160 - 400, 0).AddComponent<Image>();
            dots.AddComponent<DotAnimation>();
        }

        GameObject control = UI("MapControlCenter", null, 1280, 720);
        // Each map button gets an Animator with a single 0.2 s press clip.
        Button("SettingBtn", control, "SettingBtn_press");
        Button("AchievementBtn", control, "AchivementBtn_press");
        Button("InventoryBtn", control, "InventoryBtn_press");
        Button("ShopBtn", control, "ShopBtn_Press");
        GameObject mode = UI("ModeCanvas", control);
        GameObject modeBtns = UI("BtnContainer", mode);
        Button("EndlessModeBtn", modeBtns, "EndlessModeBtn_press");
        Button("AdventureModeBtn", modeBtns, "AdventureModeBtn_press");
        Animator ma = Anim(mode);
        // At the end of each 0.5 s switch clip the button just used is turned off and the other
        // turned on, so one mode button shows at a time; paths are relative to ModeCanvas.
        ma.Clip("EndlessModeIn", 0.5f).Activates(0.5f, "BtnContainer/EndlessModeBtn", false).Activates(0.5f, "BtnContainer/AdventureModeBtn", true);
        ma.Clip("AdventureModeIn", 0.5f).Activates(0.5f, "BtnContainer/AdventureModeBtn", false).Activates(0.5f, "BtnContainer/EndlessModeBtn", true);
        control.AddComponent<MapUI>();
        MapControlCenter mcc = control.AddComponent<MapControlCenter>();
        // The popup layer is its own full-screen root, not a child of the control center.
        mcc.PopupLayer = UI("PopupLayer", null, 1280, 720);
        // These formats must match the names built above: "AreaBtn{0}" with 1 gives AreaBtn1.
        mcc.DotContainerFormat = "Dots{0}_{1}";
        mcc.AreaBtnFormat = "AreaBtn{0}";
        mcc.AreaLinkObj = links;
        mcc.AreaBtnObj = buttons;
        mcc.PreGameUI = PreGameUI();
        mcc.SettingUI = SettingUI();
        mcc.InventoryUI = InventoryUI();
        mcc.ShopUI = ShopUI();
        // The statistic popup is just a titled menu with no extra parts.
        mcc.GameStatisticUI = Prefab(PopupRoot<GameStatistic>("GameStatisticUI", "Statistic.Title"));

        // The currency bar is a separate root with its three labels.
        GameObject bar = UI("CurrencyBar", null, 600, 60);
        CurrencyBar cb = bar.AddComponent<CurrencyBar>();
        cb.BananaText = Label("BananaText", bar);
        cb.ASPText = Label("ASPText", bar);
        cb.DiamondText = Label("DiamondText", bar);
    }

    static Text Localized(string name, GameObject parent, string key)
    {
        Text t = Label(name, parent);
        LocalizedText lt = t.gameObject.AddComponent<LocalizedText>();
        lt.LocalizationKey = key;
        // Every localized label gets size 30 and starts with empty text.
        lt.TextSize = 30;
        return t;
    }

    /// <summary>
    /// A map popup: a menu with its localized title.
    /// </summary>
    static GameObject PopupRoot<T>(string name, string titleKey) where T : Popup
    {
        T p = Menu<T>(name);
        // The title goes under the popup's UI child, which is what animates.
        Localized("TitleText", p.UI, titleKey);
        return p.gameObject;
    }

    static GameObject PreGameUI()
    {
        GameObject root = PopupRoot<PregameUIScript>("PreGameUI", "PreGame.Title_1");
        PregameUIScript p = root.GetComponent<PregameUIScript>();
        // Menu already gave the UI child an Animator with the drop and exit clips; the pre-game
        // clips are added to that same Animator.
        Animator a = p.UI.GetComponent<Animator>();
        a.Clip("PreGameUISlide", 0.4f);
        a.Clip("PreGameUISlide2", 0.4f);
        a.Clip("PreGameUIExit2", 0.3f);
        p.ExitAnime2 = "PreGameUIExit2";
        // This finds the TitleText made by PopupRoot, so the two names must stay the same or the
        // lookup fails while building.
        p.TitleText = p.UI.transform.Find("TitleText").gameObject;
        p.LocalizedTitle1 = "PreGame.Title_1";
        p.LocalizedTitle2 = "PreGame.Title_2";
        p.CompletedColor = new Color(1, 0.8f, 0);
        p.IncompletedColor = new Color(0.5f, 0.5f, 0.5f);
        // The first requirement has no icon; the second and third get a heart and a special-item
        // icon.
        p.StarReq1 = StarReq("StarReq1", p.UI, null);
        p.StarReq2 = StarReq("StarReq2", p.UI, "HeartIcon");
        p.StarReq3 = StarReq("StarReq3", p.UI, "ASPIcon");
        return Prefab(root);
    }

    static GameObject StarReq(string name, GameObject parent, string icon)
    {
        GameObject req = Label(name, parent).gameObject;
        // Every requirement row holds a Dot and a Tick image; the icon is added only when named.
        UI("Dot", req, 20, 20).AddComponent<Image>();
        UI("Tick", req, 20, 20).AddComponent<Image>();
        if (icon != null) UI(icon, req, 30, 30).AddComponent<Image>();
        return req;
    }

    static GameObject SettingUI()
    {
        GameObject root = PopupRoot<SettingUIScript>("SettingUI", "Setting.Title");
        SettingUIScript s = root.GetComponent<SettingUIScript>();
        // Both sound buttons start active.
        s.SoundBtn = UI("SoundBtn", s.UI);
        s.SoundBtnOff = UI("SoundBtnOff", s.UI);
        return Prefab(root);
    }

    static GameObject InventoryUI()
    {
        GameObject root = PopupRoot<InventoryMenuScript>("InventoryUI", "Inventory.Title");
        InventoryMenuScript inv = root.GetComponent<InventoryMenuScript>();
        // The container is 100 wide and 0 high inside a 500 by 400 Scroll; StartY of 200 is kept
        // with it.
        inv.InventoryContainerObj = UI("Container", UI("Scroll", inv.UI, 500, 400), 100, 0);
        inv.StartY = 200;

        // The row template is its own root, not under the popup, and becomes a separate prefab.
        GameObject box = UI("InventoryBox", null, 480, 80);
        UI("ItemSpr", box, 60, 60).AddComponent<Image>();
        Label("NameText", box);
        Label("DescText", box);
        Label("CountText", box);
        box.AddComponent<InventoryBox>();
        inv.InventoryObj = Prefab(box);
        return Prefab(root);
    }

    static GameObject ShopUI()
    {
        GameObject root = PopupRoot<ShopMenuScript>("ShopUI", "Shop.Title");
        GameObject ui = root.GetComponent<ShopMenuScript>().UI;
        UI("Tab1", ui, 700, 450);
        // Only Tab1 starts active; the other two tabs are built off.
        Off(UI("Tab2", ui, 700, 450));
        Off(UI("Tab3", ui, 700, 450));
        return Prefab(root);
    }

    // ------------------------------------------------------------------ Stage rig

    // What every stage shares: the player with its six forms, the camera holding the static canvas
    // and the button HUD with its menus.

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
        // One sprite per name, in the order given, so callers index the result by position.
        for (int i = 0; i < names.Length; i++) sprites[i] = Sprite(names[i]);
        return sprites;
    }

    static GameObject Button(string name, GameObject parent, string pressClip = null)
    {
        GameObject go = UI(name, parent);
        Animator a = Anim(go);
        // Without a press clip the button still gets an empty Animator.
        if (pressClip != null) a.Clip(pressClip, 0.2f);
        return go;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // Solid by default; Piece passes true to make a trigger.
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The rig of every stage: Stage (the stage's own objects go under it), Player and Camera.
    /// </summary>
    public static Rig StageRig()
    {
        Rig rig = new Rig();
        // An empty root; stage builders put their own pieces under it.
        rig.Stage = Obj("Stage");
        // The player is built before the camera, so it exists when the camera script is set up.
        rig.Player = Player();
        rig.Camera = Obj("Camera", null, "MainCamera");
        // The camera is tagged MainCamera and sits at y 1, z -10, behind the play plane.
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
        // The MotionBlur component is added on the camera itself and handed to the trace script.
        trace.MotionBlur = rig.Camera.AddComponent<MotionBlur>();
        // A 1 by 20 trigger tagged DragDeath, 9 units left of the camera and moving with it, built
        // inactive.
        Off(Piece(rig.Camera, "Edge", "DragDeath", -9, 0, 1, 20));

        // Both the static canvas and the HUD are children of the camera, so they follow it.
        StaticCanvas(rig.Camera);
        rig.HUD = HUD(rig.Camera);
        return rig;
    }

    static GameObject Player()
    {
        // The player starts at (0, 1), tagged Player.
        GameObject player = At(Obj("Player", null, "Player"), 0, 1);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<AudioSource>();
        GameObject ground = At(Obj("GroundCollider", player), 0, -0.5f);
        // A thin 0.8 by 0.2 solid box half a unit below the player's centre.
        Box(ground, 0.8f, 0.2f);
        GameObject run = Obj("RunParticle", player);
        run.AddComponent<ParticleSystem>();
        GameObject doubleJump = Obj("DoubleJumpParticle", player);
        doubleJump.AddComponent<ParticleSystem>();
        GameObject switchParticle = Obj("SwitchParticle", player);
        switchParticle.AddComponent<ParticleSystem>();
        switchParticle.AddComponent<ParticleSystemRenderer>();

        // Six forms, each named and tagged by its colour; BlueFly shares Lalabu's script and
        // YellowDig shares Gagaku's, with YellowDig's body only 0.3 high.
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
        // 1 << 8 is 256, a mask with only layer 8, the layer Stage2 gives its wood and rock
        // barriers.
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
        // Each StageRig call builds its own bullet prefab.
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
        // The form object and its Collider child both carry the form's tag, which also names the
        // form.
        GameObject form = Obj(tag, player, tag);
        Obj("Anime", form).AddComponent<SkeletonAnimation>();
        GameObject collider = Obj("Collider", form, tag);
        // The PlayerCollider's BodyCollider is the box on the same Collider child.
        collider.AddComponent<PlayerCollider>().BodyCollider = Box(collider, width, height);
        T anime = form.AddComponent<T>();
        anime.JumpSfx = Clip("Jump");
        // The skill clip is named after the tag, such as "RedSkill".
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
        // The bullet has a Rigidbody2D and a circle collider alongside its flight script.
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
        // Tagged StaticCanvas; it is a child of the camera, so it moves with the view.
        canvas.tag = "StaticCanvas";
        UI("FlyPowerBar", canvas, 300, 20).AddComponent<Image>();
        UI("FlyPowerBarUpgraded", canvas, 300, 20).AddComponent<Image>();
        GameObject hearts = UI("HeartContainer", canvas);
        GameObject bossHearts = Off(UI("BossHeartContainer", canvas));
        // Each container gets Heart1 to Heart5, the same names in both, so a lookup by name must
        // go through the right container; the boss container starts off.
        for (int i = 1; i <= 5; i++)
        {
            UI("Heart" + i, hearts).AddComponent<Image>();
            UI("Heart" + i, bossHearts).AddComponent<Image>();
        }
        canvas.AddComponent<AudioSource>();
        Anim(canvas).Clip("StaticCanvasAnim", 1);

        GameObject line = UI("SpeedLine", null, 1280, 10);
        // The speed line is its own root turned into a prefab below; its 0.5 s clip sets
        // IsSpdLineCompleted on SpeedLineScript at its end.
        Anim(line, "SpeedLine").Clip("SpeedLine", 0.5f).Sets(0.5f, "SpeedLineScript", "IsSpdLineCompleted", true);
        line.AddComponent<SpeedLineScript>();

        StaticController sc = canvas.AddComponent<StaticController>();
        sc.BlowHeartClips = new[] { Clip("BlowHeart1"), Clip("BlowHeart2"), Clip("BlowHeart3") };
        // Play starts at 3 hearts of the 5 heart images.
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
        // Tagged UIBtnController so scripts can find the HUD by tag.
        hud.tag = "UIBtnController";
        foreach (string color in new[] { "Red", "Blue", "Yellow", "Purple" })
        {
            // Each colour button is a plain UI object whose "Image" child carries the Animator and
            // Image.
            Button("Image", UI(color + "Btn", hud)).AddComponent<Image>();
        }
        Button("SpecialBtn", hud).AddComponent<Image>();
        Button("JumpBtn", hud);
        // The skip-win button starts off.
        Off(UI("SkipWinBtn", hud));
        GameObject bar = UI("BottomBar", hud, 700, 40);
        UI("MonkeyImg", bar).AddComponent<Image>();
        Label("DistanceText", bar);
        HUDBottomBar bottom = bar.AddComponent<HUDBottomBar>();
        bottom.MinRate = -300;
        bottom.MaxRate = 300;
        GameObject countdown = UI("CountDown", hud);
        // The 3 s countdown clip sets CountdownCompleted on the CountDown script when it ends.
        Anim(countdown).Clip("CountDown", 3).Sets(3, "CountDown", "CountdownCompleted", true);
        countdown.AddComponent<CountDown>();
        // The Tutorial container starts off; Stage1 fills it with its steps.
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
        // The order matters: each colour takes three sprites in a row (red 0 to 2, blue 3 to 5,
        // yellow 6 to 8, purple 9 to 11), and the four specials are 12 to 15.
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
        // Empty here; Stage1 replaces it with its thirteen steps.
        bb.TutorialOrder = new GameObject[0];
        // Each menu is built and turned into a prefab here, so every stage's HUD holds its own
        // menu prefabs.
        bb.PauseMenuObj = PauseMenu();
        bb.GameOverMenuObj = Prefab(GameOverMenu<GameOverMenuScript>("GameOverMenu"));
        bb.WinGameMenuObj = WinMenu();
        bb.EndlessPauseMenu = EndlessPauseMenu();
        bb.EndlessResultMenuObj = EndlessResult();
        return bb;
    }

    // ------------------------------------------------------------------ HUD menus

    /// <summary>
    /// A popup prefab: the script, its Modal, its UI with its drop and exit clips, and its close
    /// button.
    /// </summary>
    static T Menu<T>(string name) where T : Popup
    {
        // The root is full screen with a full-screen Modal and an 800 by 600 UI child that plays
        // the drop clip by default.
        GameObject root = UI(name, null, 1280, 720);
        T popup = root.AddComponent<T>();
        popup.Modal = UI("Modal", root, 1280, 720);
        popup.UI = UI("UI", root, 800, 600);
        Animator a = Anim(popup.UI, name + "Drop");
        a.Clip(name + "Drop", 0.5f);
        // The exit clip is 0.3 s, the same as ExitDuration below; the two are kept in step by
        // hand.
        a.Clip(name + "Exit", 0.3f);
        popup.CloseBtn = Button("CloseBtn", popup.UI);
        popup.ExitAnime = name + "Exit";
        popup.ExitDuration = 0.3f;
        return popup;
    }

    static GameObject GameOverMenu<T>(string name) where T : GameOverMenuScript
    {
        // The game-over menu is not turned into a prefab here, so the pause menu can add its
        // resume button before PauseMenu makes the prefab.
        T menu = Menu<T>(name);
        menu.ProgressMonkeyObj = UI("ProgressMonkey", menu.UI);
        // The progress monkey's x range runs from -200 to 200.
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
        // The resume button is added before Prefab, so the pause prefab includes it.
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
        // Three star objects under the win menu's UI, all active.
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
        // Three text labels for the endless pause numbers, all starting empty.
        menu.CurrDistText = Label("CurrDistText", menu.UI);
        menu.PersonalText = Label("PersonalText", menu.UI);
        menu.ChallengeText = Label("ChallengeText", menu.UI);
        return Prefab(menu.gameObject);
    }

    static GameObject EndlessResult()
    {
        EndlessModeResult menu = Menu<EndlessModeResult>("EndlessResult");
        // The AudioSource is on the menu root, which also holds the result script.
        menu.gameObject.AddComponent<AudioSource>();
        GameObject particle = UI("RecordParticle", null);
        particle.AddComponent<ParticleSystem>();
        // The record particle is its own root turned into a prefab before being stored.
        menu.RandomParticleObj = Prefab(particle);
        // The new-record image starts off.
        menu.NewRecordImgObj = Off(UI("NewRecordImg", menu.UI));
        menu.RecordText = Label("RecordText", menu.UI);
        menu.BananaCollectedText = Label("BananaCollectedText", menu.UI);
        menu.LemursBeatenText = Label("LemursBeatenText", menu.UI);
        menu.ParticleReplaceDuration = 0.5f;
        // Particle spawn bounds: x from -300 to 300 and y from -200 to 200.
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
    /// A trigger box the player runs into.
    /// </summary>
    static GameObject Piece(GameObject parent, string name, string tag, float x, float y, float width, float height)
    {
        // A null tag leaves the default tag, as for tutorial triggers and the mushroom.
        GameObject piece = At(Obj(name, parent, tag), x, y);
        Box(piece, width, height, true);
        return piece;
    }

    /// <summary>
    /// A stretch of ground the player lands on, Width long from x.
    /// </summary>
    public static GameObject Ground(GameObject stage, string name, float x, float width)
    {
        // x is the left end: the object is placed at x + width / 2, so Ground(-20, 200) is centred
        // at 80 and spans -20 to 180, tagged PlayArea.
        GameObject ground = At(Obj(name, stage, "PlayArea"), x + width / 2, 0);
        ground.AddComponent<EdgeCollider2D>()._width = width;
        return ground;
    }

    public static GameObject EndPoint(GameObject stage, float x)
    {
        // A 1 by 10 trigger at y 1, tagged EndPoint, with a skeleton child.
        GameObject end = Piece(stage, "EndPoint", "EndPoint", x, 1, 1, 10);
        Obj("Anime", end).AddComponent<SkeletonAnimation>();
        end.AddComponent<EndPointScript>();
        return end;
    }

    public static GameObject Spike(GameObject stage, string name, float x)
    {
        // Spikes are 1 by 1 triggers centred at y 0.5, tagged Spike.
        return Piece(stage, name, "Spike", x, 0.5f, 1, 1);
    }

    /// <summary>
    /// Something to eat (tag Banana, Heart or ASP): sprite, trigger and eat particle.
    /// </summary>
    public static T Eatable<T>(GameObject stage, string name, string tag, float x, float y) where T : EatableItemBase
    {
        GameObject item = At(Obj(name, stage, tag), x, y);
        // The sprite is named after the tag, so every banana uses the Banana sprite.
        item.AddComponent<SpriteRenderer>().sprite = Sprite(tag);
        // A 0.5 by 0.5 trigger box around the item.
        Box(item, 0.5f, 0.5f, true);
        T eatable = item.AddComponent<T>();
        GameObject particle = Obj("EatParticle");
        particle.AddComponent<ParticleSystem>();
        // Each item gets its own eat-particle prefab.
        eatable.EatParticle = Prefab(particle);
        return eatable;
    }

    static void Background(GameObject stage)
    {
        BgSlider bg = Obj("Background", stage).AddComponent<BgSlider>();
        // The background slides from (0, 0) to (-100, -5).
        bg.fromX = 0;
        bg.toX = -100;
        bg.fromY = 0;
        bg.toY = -5;
    }

    // ------------------------------------------------------------------ Stage2

    /// <summary>
    /// A regular stage: ground, the background, a spike, a heart and the end point at x 150.
    /// </summary>
    static void Stage2()
    {
        Rig rig = StageRig();
        // The ground spans -20 to 180, so the end point at 150 stands on it.
        Ground(rig.Stage, "Ground", -20, 200);
        Background(rig.Stage);
        Spike(rig.Stage, "Spike", 30);
        // The heart uses the base eatable script; only the tag sets what it is.
        Eatable<EatableItemBase>(rig.Stage, "Heart", "Heart", 35, 1);
        EndPoint(rig.Stage, 150);
        Stage2Hazards(rig.Stage);
        Stage2Enemies(rig.Stage);
    }

    // ------------------------------------------------------------------ Stage2's hazards and pick-ups

    // Stage2's pick-ups and obstacles between x 40 and 95: bananas, a special item and its tutorial
    // trigger, a medium and a small tunnel, breakable grass, wood and rock terrain, a wood and a
    // rock barrier (walls for the forward rays) and a mushroom.

    public const string Stage2ASPID = "Stage2_ASP1";

    /// <summary>
    /// Something that collapses: its skeleton child and the script turning its colliders off.
    /// </summary>
    static GameObject Collapsible(GameObject go)
    {
        Obj("Anime", go).AddComponent<SkeletonAnimation>();
        go.AddComponent<InteractiveObjScript>();
        return go;
    }

    static void Stage2Hazards(GameObject stage)
    {
        Eatable<EatableItemBase>(stage, "Banana1", "Banana", 40, 1);
        Eatable<EatableItemBase>(stage, "Banana2", "Banana", 41, 1);
        // The tutorial trigger at x 43 and the special item at x 44 share Stage2ASPID, which is
        // what ties the trigger to that item.
        Piece(stage, "ASPTutorial", null, 43, 1, 1, 4).AddComponent<ASPTutController>().ASPID = Stage2ASPID;
        Eatable<ASPItem>(stage, "ASP", "ASP", 44, 1).ItemID = Stage2ASPID;

        // Both tunnels are 2 by 1.2 triggers; only their tags differ.
        Piece(stage, "TunnelMedium", "TunnelMedium", 54, 1, 2, 1.2f);
        Piece(stage, "TunnelSmall", "TunnelSmall", 58, 1, 2, 1.2f);

        // A ground stretch from 62 to 66, centred at 64 and retagged BreakableGrass; its patches
        // at local -1 and 1 land at world x 63 and 65.
        GameObject grass = Ground(stage, "Grass", 62, 4);
        grass.tag = "BreakableGrass";
        Collapsible(Piece(grass, "Patch1", "BreakableGrass", -1, 0.5f, 2, 1));
        Collapsible(Piece(grass, "Patch2", "BreakableGrass", 1, 0.5f, 2, 1));

        Piece(stage, "Wood", "BreakableWood", 69, 0.5f, 2, 1);
        Piece(stage, "Rock", "RockTerrain", 72, 0.5f, 2, 1);

        // Collapsible returns the piece it was given, so the layer is set on the barrier itself;
        // layer 8 puts it in the player's ray mask.
        Collapsible(Piece(stage, "WoodBarrier", "WoodBarrier", 80, 1.5f, 1, 3)).layer = WallLayer;
        // The rock barrier is on the wall layer too but has no collapse script.
        Piece(stage, "RockBarrier", "RockBarrier", 88, 1.5f, 1, 3).layer = WallLayer;

        GameObject mushroom = Piece(stage, "Mushroom", null, 92, 0.5f, 1, 1);
        // The mushroom is tilted -30 degrees about z.
        mushroom.transform.rotation = Quaternion.Euler(0, 0, -30);
        MushroomScript ms = mushroom.AddComponent<MushroomScript>();
        ms.PropulsionStr = 15;
        ms.MaxPropelVelocityX = 12;
        // Ground first centres each ledge at 93.5 and 94.5, and At then raises it to y 2 at the
        // same x; both go to the mushroom's break group.
        ms.BreakGroupList = new[] { At(Ground(stage, "Ledge1", 93, 1), 93.5f, 2), At(Ground(stage, "Ledge2", 94, 1), 94.5f, 2) };
    }

    // ------------------------------------------------------------------ Stage2's lemurs

    // Stage2's lemurs at x 100..145, nine apart so each is met on its own: a normal, a brave that
    // climbs, swings and jumps down before it throws stones, a fly lemur on land and one gliding in,
    // a sly lemur with its banana and a stupid lemur.

    static void Stage2Enemies(GameObject stage)
    {
        // Lemurs stand at y 0.5, so a 1-high box rests on the ground at 0.
        Lemur<EnemyNormalLemur>(stage, "NormalLemur", 100);

        // The brave lemur is a "Lemur" child at local x 0 under a parent at 109; both parent and
        // child are tagged Enemy.
        GameObject braveParent = At(Obj("BraveLemur", stage, "Enemy"), 109, 0);
        EnemyBraveLemur brave = Lemur<EnemyBraveLemur>(braveParent, "Lemur", 0);
        brave.StonePrefab = Stone();
        brave.StoneOffsetX = -0.5f;
        brave.StoneOffsetY = 1;
        brave.IsTracing = true;
        brave.gameObject.AddComponent<EnemyBraveLemurPreAnim>();
        // In the 6 s clip each flag goes off at the moment the next comes on: Climb 0 to 1.5,
        // IsSwing 1.5 to 3, IsSwingThrow 3 to 4, IsJumpUp 4 to 5, IsJumpDown 5 to 6, and IsLand
        // from 6.
        Anim(brave.gameObject, "BraveLemurIn").Clip("BraveLemurIn", 6)
            .Sets(0, "EnemyBraveLemurPreAnim", "Climb", true)
            .Sets(1.5f, "EnemyBraveLemurPreAnim", "Climb", false).Sets(1.5f, "EnemyBraveLemurPreAnim", "IsSwing", true)
            .Sets(3, "EnemyBraveLemurPreAnim", "IsSwing", false).Sets(3, "EnemyBraveLemurPreAnim", "IsSwingThrow", true)
            .Sets(4, "EnemyBraveLemurPreAnim", "IsSwingThrow", false).Sets(4, "EnemyBraveLemurPreAnim", "IsJumpUp", true)
            .Sets(5, "EnemyBraveLemurPreAnim", "IsJumpUp", false).Sets(5, "EnemyBraveLemurPreAnim", "IsJumpDown", true)
            .Sets(6, "EnemyBraveLemurPreAnim", "IsJumpDown", false).Sets(6, "EnemyBraveLemurPreAnim", "IsLand", true);

        // Here the parent at 118 is untagged; only the Lemur child is tagged Enemy.
        EnemyFlyLemur fly = Lemur<EnemyFlyLemur>(At(Obj("FlyLemur", stage), 118, 0), "Lemur", 0);
        fly.AnimationIsLanded = true;
        fly.AnimeName = "FlyLemurStand";
        Anim(fly.gameObject).Clip("FlyLemurStand", 1, true);

        EnemyFlyLemur glide = Lemur<EnemyFlyLemur>(At(Obj("GlideLemur", stage), 127, 0), "Lemur", 0);
        glide.IsTypeLand = false;
        glide.CheckCulling = true;
        glide.IsFlyUp = false;
        glide.AnimeName = "FlyLemurGlideIn";
        // IsFlyUp starts false and is true from 0 to 1.5 and 3 to 4.5 s; AnimationIsLanded turns
        // true at 6 s.
        Anim(glide.gameObject).Clip("FlyLemurGlideIn", 6)
            .Sets(0, "EnemyFlyLemur", "IsFlyUp", true).Sets(1.5f, "EnemyFlyLemur", "IsFlyUp", false)
            .Sets(3, "EnemyFlyLemur", "IsFlyUp", true).Sets(4.5f, "EnemyFlyLemur", "IsFlyUp", false)
            .Sets(6, "EnemyFlyLemur", "AnimationIsLanded", true);

        EnemySlyLemur sly = Lemur<EnemySlyLemur>(stage, "SlyLemur", 136);
        sly.ThrowForceX = -150;
        // The banana is thrown with a backward x force of -150 and an upward force of 300.
        sly.ThrowForceY = 300;
        sly._bananaPrefab = ThrownBanana();

        Lemur<EnemyStupidLemur>(stage, "StupidLemur", 145);
    }

    /// <summary>
    /// A lemur standing on the ground: tagged Enemy, its box and body, and a skeleton child with
    /// its mesh.
    /// </summary>
    static T Lemur<T>(GameObject parent, string name, float x) where T : EnemyBase
    {
        // Each lemur gets a 1 by 1 solid box and a body with gravity 0, so it stays where it is
        // placed.
        GameObject lemur = At(Obj(name, parent, "Enemy"), x, 0.5f);
        Box(lemur, 1, 1);
        lemur.AddComponent<Rigidbody2D>().gravityScale = 0;
        GameObject anime = Obj("Anime", lemur);
        // The skeleton and its mesh renderer sit on an Anime child, not on the lemur itself.
        anime.AddComponent<MeshRenderer>();
        anime.AddComponent<SkeletonAnimation>();
        return lemur.AddComponent<T>();
    }

    static GameObject Stone()
    {
        GameObject stone = Obj("Stone");
        stone.AddComponent<SpriteRenderer>().sprite = Sprite("Stone");
        stone.AddComponent<Rigidbody2D>();
        Box(stone, 0.4f, 0.4f);
        stone.AddComponent<StoneFlight>();
        // A 0.4 by 0.4 solid stone with its flight script, made into a prefab.
        return Prefab(stone);
    }

    static GameObject ThrownBanana()
    {
        GameObject banana = Obj("Banana");
        banana.AddComponent<SpriteRenderer>().sprite = Sprite("BananaFlight");
        banana.AddComponent<Rigidbody2D>();
        Box(banana, 0.4f, 0.4f);
        banana.AddComponent<AudioSource>();
        BananaFlight flight = banana.AddComponent<BananaFlight>();
        // The flight sprite is the one given to the renderer on the line before.
        flight.BananaFlightSprite = banana.GetComponent<SpriteRenderer>().sprite;
        flight.BananaGroundSprite = Sprite("BananaGround");
        flight.BananaDropClip = Clip("BananaDrop");
        return Prefab(banana);
    }

    // ------------------------------------------------------------------ Stage1, the tutorial

    /// <summary>
    /// Each tutorial step's finger animation, by step; empty where the step has none.
    /// </summary>
    static readonly string[] TutorialFingers =
    {
        "FingerTapJump", "FingerTapJump", "FingerTapJump", "FingerTapSpecial", "FingerTapBlue",
        "FingerHoldSpecial", "", "FingerTapYellow", "FingerTapSpecial", "FingerTapSpecial",
        "FingerTapPurple", "FingerTapSpecial", "FingerTapSpecial"
    };

    /// <summary>
    /// Shared by the step-2 trigger and the special item so the two match.
    /// </summary>
    public const string TutorialASP = "ASP_Tutorial";

    /// <summary>
    /// The tutorial: thirteen triggers along the ground, each showing its overlay under the HUD's
    /// Tutorial child; the one at step 2 teaches the special item floating behind it.
    /// </summary>
    static void Stage1()
    {
        Rig rig = StageRig();
        Ground(rig.Stage, "Ground", -20, 200);
        // A marker tagged Tutorial under the stage root.
        Obj("Tutorial", rig.Stage, "Tutorial");

        // The Tutorial container HUD created off; FindChild searches only direct children of the
        // HUD.
        GameObject container = rig.HUD.transform.FindChild("Tutorial").gameObject;
        // One slot per finger entry, thirteen in all; the index is the step's TutorialID.
        rig.HUD.TutorialOrder = new GameObject[TutorialFingers.Length];
        for (int i = 0; i < TutorialFingers.Length; i++)
        {
            // Each step overlay is full screen and starts off.
            GameObject step = Off(UI("Step" + i, container, 1280, 720));
            // Step 6 has an empty name, so it gets no Finger child.
            if (TutorialFingers[i] != "") Anim(UI("Finger", step)).Clip(TutorialFingers[i], 1, true);
            rig.HUD.TutorialOrder[i] = step;

            // Triggers stand at x 10 + 10 * i, from 10 to 130, all before the end point at 150.
            GameObject trigger = Piece(rig.Stage, "TutorialTrigger" + i, null, 10 + 10 * i, 1, 1, 20);
            // Step 2, at x 30, gets the special-item controller; it is assignable to tc, so it is
            // also a TutorialController.
            TutorialController tc = i == 2 ? trigger.AddComponent<ASPTutController>() : trigger.AddComponent<TutorialController>();
            tc.TutorialID = i;
            tc.FingerAnimation = TutorialFingers[i];
            if (i == 2) ((ASPTutController)tc).ASPID = TutorialASP;
        }
        // The item floats at (33, 3), just past the step-2 trigger.
        Eatable<ASPItem>(rig.Stage, "ASP", "ASP", 33, 3).ItemID = TutorialASP;
        EndPoint(rig.Stage, 150);
    }

    // ------------------------------------------------------------------ Stage3, the boss stage

    // Stage3, the boss stage: ground and platform sections looping ahead of the player, the boss
    // trigger, the boss with its rocks, and the fight screens handed to the HUD.

    static void Stage3()
    {
        Rig rig = StageRig();
        // The end point at x 1000 is far beyond the first sections, which are 50 and 40 wide.
        EndPoint(rig.Stage, 1000);
        // The boss trigger at x 20 is a tall 1 by 20 trigger.
        Piece(rig.Stage, "BossTrigger", "BossTrigger", 20, 1, 1, 20);

        BossControlCenter bcc = Obj("BossControlCenter", rig.Stage, "BossControlCenter").AddComponent<BossControlCenter>();
        bcc.CurrGroundObj = GroundSection(rig.Stage, "Ground", 50);
        // Each loop prefab is built with no parent, as a copy of the section the stage starts
        // with.
        bcc.LoopGroundObj = Prefab(GroundSection(null, "GroundLoop", 50));
        bcc.CurrPlatformObj = PlatformSection(rig.Stage, "Platforms", 40);
        bcc.LoopPlatformObj = Prefab(PlatformSection(null, "PlatformLoop", 40));
        // The boss control center also holds the boss, its close-up, the pattern duel and both
        // resolution screens.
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
        // Unlike Ground, the object stays at its left end of -20 and the edge is offset by half
        // the width, so a 50-wide section spans -20 to 30.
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
        // The ledge sits at the section's middle, 4 up: local (20, 4) for a width of 40; it is 6
        // by 0.5 and tagged PlayArea, while the section itself is untagged.
        Box(At(Obj("Ledge", section, "PlayArea"), width / 2, 4), 6, 0.5f);
        section.AddComponent<SectionData>().SectionWidth = width;
        return section;
    }

    static GameObject Boss(GameObject stage)
    {
        // The boss starts off at local (5, 1.5) under the stage root.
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
        hulk.StackHeight = 1;
        // per phase, indexed by HP - 1: the last boss heart first
        hulk.StackChance = new List<float> { 1, 1, 1 };
        // With HP 3 index 2 is read first: ShootChance 0, throw cooldown 2.5, min and max stones
        // both 3, and 2 attacks before a dash.
        hulk.ShootChance = new List<float> { 2, 1, 0 };
        hulk.ThrowAtkCooldown = new List<float> { 1.5f, 2, 2.5f };
        hulk.MinStoneThrew = new List<int> { 2, 2, 3 };
        hulk.MaxStoneThrew = new List<int> { 5, 4, 3 };
        hulk.AttacksBeforeDash = new List<int> { 3, 2, 2 };
        hulk.OutOfScreenAtkCooldown = new List<float> { 2.2f, 2.2f, 2.2f };
        hulk.AttacksOutOfScreen = new List<int> { 1, 1, 1 };
        hulk.NumStoneThrewOutOfScreen = new List<int> { 3, 3, 3 };
        hulk.ATBNormlResImgList = new List<Sprite>(Sprites("BossRes1", "BossRes2", "BossRes3"));
        hulk.CloseUpResDur = 1.5f;
        hulk.GroundY = 0.5f;
        hulk.LemurGroundY = 1.5f;
        // Every per-phase list above has three entries, one for each of these 3 HP.
        hulk.HP = 3;
        hulk.BeatenSprite1 = Sprite("BossBeaten1", 400, 200);
        hulk.BeatenSprite2 = Sprite("BossBeaten2", 400, 200);
        return boss;
    }

    static GameObject Rock()
    {
        GameObject rock = Obj("HulkRock", null, "HulkShooting");
        rock.AddComponent<AudioSource>();
        // The solid stack box and the trigger shoot circle both start disabled and are handed to
        // the flight script below.
        BoxCollider2D stack = Box(rock, 1, 1);
        stack.enabled = false;
        CircleCollider2D shoot = rock.AddComponent<CircleCollider2D>();
        shoot.isTrigger = true;
        shoot.enabled = false;
        Obj("Sprite", rock).AddComponent<SpriteRenderer>().sprite = Sprite("HulkRock");
        // The alert child starts off and loops its 0.5 s RockAlert clip.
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
        // Six figures: enemy ones use the Boss close-up clips and player ones the Monkeys clips;
        // all start off.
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
        // Each figure is half the 1280 screen wide, with in and out clips of 0.5 s and 0.25 s.
        GameObject figure = Off(UI(name, screen, 640, 720));
        figure.AddComponent<Image>().sprite = Sprite(name);
        Animator a = Anim(figure);
        a.Clip(who + "_CloseUp_in", 0.5f);
        a.Clip(who + "_CloseUp_out", 0.25f);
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
            // Four buttons, off, at x -300, -100, 100 and 300.
            GameObject btn = Off(At(UI("PatternBtn" + i, btns), -300 + 200 * (i - 1), 0));
            btn.AddComponent<Image>();
            Animator a = Anim(btn);
            a.Clip("PatternBtn_appear", 0.3f);
            a.Clip("PatternBtn_default", 0.5f);
            a.Clip("PatternBtn_correct", 0.27f);
            a.Clip("PatternBtn_wrong", 0.13f);
            PatternBtnScript pb = btn.AddComponent<PatternBtnScript>();
            // Each button gets its own four icon sprites.
            pb.PatternBtnIconSprs = Sprites("PatternBtnIcon0", "PatternBtnIcon1", "PatternBtnIcon2", "PatternBtnIcon3");
            pb.ShakeAnimeMedian = 3;
            pb.ShakeAnimeVariance = 1;
        }

        // The pattern bar sits 250 up, above the buttons.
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
        // Four glyph icons, matching the four sprites in each icon list.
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
        // A 500 x offset places the glyph to the right of its parent once placed; the Current
        // image is 80 and Await 60.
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
        // The explode particle script keeps it for 0.5 s.
        particle.AddComponent<PatternCorrectParticleScript>().ParticleDuration = 0.5f;
        return Prefab(particle);
    }

    static GameObject Resolution(string name, GameObject parent)
    {
        GameObject res = UI(name, parent, 1280, 720);
        // The result sprite starts off; the same builder serves the normal resolution prefab and
        // the final round's child.
        Off(UI("ResSpr", res, 400, 200)).AddComponent<Image>();
        Animator a = Anim(res);
        a.Clip("ATBResIn", 0.5f);
        a.Clip("ATBResOut", 0.5f);
        res.AddComponent<ATBNormalResolutionScript>().ResolutionStayDur = 1;
        return res;
    }

    static GameObject FinalRound()
    {
        // The final round starts off, as does its UI and its button.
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
        // The bar runs from x -200 to 200; power starts at 5 of a maximum of 10.
        script.MinBarX = -200;
        script.MaxBarX = 200;
        script.Button = button;
        script.ResObj = Resolution("Resolution", round);
        script.WinResImg = Sprite("FinalRoundWin", 500, 250);
        script.LoseResImg = Sprite("FinalRoundLose", 500, 250);
        script.BarMaxPow = 10;
        script.BarPow = 5;
        // Every 0.5 s the bar loses 1 power, and each gain adds 1.
        script.BarPowDeductionInterval = 0.5f;
        script.BarDeductPow = 1;
        script.BarGainPow = 1;
        return Prefab(round);
    }

    // ------------------------------------------------------------------ Endless

    // Endless mode: the stage rig and the control center that lays section scenes end to end; each
    // section scene is one root named like it, its content off until the section is placed.

    static readonly string[] EndlessSections = { "EndlessA", "EndlessB", "EndlessC", "EndlessD" };

    static void Endless()
    {
        Rig rig = StageRig();
        // Tagged EndlessControlCenter under the stage root, with the ground activator on the same
        // object.
        GameObject center = Obj("EndlessControlCenter", rig.Stage, "EndlessControlCenter");
        center.AddComponent<GroundObjActivator>();
        EndlessControlCenter ecc = center.AddComponent<EndlessControlCenter>();
        // Head and section lists hold scene names, registered by RegisterSections.
        ecc.HeadList = new[] { "EndlessHead" };
        ecc.SectionList = EndlessSections;
        // Three sections are generated at the start and two more each later patch.
        ecc.InitGenCount = 3;
        ecc.PatchGenCount = 2;
        ecc.DisposeTolerance = 10;
        ecc.MaxSpeedInc = 0.5f;
    }

    static void RegisterSections()
    {
        // The head section is 30 wide and empty.
        Engine.RegisterScene("EndlessHead", () => Section("EndlessHead", 30, false));
        foreach (string name in EndlessSections)
        {
            // A separate local for each pass gives each registered lambda its own name to build.
            string scene = name;
            Engine.RegisterScene(scene, () => Section(scene, 40, true));
        }
    }

    /// <summary>
    /// A section: ground over its width and, unless it is the head, two bananas and a lemur.
    /// </summary>
    static void Section(string name, float width, bool filled)
    {
        // The root carries the scene's name, and its section data gives the width used to lay
        // sections end to end.
        GameObject root = Obj(name);
        root.AddComponent<SectionData>().SectionWidth = width;
        // Ground from 0 to the width, centred at width / 2 and built off.
        Off(Ground(root, "Ground", 0, width));
        if (!filled) return;
        // Bananas at x 10 and 12 and a stupid lemur at 25, all inside the 40-wide section and all
        // off until it is placed.
        Off(Eatable<EatableItemBase>(root, "Banana1", "Banana", 10, 1).gameObject);
        Off(Eatable<EatableItemBase>(root, "Banana2", "Banana", 12, 1).gameObject);
        Off(Lemur<EnemyStupidLemur>(root, "Lemur", 25).gameObject);
    }
}
