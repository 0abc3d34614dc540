using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs, built in code with just the objects, names, tags and fields the
/// scripts look up. Clips and sprites are named placeholders; animator clips carry the lengths
/// and the fields their end sets that the animations would give.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Intro", Intro);
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Map", Map);
        Engine.RegisterScene("Stage1", Stage1);
        Engine.RegisterScene("Stage2", Stage2);
        Engine.RegisterScene("Stage3", Stage3);
        Engine.RegisterScene("Endless", Endless);
        RegisterSections();
    }

    static partial void RegisterSections();

    // ------------------------------------------------------------------ kit

    public static GameObject Obj(string name, GameObject parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// A UI object with a RectTransform of the given size.
    /// </summary>
    public static GameObject UI(string name, GameObject parent, float width = 100, float height = 100)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static AudioClip Clip(string name) { return new AudioClip(name); }

    public static Sprite Sprite(string name, float width = 100, float height = 100) { return new Sprite(name, width, height); }

    public static Text Label(string name, GameObject parent, string text = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Animator Anim(GameObject go, string defaultState = null)
    {
        Animator a = go.AddComponent<Animator>();
        a._defaultState = defaultState;
        return a;
    }

    public static GameObject Prefab(GameObject go) { return Engine.MakePrefab(go); }

    public static string Resource(string name) { return Path.Combine(AppContext.BaseDirectory, "Resources", name); }

    // ------------------------------------------------------------------ Intro

    /// <summary>
    /// The first scene: the control center, the constants and the switch screen, all kept across
    /// scenes, and the intro itself.
    /// </summary>
    static void Intro()
    {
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

        GameObject switchScreen = UI("SwitchScreen", null, 1280, 720);
        switchScreen.AddComponent<AudioSource>();
        Animator sa = Anim(switchScreen);
        sa.Clip("SwitchScreen_in", 0.6f);
        sa.Clip("SwitchScreen_stay", 1, true);
        sa.Clip("SwitchScreen_out", 0.6f);
        sa.Clip("BlackScreenIn", 0.5f);
        sa.Clip("BlackScreenOut", 0.5f);
        SwitchScreenScript ss = switchScreen.AddComponent<SwitchScreenScript>();
        ss.SlideClip = Clip("ScreenSlide");

        GameObject control = Obj("ControlCenter", null, "ControlCenter");
        control.AddComponent<AudioSource>();
        AudioManager am = control.AddComponent<AudioManager>();
        am.IntroBGM = Clip("IntroBGM");
        am.MainMenuBGM = Clip("MainMenuBGM");
        am.MapMenuBGM = Clip("MapBGM");
        am.PlaygroundBGM = Clip("PlaygroundBGM");
        am.BossFight = Clip("BossFightBGM");
        TransitionManager tm = control.AddComponent<TransitionManager>();
        tm.ItemDataXml = new TextAsset(File.ReadAllText(Resource("ItemData.xml")));
        tm.SwitchScreen = ss;
        control.AddComponent<Analytic>();

        GameObject intro = UI("Intro", null, 1280, 720);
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
        menu.AddComponent<MainMenuScript>().ScaleMag = 1.2f;

        GameObject background = UI("Background", null, 1280, 720);
        SkeletonAnimation logo = Obj("Logo", background).AddComponent<SkeletonAnimation>();
        background.AddComponent<MainMenuBGScript>()._logoAnime = logo;

        GameObject idle = UI("Monkeys", background);
        Animator ia = Anim(idle, "Idle");
        ia.Clip("Idle", 2, true).With(new StartAnimation { NextStateNames = new[] { "Idle_blink" }, PlayChance = 0.01f });
        ia.Clip("Idle_blink", 0.5f).Then("Idle");
    }
}
