/*
 * Each test builds the SystemMaster and then texts carrying scrLocalizedText or
 * scrMiscTextChanger, and reads the strings they show after a couple of frames. The language is
 * changed the way the options menu changes it, by setting the IntOption's Value and then calling
 * Apply, and then the texts and reload events are checked.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
    /// <summary>
    /// Tests expect this string for a key the loaded table does not have.
    /// </summary>
    const string Placeholder = "!!What's my line?!!";

    /// <summary>Starts the SystemMaster, then a screen with a text localized by its key.</summary>
    static TextMeshProUGUI StartWithText(string key)
    {
        // The SystemMaster is built first, so the Canvas the label is found under already exists.
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        TextMeshProUGUI text = null;
        EngineHost.Build(() =>
        {
            text = Example.Scenes.UI(Object.FindObjectOfType<Canvas>().gameObject, "Label").AddComponent<TextMeshProUGUI>();
            // The text starts out as the key, and after the frames below it holds that key's line.
            text.text = key;
            text.gameObject.AddComponent<scrLocalizedText>();
        });
        // Two frames let the new components start and replace the text.
        EngineHost.Frames(2);
        return text;
    }

    /// <summary>Sets the Language option as the options menu does: change its value, then apply it.</summary>
    static void ChooseLanguage(Language language)
    {
        var option = (IntOption)GameOptions.GetOption("Language");
        option.Value = (int)language;
        option.Apply();
    }

    [Fact]
    public void TheLanguageOptionSwitchesTheTextsToJapanese()
    {
        var text = StartWithText("option_on");
        Assert.Equal("On", text.text);
        // A second manager wakes and is destroyed; it leaves nothing listening.
        Object.Instantiate(LocalizationManager.instance.gameObject);
        EngineHost.Frames(2);
        int reloads = 0;
        // The listener is added after the duplicate manager has been destroyed, so a count of one
        // shows that only the surviving manager reloads.
        LocalizationManager.OnLanguageReloaded.AddListener(() => reloads++);

        ChooseLanguage(Language.Japanese);
        // One frame after Apply, the reload has happened and the label shows the Japanese line.
        EngineHost.Frames(1);

        Assert.Equal(1, reloads);
        Assert.Equal("オン", text.text);
        Assert.Equal(Placeholder, LocalizationManager.instance.GetLocalizedValue("no_such_line"));
        AssertNoErrors();
    }

    [Fact]
    public void AnUnknownKeyKeepsTheLocalizedTextAndShowsThePlaceholderInMiscTexts()
    {
        var label = StartWithText("Made up label");
        TextMeshProUGUI title = null, missing = null;
        TextMeshPro sign = null;
        EngineHost.Build(() =>
        {
            title = Example.Scenes.UI(null, "Title").AddComponent<TextMeshProUGUI>();
            title.gameObject.AddComponent<scrMiscTextChanger>().key = "Level1";
            missing = Example.Scenes.UI(null, "Missing").AddComponent<TextMeshProUGUI>();
            missing.gameObject.AddComponent<scrMiscTextChanger>().key = "no_such_line";
            sign = new GameObject("Sign").AddComponent<TextMeshPro>();
            var changer = sign.gameObject.AddComponent<scrMiscTextChanger>();
            // isUI false marks a world-space TextMeshPro rather than a UI text.
            changer.isUI = false;
            changer.key = "Level2";
        });
        EngineHost.Frames(2);

        // An unknown key leaves a scrLocalizedText label as it was, while a scrMiscTextChanger
        // shows the placeholder.
        Assert.Equal("Made up label", label.text);
        Assert.Equal("Level 1", title.text);
        Assert.Equal(Placeholder, missing.text);
        Assert.Equal("Level 2", sign.text);
        AssertNoErrors();
    }

    [Fact]
    public void TheFirstStartTakesTheLanguageFromSteam()
    {
        // A Japanese choice from an earlier run: on this run's first start Steam's "english" wins.
        ChooseLanguage(Language.Japanese);
        var text = StartWithText("option_on");

        // The stored value is set back to 0, which the next assertion shows is English.
        Assert.Equal(0, ((IntOption)GameOptions.GetOption("Language")).Value);
        Assert.Equal(Language.English, GameOptions.Language);
        Assert.Equal("On", text.text);
        AssertNoErrors();
    }
}
