/*
 * Checks that texts come from language files by key, both for a text component built at runtime
 * and for direct lookups. It also checks that the language follows either a ChangeLanguage call or
 * the UI culture set before Boot.
 */
using System.Globalization;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : GameTest
{
    static Text Localized(string key)
    {
        // The object stays inactive until its key is set, so activation happens with the key
        // already in place.
        GameObject go = new GameObject("Label", typeof(RectTransform), typeof(Text));
        go.SetActive(false);
        go.AddComponent<LocalizedText>().LocalizationKey = key;
        go.SetActive(true);
        return go.GetComponent<Text>();
    }

    [Fact]
    public void J23_TextsComeFromTheLanguageFilesAndTheLanguageCanBeChanged()
    {
        Boot();
        Assert.Equal("Reach the end", Localized("PreGame.StarReq_1").text);
        // The distance format is a format string, and the number is filled in with the en-US
        // culture set by GameTest.
        Assert.Equal("12.5 m", string.Format(LocalizationManager.GetInstance().GetString("Generic.DistanceFormat"), 12.5));

        LocalizationManager.GetInstance().ChangeLanguage("zh");
        Assert.Equal("到达终点", Localized("PreGame.StarReq_1").text);
        // A key found in no file shows as the key itself.
        Assert.Equal("No.Such.Key", Localized("No.Such.Key").text);
    }

    [Fact]
    public void TheSystemLanguageIsChosenAtStart()
    {
        // Set before Boot because the language is chosen at start. Item names follow the same
        // language.
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        Boot();
        Assert.Equal("到达终点", LocalizationManager.GetInstance().GetString("PreGame.StarReq_1"));
        Assert.Equal("盾牌", ItemData.GetInstance().GetItem(2).NameStr);
    }

}
