/*
 * Tests the map screen reached through ToMap: dragging the map, its glide and the clouds that
 * follow. It also covers the popups opened from the map, the dots that reveal the next area
 * button, the mode buttons, reset and the currency bar. Results are read from local positions,
 * texts, Animator state names, the TransitionManager state and logged lines, after waits long
 * enough for animations and transitions to finish.
 */
using System.Globalization;
using Handlers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    const string Pregame = "PopupLayer/PreGameUI(Clone)";
    const string Setting = "MapControlCenter/SettingUI(Clone)";

    static float MapX { get { return Find("MapCanvas/Map").transform.localPosition.x; } }
    static float CloudX { get { return Find("MapCanvas/Clouds").transform.localPosition.x; } }
    static string Text(string path) { return Get<Text>(path).text; }
    /// <summary>
    /// Returns the Animator's state name, which the popup and button tests compare.
    /// </summary>
    static string State(string path) { return Get<Animator>(path)._state; }

    [Fact]
    public void J3_ADragMovesTheMapThenItGlidesSlowingDownAndTheCloudsFollow()
    {
        ToMap();
        // From rest at 860, a drag of -40 puts the map at 820, and the drag's y of 30 is ignored.
        // The next frames move it -40 to 780, then -32 to 748, so the speed shrinks by a factor of
        // 0.8 per 0.0167 s frame.
        Run("drag MapCanvas/Map -40 30");
        Assert.Equal(820f, MapX, 3);
        Run("wait 0.0167");
        Assert.Equal(780f, MapX, 3);
        Run("wait 0.0167");
        Assert.Equal(748f, MapX, 3);
        Run("wait 2");
        // Within 2 s the glide has stopped between 600 and 640, and a further second changes
        // nothing.
        float rest = MapX;
        Assert.InRange(rest, 600f, 640f);
        Run("wait 1");
        Assert.Equal(rest, MapX);
        Assert.Equal(0f, Find("MapCanvas/Map").transform.localPosition.y);
        // The clouds sit at 360/860 of the map x. For example, a map at 860 puts them at 360.
        Assert.Equal(360f * rest / 860f, CloudX, 3);
    }

    [Fact]
    public void TheMapStaysWithinBothEdgesAndNeverMovesVertically()
    {
        ToMap();
        Assert.Equal(860f, MapX);
        // A rightward drag past the edge stays clamped at 860. A huge leftward drag clamps at
        // -860, and y stays 0.
        Run("drag MapCanvas/Map 300 0", "wait 1");
        Assert.Equal(860f, MapX);
        Assert.Equal(360f, CloudX, 3);
        Run("drag MapCanvas/Map -5000 -200", "wait 1");
        Assert.Equal(-860f, MapX);
        Assert.Equal(-360f, CloudX, 3);
        Assert.Equal(0f, Find("MapCanvas/Map").transform.localPosition.y);
    }

    [Fact]
    public void J4_AnAreaButtonOpensThePregamePopupWhoseStepsSlideAndStartGoesToTheStage()
    {
        // Only the formatting culture changes here. The UI culture is still en-US, so the popup
        // texts stay English.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        ToMap();
        Run("tap MapCanvas/Map/AreaBtns/AreaBtn1 OnBtnPressed", "wait 0.1");
        Assert.Equal("Ready to run?", Text(Pregame + "/UI/TitleText"));
        Assert.Equal("Keep 3 hearts", Text(Pregame + "/UI/StarReq2"));
        Assert.True(Find(Pregame + "/UI/StarReq1/Tick").activeSelf);
        Assert.False(Find(Pregame + "/UI/StarReq2/Tick").activeSelf);
        Assert.Equal(new Vector3(120, 4.5f, 0), Find(Pregame + "/UI/StarReq2/HeartIcon").transform.localPosition);
        Assert.Equal(new Vector3(160, 4, 0), Find(Pregame + "/UI/StarReq3/ASPIcon").transform.localPosition);

        // The step buttons switch the Animator between the two slide states. Close plays the exit
        // state, and the popup is gone 0.5 s later.
        Run("tap " + Pregame + " Step2BtnPressed");
        Assert.Equal("PreGameUISlide", State(Pregame + "/UI"));
        Run("tap " + Pregame + " Step1BtnPressed");
        Assert.Equal("PreGameUISlide2", State(Pregame + "/UI"));
        Run("tap " + Pregame + " CloseBtnClicked");
        Assert.Equal("PreGameUIExit", State(Pregame + "/UI"));
        Run("wait 0.5");
        Assert.Null(Find(Pregame));

        // Start closes the popup, sets the Game state and loads Stage1.
        Run("tap MapCanvas/Map/AreaBtns/AreaBtn1 OnBtnPressed", "wait 0.1", "tap " + Pregame + " StartBtnPressed", "wait 0.8");
        Assert.Null(Find(Pregame));
        Assert.Equal(GameStates.Game, Get<TransitionManager>("ControlCenter").State);
        Assert.True(Printed("scene: load Stage1"));
    }

    [Fact]
    public void OnlyOnePopupIsOpenAtATimeAndStatisticsReplacesIt()
    {
        ToMap();
        // After five opens in a row, PopupLayer holds one child, and no settings popup is left
        // under MapControlCenter. Opening statistics then replaces the pregame popup.
        Run("tap MapCanvas/Map/AreaBtns/AreaBtn1 OnBtnPressed", "tap MapControlCenter SettingBtnPressed",
            "tap MapControlCenter InventoryBtnPressed", "tap MapControlCenter ShopBtnPressed",
            "tap MapCanvas/Map/AreaBtns/AreaBtn1 OnBtnPressed", "wait 0.1");
        Assert.Equal(1, Find("PopupLayer").transform.childCount);
        Assert.Null(Find(Setting));
        Run("tap MapControlCenter AchievementBtnPressed", "wait 0.1");
        Assert.Null(Find(Pregame));
        Assert.Equal(1, Find("PopupLayer").transform.childCount);
    }

    [Fact]
    public void J5_SettingsTogglesSoundOpensTheLinksClosesAndExitsToTheMenu()
    {
        ToMap();
        // Sound off sets the listener volume to 0 and swaps the two sound buttons. A second click
        // restores volume 1.
        Run("tap MapControlCenter SettingBtnPressed", "wait 0.1", "tap " + Setting + " SoundBtnClicked");
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Find(Setting + "/UI/SoundBtnOff").activeSelf);
        Assert.False(Find(Setting + "/UI/SoundBtn").activeSelf);
        Run("tap " + Setting + " SoundBtnClicked");
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(Find(Setting + "/UI/SoundBtn").activeSelf);

        // Each link button logs its URL.
        Run("tap " + Setting + " VisitFBBtnClicked", "tap " + Setting + " VisitWPClicked");
        Assert.True(Printed("url: https://www.facebook.com/monkeyband"));
        Assert.True(Printed("url: https://monkeyband.example.com"));
        Run("tap " + Setting + " CloseBtnClicked", "wait 0.5");
        Assert.Null(Find(Setting));

        // Exit plays its transition and returns to the Menu state with MainMenu present.
        Run("tap MapControlCenter SettingBtnPressed", "wait 0.1", "tap " + Setting + " ExitGameClicked", "wait 0.8");
        Assert.Equal(GameStates.Menu, Get<TransitionManager>("ControlCenter").State);
        Assert.NotNull(Find("MainMenu"));
    }

    [Fact]
    public void ResetGameRestoresTheStartingValuesAndSaves()
    {
        ToMap();
        PlayerData pd = PlayerData.GetInstance();
        pd.AddBanana(12);
        pd.AddDiamond(3);
        pd.ObtainASP("asp-1");
        pd.addInventory(2, 3);
        pd.EndlessRecord = 99;
        // Reset updates the currency bar at once, before any reload.
        Run("tap MapControlCenter SettingBtnPressed", "wait 0.1", "tap " + Setting + " ResetGameBtnClicked");
        Assert.Equal("0", Text("CurrencyBar/BananaText"));

        // Restart clears the singletons, so the values that Load reads can only come from the save
        // folder. Each counter must be zero and IsFirstStarted true.
        Restart();
        Boot();
        pd = PlayerData.GetInstance();
        pd.Load();
        Assert.Equal(0, pd.GetBanana() + pd.GetDiamond() + pd.GetASPCount() + pd.getInventoryCount(2));
        Assert.Equal(0f, pd.EndlessRecord);
        Assert.True(pd.IsFirstStarted);
    }

    [Fact]
    public void J6_TheInventoryListsTheItemTableInOrderWithOwnedCounts()
    {
        ToMap();
        // Adding 2 of item 3 shows as the second box's count, so item 3 is the second row.
        PlayerData.GetInstance().addInventory(3, 2);
        Run("tap MapControlCenter InventoryBtnPressed", "wait 0.1");
        Transform container = Find("PopupLayer/InventoryUI(Clone)/UI/Scroll/Container").transform;
        string[] names = { "Shield", "Heart", "Magnet", "Golden Banana" };
        Assert.Equal(names.Length, container.childCount);
        for (int i = 0; i < names.Length; i++)
        {
            Transform box = container.GetChild(i);
            Assert.Equal(names[i], box.Find("NameText").GetComponent<Text>().text);
            // Boxes start at y=160 and step down 80 each: 160, 80, 0, -80. With four boxes that
            // gives the container a height of 320.
            Assert.Equal(160f - 80 * i, box.localPosition.y);
            Assert.Equal("<size=15>x</size>" + (i == 1 ? 2 : 0), box.Find("CountText").GetComponent<Text>().text);
        }
        Assert.Equal("One more heart", container.GetChild(1).Find("DescText").GetComponent<Text>().text);
        Assert.Equal(320f, ((RectTransform)container).sizeDelta.y);
    }

    [Fact]
    public void J7_EachShopTabShowsAlone()
    {
        ToMap();
        Run("tap MapControlCenter ShopBtnPressed", "wait 0.1");
        string ui = "PopupLayer/ShopUI(Clone)/UI/Tab";
        // Each tab click, in the order 2, 3, 1, leaves only that tab active.
        foreach (int tab in new[] { 2, 3, 1 })
        {
            Run("tap PopupLayer/ShopUI(Clone) Tab" + tab + "Clicked");
            for (int i = 1; i <= 3; i++) Assert.Equal(i == tab, Find(ui + i).activeSelf);
        }
    }

    [Fact]
    public void J8_TheAchievementButtonOpensTheStatisticsPopupWhichCloses()
    {
        ToMap();
        Run("tap MapControlCenter AchievementBtnPressed", "wait 0.1");
        // The achievement button's Animator plays its press state.
        Assert.Equal("AchivementBtn_press", State("MapControlCenter/AchievementBtn"));
        Assert.Equal("Statistics", Text("PopupLayer/GameStatisticUI(Clone)/UI/TitleText"));
        Run("tap PopupLayer/GameStatisticUI(Clone) CloseBtnClicked", "wait 0.5");
        Assert.Equal(0, Find("PopupLayer").transform.childCount);
    }

    [Fact]
    public void J9_TheDotsFadeInOneAfterAnotherThenTheNextAreaButtonAppears()
    {
        ToMap();
        string dots = "MapCanvas/Map/AreaLinks/Dots1_2/Dot";
        // After 1.5 s dot 1 is opaque, dot 2 part-way and dot 3 still clear, and area button 2 is
        // hidden. ToStage waits 4.1 s per stage for this reveal.
        Run("tap MapControlCenter NextStagePressed", "wait 1.5");
        Assert.Equal(1f, Get<Image>(dots + 1).color.a);
        Assert.InRange(Get<Image>(dots + 2).color.a, 0.2f, 0.8f);
        Assert.Equal(0f, Get<Image>(dots + 3).color.a);
        Assert.False(Find("MapCanvas/Map/AreaBtns/AreaBtn2").activeSelf);

        // 3 s later dot 4 is opaque and button 2 shows, while button 3 stays hidden. Button 2 now
        // opens a pregame popup.
        Run("wait 3");
        Assert.Equal(1f, Get<Image>(dots + 4).color.a);
        Assert.True(Find("MapCanvas/Map/AreaBtns/AreaBtn2").activeSelf);
        Assert.False(Find("MapCanvas/Map/AreaBtns/AreaBtn3").activeSelf);
        Run("tap MapCanvas/Map/AreaBtns/AreaBtn2 OnBtnPressed", "wait 0.1");
        Assert.NotNull(Find(Pregame));
    }

    [Fact]
    public void J10_TheModeButtonsSwitchTheModeCanvasAndEndlessModeStarts()
    {
        ToMap();
        string btns = "MapControlCenter/ModeCanvas/BtnContainer/";
        // Each mode button hides itself and shows the other, and the ModeCanvas Animator changes
        // state to match.
        Assert.False(Find(btns + "AdventureModeBtn").activeSelf);
        Run("tap MapControlCenter EndlessModeBtnPressed", "wait 0.6");
        Assert.Equal("EndlessModeIn", State("MapControlCenter/ModeCanvas"));
        Assert.True(Find(btns + "AdventureModeBtn").activeSelf);
        Assert.False(Find(btns + "EndlessModeBtn").activeSelf);
        Run("tap MapControlCenter AdventureModeBtnPressed", "wait 0.6");
        Assert.Equal("AdventureModeIn", State("MapControlCenter/ModeCanvas"));
        Assert.True(Find(btns + "EndlessModeBtn").activeSelf);

        // Starting endless mode sets the EndlessMode state and loads the Endless scene.
        Run("tap MapControlCenter StartEndlessMode", "wait 0.7");
        Assert.Equal(GameStates.EndlessMode, Get<TransitionManager>("ControlCenter").State);
        Assert.True(Printed("scene: load Endless"));
    }

    [Fact]
    public void J11_TheCurrencyBarShowsThePlayerDataAndRefreshesOnSave()
    {
        // Restart clears the singletons in between, so the 25 bananas and the item shown after
        // ToMap must come from the save written during the first boot.
        Boot();
        PlayerData pd = PlayerData.GetInstance();
        pd.IsFirstStarted = false;
        pd.AddBanana(25);
        pd.ObtainASP("asp-1");
        Restart();
        ToMap();
        Assert.Equal("25", Text("CurrencyBar/BananaText"));
        Assert.Equal("1", Text("CurrencyBar/ASPText"));
        Assert.Equal("0", Text("CurrencyBar/DiamondText"));
        // Adding diamonds refreshes the bar text with no other command in between.
        PlayerData.GetInstance().AddDiamond(4);
        Assert.Equal("4", Text("CurrencyBar/DiamondText"));
    }
}
