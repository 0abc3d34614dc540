using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // ------------------------------------------------------------------ Map

    /// <summary>
    /// The map: the scrolling map with its area buttons and dot paths, the clouds, the map
    /// buttons with the mode switch, the popup layer, the currency bar and the popup prefabs.
    /// </summary>
    static void Map()
    {
        GameObject canvas = UI("MapCanvas", null, 1280, 720);
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        GameObject map = UI("Map", canvas, 3000, 720);
        GameObject clouds = UI("Clouds", canvas, 2000, 720);
        clouds.AddComponent<MoveCloud>();
        MoveMap mm = map.AddComponent<MoveMap>();
        mm.TraceDiminish = 0.8f;
        mm.TraceTolerance = 0.5f;
        mm.CloudObj = clouds;
        mm.ParentCanvas = canvas;

        GameObject links = UI("AreaLinks", map, 3000, 720);
        GameObject buttons = UI("AreaBtns", map, 3000, 720);
        float[] x = { -1100, -300, 600 };
        for (int i = 1; i <= 3; i++)
        {
            GameObject btn = At(UI("AreaBtn" + i, buttons), x[i - 1], 0);
            btn.tag = "AreaBtn";
            btn.AddComponent<MapBtnScript>().StageId = i;
            if (i == 1) continue;
            Off(btn);
            GameObject dots = Off(At(UI("Dots" + (i - 1) + "_" + i, links, 800, 50), x[i - 1] - 400, 0));
            for (int d = 1; d <= 4; d++) At(UI("Dot" + d, dots, 20, 20), d * 160 - 400, 0).AddComponent<Image>();
            dots.AddComponent<DotAnimation>();
        }

        GameObject control = UI("MapControlCenter", null, 1280, 720);
        Btn("SettingBtn", control, "SettingBtn_press");
        Btn("AchievementBtn", control, "AchivementBtn_press");
        Btn("InventoryBtn", control, "InventoryBtn_press");
        Btn("ShopBtn", control, "ShopBtn_Press");
        GameObject mode = UI("ModeCanvas", control);
        GameObject modeBtns = UI("BtnContainer", mode);
        Btn("EndlessModeBtn", modeBtns, "EndlessModeBtn_press");
        Btn("AdventureModeBtn", modeBtns, "AdventureModeBtn_press");
        Animator ma = Anim(mode);
        ma.Clip("EndlessModeIn", 0.5f).Activates(0.5f, "BtnContainer/EndlessModeBtn", false).Activates(0.5f, "BtnContainer/AdventureModeBtn", true);
        ma.Clip("AdventureModeIn", 0.5f).Activates(0.5f, "BtnContainer/AdventureModeBtn", false).Activates(0.5f, "BtnContainer/EndlessModeBtn", true);
        control.AddComponent<MapUI>();
        MapControlCenter mcc = control.AddComponent<MapControlCenter>();
        mcc.PopupLayer = UI("PopupLayer", null, 1280, 720);
        mcc.DotContainerFormat = "Dots{0}_{1}";
        mcc.AreaBtnFormat = "AreaBtn{0}";
        mcc.AreaLinkObj = links;
        mcc.AreaBtnObj = buttons;
        mcc.PreGameUI = PreGameUI();
        mcc.SettingUI = SettingUI();
        mcc.InventoryUI = InventoryUI();
        mcc.ShopUI = ShopUI();
        mcc.GameStatisticUI = Prefab(PopupRoot<GameStatistic>("GameStatisticUI", "Statistic.Title"));

        GameObject bar = UI("CurrencyBar", null, 600, 60);
        CurrencyBar cb = bar.AddComponent<CurrencyBar>();
        cb.BananaText = Label("BananaText", bar);
        cb.ASPText = Label("ASPText", bar);
        cb.DiamondText = Label("DiamondText", bar);
    }

    static GameObject Btn(string name, GameObject parent, string pressClip)
    {
        GameObject btn = UI(name, parent);
        Anim(btn).Clip(pressClip, 0.2f);
        return btn;
    }

    static Text Localized(string name, GameObject parent, string key)
    {
        Text t = Label(name, parent);
        LocalizedText lt = t.gameObject.AddComponent<LocalizedText>();
        lt.LocalizationKey = key;
        lt.TextSize = 30;
        return t;
    }

    /// <summary>
    /// A popup: the modal, the UI with its title and its drop and exit clips, the close button.
    /// </summary>
    static GameObject PopupRoot<T>(string name, string titleKey) where T : Popup
    {
        GameObject root = UI(name, null, 1280, 720);
        T p = root.AddComponent<T>();
        p.Modal = UI("Modal", root, 1280, 720);
        p.UI = UI("UI", root, 800, 600);
        Animator a = Anim(p.UI, name + "Drop");
        a.Clip(name + "Drop", 0.5f);
        a.Clip(name + "Exit", 0.3f);
        p.ExitAnime = name + "Exit";
        p.ExitDuration = 0.3f;
        p.CloseBtn = UI("CloseBtn", p.UI);
        Localized("TitleText", p.UI, titleKey);
        return root;
    }

    static GameObject PreGameUI()
    {
        GameObject root = PopupRoot<PregameUIScript>("PreGameUI", "PreGame.Title_1");
        PregameUIScript p = root.GetComponent<PregameUIScript>();
        Animator a = p.UI.GetComponent<Animator>();
        a.Clip("PreGameUISlide", 0.4f);
        a.Clip("PreGameUISlide2", 0.4f);
        a.Clip("PreGameUIExit2", 0.3f);
        p.ExitAnime2 = "PreGameUIExit2";
        p.TitleText = p.UI.transform.Find("TitleText").gameObject;
        p.LocalizedTitle1 = "PreGame.Title_1";
        p.LocalizedTitle2 = "PreGame.Title_2";
        p.CompletedColor = new Color(1, 0.8f, 0);
        p.IncompletedColor = new Color(0.5f, 0.5f, 0.5f);
        p.StarReq1 = StarReq("StarReq1", p.UI, null);
        p.StarReq2 = StarReq("StarReq2", p.UI, "HeartIcon");
        p.StarReq3 = StarReq("StarReq3", p.UI, "ASPIcon");
        return Prefab(root);
    }

    static GameObject StarReq(string name, GameObject parent, string icon)
    {
        GameObject req = Label(name, parent).gameObject;
        UI("Dot", req, 20, 20).AddComponent<Image>();
        UI("Tick", req, 20, 20).AddComponent<Image>();
        if (icon != null) UI(icon, req, 30, 30).AddComponent<Image>();
        return req;
    }

    static GameObject SettingUI()
    {
        GameObject root = PopupRoot<SettingUIScript>("SettingUI", "Setting.Title");
        SettingUIScript s = root.GetComponent<SettingUIScript>();
        s.SoundBtn = UI("SoundBtn", s.UI);
        s.SoundBtnOff = UI("SoundBtnOff", s.UI);
        return Prefab(root);
    }

    static GameObject InventoryUI()
    {
        GameObject root = PopupRoot<InventoryMenuScript>("InventoryUI", "Inventory.Title");
        InventoryMenuScript inv = root.GetComponent<InventoryMenuScript>();
        inv.InventoryContainerObj = UI("Container", UI("Scroll", inv.UI, 500, 400), 100, 0);
        inv.StartY = 200;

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
        Off(UI("Tab2", ui, 700, 450));
        Off(UI("Tab3", ui, 700, 450));
        return Prefab(root);
    }
}
