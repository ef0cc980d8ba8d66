/*
 * Checks the options from the menu rows through to the file and back. Menu tests use MenuTests
 * helpers, imported statically, to open the options and a tab, focus a row and step, slide, tap or
 * answer Back, then read the option, its row's text and the place it lands, such as Screen,
 * QualitySettings, the mixer, the camera or the input bindings. File tests write Settings.json
 * under DataPath and call GameOptions.Load, then read the static options. Because GameOptions is
 * static, tests also set values directly, and one calls its private Initialize by reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;
using static MenuTests;

/// <summary>
/// The options as the options menu shows them: rows that step and slide them, Back that asks to
/// apply them and writes Settings.json, the file read back at start, the reset of a tab's group,
/// and where the values go (the mixer, the camera, the player's look, the screen).
/// </summary>
public class SettingsTests : GameTest
{
    string SettingsPath => Path.Combine(DataPath, "Settings.json");

    /// <summary>
    /// Parsed as raw JSON so the checks see the stored types, such as VSync as an integer.
    /// </summary>
    JsonElement SavedSettings() => JsonDocument.Parse(File.ReadAllText(SettingsPath)).RootElement;

    static T Option<T>(string name) where T : IOption => (T)GameOptions.GetOption(name);

    [Fact]
    public void RowsEditTheOptionsAndBackAppliesThemIntoSettingsJson()
    {
        StartWithPauseMenu();
        var options = OpenOptions();

        var graphics = OpenTab(options.GraphicsButton, options.GraphicsMenu);
        var vsync = Row<ListOptionContainer>(graphics, "VSync");
        // SelectByMoving brings focus down to the row; stepping VSync left from its default lands
        // on Off.
        SelectByMoving(vsync, MoveDirection.Down);
        Step(vsync, MoveDirection.Left);
        Assert.Equal("Off", vsync.OptionText.text);
        Tap("<Keyboard>/escape");
        Assert.Same(options, MenuHelpers.GetActiveMenu());

        var gameplay = OpenTab(options.GameplayButton, options.GameplayMenu);
        var fov = Row<SliderOptionContainer>(gameplay, "CameraFov");
        SelectByMoving(fov, MoveDirection.Down);
        // Each Right on the focused slider adds 1 to CameraFov, so the default 70 becomes 71 and
        // then 72.
        Move(MoveDirection.Right);
        Move(MoveDirection.Right);
        Assert.Equal("72", fov.SliderText.text);
        Tap("<Keyboard>/escape");

        // Answering OK applies the options and writes Settings.json before the main menu comes
        // back.
        BackAndAnswer(options, ok: true, () => MenuHelpers.GetActiveMenu() == MainMenu.Instance, "the way back to the main menu");

        var saved = SavedSettings();
        Assert.Equal(0, saved.GetProperty("VSync").GetInt32());
        Assert.Equal(72, saved.GetProperty("CameraFov").GetInt32());
        // The applied values have reached QualitySettings and the player camera, and no option is
        // left dirty.
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(72f, PlayerCamera.instance.GetComponent<Camera>().fieldOfView);
        Assert.False(GameOptions.HasDirtyOption());
        AssertNoErrors();
    }

    [Fact]
    public void AListRowWithoutItsNextArrowStillStepsBack()
    {
        var pause = StartMenusOnly();
        // The true argument also finds inactive rows, so the resolution row loses its next arrow
        // before the menus open.
        var resolution = pause.GetComponentsInChildren<ListOptionContainer>(true).Single(r => r.OptionName == GameOptions.ResolutionOptionName);
        Object.DestroyImmediate(resolution.NextButton.gameObject);
        resolution.NextButton = null;
        var options = OpenOptions();
        OpenTab(options.GraphicsButton, options.GraphicsMenu);
        // Opening the graphics tab puts focus on the resolution row first.
        Assert.Same(resolution.gameObject, Selected);

        Step(resolution, MoveDirection.Left);
        // With no next arrow, Right leaves the row at 1600x900 without an error, and stepping left
        // still works afterwards.
        Move(MoveDirection.Right);
        Assert.Equal("1600x900", resolution.OptionText.text);
        Step(resolution, MoveDirection.Left);
        AssertNoErrors();
    }

    [Fact]
    public void ASettingsFileWithAKeyMissingAndOneOfTheWrongTypeLoadsTheRestAndDefaultsThose()
    {
        // Resolution, VSync, CameraFov and CameraSensitivity are valid; MasterVolume is a string
        // and MusicVolume is absent.
        File.WriteAllText(SettingsPath, "{\"Resolution\":[1280,720],\"VSync\":0,\"MasterVolume\":\"loud\",\"CameraFov\":85,\"CameraSensitivity\":1.5}");
        NewRun();

        // Load returns true even though two keys fail: those two fall back to their defaults, and
        // the rest reach Screen, QualitySettings and GameOptions.
        Assert.True(GameOptions.Load());

        Assert.Equal((1280, 720), Option<ResolutionOption>("Resolution").Value);
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(85f, GameOptions.CameraFOV);
        Assert.Equal(1.5f, GameOptions.CameraSensitivity);
        // "loud" is no number and MusicVolume is missing: both take their defaults.
        Assert.Equal(0.5f, Option<DecimalOption>("MasterVolume").Value);
        Assert.Equal(0.5f, GameOptions.MasterVolume);
        Assert.Equal(1f, Option<DecimalOption>("MusicVolume").Value);
        // Values loaded from the file leave no option dirty.
        Assert.False(GameOptions.HasDirtyOption());
        AssertNoErrors();
    }

    [Fact]
    public void OnLoadAValueOutsideItsRangeIsClampedOneNotAllowedKeepsTheOptionAndOneOfTheWrongTypeResetsIt()
    {
        // VSync and MasterVolume are set away from where the file puts them, so it shows which
        // values Load keeps and which it resets.
        Option<IntOption>("VSync").Value = 0;
        Option<DecimalOption>("MasterVolume").Value = 0.9f;
        File.WriteAllText(SettingsPath, "{\"CameraFov\":200,\"MaxFramerate\":10,\"VSync\":5,\"Resolution\":[1000,500],\"MasterVolume\":true}");

        Assert.True(GameOptions.Load());

        // CameraFov 200 is clamped to its top of 90; MaxFramerate 10 ends at 60.
        Assert.Equal(90, Option<IntOption>("CameraFov").Value);
        Assert.Equal(60, Option<IntOption>("MaxFramerate").Value);
        // VSync 5 and a 1000x500 resolution are not offered, so VSync keeps 0 and the resolution
        // keeps 1920x1080.
        Assert.Equal(0, Option<IntOption>("VSync").Value);
        Assert.Equal((1920, 1080), Option<ResolutionOption>("Resolution").Value);
        // true is the wrong type for MasterVolume, so it resets to its default 0.5 and not to the
        // 0.9 set above.
        Assert.Equal(0.5f, Option<DecimalOption>("MasterVolume").Value);

        File.WriteAllText(SettingsPath, "[70, 1]");
        // A top-level array is not a settings object: Load returns false and CameraFov stays at
        // 90.
        Assert.False(GameOptions.Load());
        Assert.Equal(90, Option<IntOption>("CameraFov").Value);

        // The same file when the options are first touched: they start at their defaults, applied.
        typeof(GameOptions).GetMethod("Initialize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        // 70 is the CameraFov default, the same start the row test steps up from.
        Assert.Equal(70, Option<IntOption>("CameraFov").Value);
        Assert.False(GameOptions.HasDirtyOption());
        AssertNoErrors();
    }

    [Fact]
    public void TheResetInputOnTheAudioTabPutsTheAudioGroupBackToItsDefaultsOnly()
    {
        StartMenusOnly();
        Option<IntOption>("VSync").Value = 0;
        var options = OpenOptions();
        var audio = OpenTab(options.AudioButton, options.AudioMenu);
        var master = Row<SliderOptionContainer>(audio, "MasterVolume");
        var music = Row<SliderOptionContainer>(audio, "MusicVolume");
        // Setting a slider's value directly updates GameOptions at once, before any Back.
        master.OptionSlider.value = 0.9f;
        music.OptionSlider.value = 0.2f;
        Assert.Equal(0.9f, GameOptions.MasterVolume);

        // R is held for two frames before its release; the audio tab's reset reaches only its own
        // group.
        InputSystemHost.Press("<Keyboard>/r");
        EngineHost.Frames(2);
        InputSystemHost.Release("<Keyboard>/r");
        EngineHost.Frame();

        Assert.Equal(0.5f, Option<DecimalOption>("MasterVolume").Value);
        Assert.Equal(1f, Option<DecimalOption>("MusicVolume").Value);
        Assert.Equal(0.5f, master.OptionSlider.value);
        Assert.Equal("100%", music.SliderText.text);
        // VSync was set off above, belongs to the graphics group, and is not reset.
        Assert.Equal(0, Option<IntOption>("VSync").Value);
        AssertNoErrors();
    }

    [Fact]
    public void AVolumeSliderReachesTheAudioMixerAndAtZeroMutesItsGroup()
    {
        StartMenusOnly();
        var mixer = scrAudioMixerMaster.instance.mixer;
        var options = OpenOptions();
        var audio = OpenTab(options.AudioButton, options.AudioMenu);

        // The focused master slider moves 0.005 per step, so 0.5 becomes 0.505.
        Move(MoveDirection.Right);
        Assert.Equal(0.505f, GameOptions.MasterVolume, 4);
        Assert.True(mixer.GetFloat("MasterVolume", out float master));
        // The mixer takes decibels: 20 × log10(0.505) ≈ -5.93.
        Assert.Equal(20f * Mathf.Log10(0.505f), master, 3);

        Row<SliderOptionContainer>(audio, "SFXVolume").OptionSlider.value = 0f;
        mixer.GetFloat("SFXVolume", out float sfx);
        // Zero maps to -80, since log10(0) has no finite value.
        Assert.Equal(-80f, sfx);
        AssertNoErrors();
    }

    [Fact]
    public void TheResolutionGoesBackWhenItsConfirmationCountsDown()
    {
        StartMenusOnly();
        var options = OpenOptions();
        var graphics = OpenTab(options.GraphicsButton, options.GraphicsMenu);
        var resolution = Row<ListOptionContainer>(graphics, GameOptions.ResolutionOptionName);
        Assert.Same(resolution.gameObject, Selected);
        // Stepping left shows 1600x900 and applies it to the screen at once, before any
        // confirmation.
        Step(resolution, MoveDirection.Left);
        Assert.Equal("1600x900", resolution.OptionText.text);
        Assert.Equal(1600, Screen.currentResolution.width);
        Tap("<Keyboard>/escape");

        // Back with OK brings up the resolution popup with a ten-second countdown.
        BackAndAnswer(options, ok: true, () => options.Popup.Text.text.StartsWith("Keep resolution?"), "the resolution's confirmation");
        Assert.True(options.Popup.IsOpen);
        Assert.EndsWith("in 10 second(s).", options.Popup.Text.text);
        // The clock runs ten times as fast while nobody answers, so the ten seconds pass in 60 frames.
        Time.timeScale = 10;
        RunUntil(() => !options.Popup.IsOpen, 90, "the countdown");
        // The time scale is reset so later frames and tests run at normal speed.
        Time.timeScale = 1;

        Assert.EndsWith("in 0 second(s).", options.Popup.Text.text);
        // With no answer, the popup reverts the screen, the option, the row's text and the stored
        // width to 1920x1080.
        Assert.Equal(1920, Screen.currentResolution.width);
        Assert.Equal((1920, 1080), Option<ResolutionOption>("Resolution").Value);
        Assert.Equal("1920x1080", resolution.OptionText.text);
        Assert.Equal(1920, PlayerPrefs.GetInt("Screenmanager Resolution Width"));
        Assert.Same(options, MenuHelpers.GetActiveMenu());
        AssertNoErrors();
    }

    [Fact]
    public void TheSensitivitySliderScalesHowFarTheMouseTurnsTheCamera()
    {
        StartWithPauseMenu();
        var camera = PlayerCamera.instance.transform;
        // Measures the yaw over 30 frames of a steady mouse delta of (20, 0); DeltaAngle keeps a
        // wrap past 360 from reading as a large turn.
        float Turn()
        {
            float before = camera.eulerAngles.y;
            InputSystemHost.Set("<Mouse>/delta", new Vector2(20, 0));
            EngineHost.Frames(30);
            return Mathf.DeltaAngle(before, camera.eulerAngles.y);
        }
        float atOne = Turn();
        Assert.NotEqual(0f, atOne);

        var options = OpenOptions();
        var gameplay = OpenTab(options.GameplayButton, options.GameplayMenu);
        Row<SliderOptionContainer>(gameplay, "CameraSensitivity").OptionSlider.value = 2f;
        // Three escapes close the tab, the options and the main menu, so the mouse turns the
        // camera again.
        Tap("<Keyboard>/escape");
        Tap("<Keyboard>/escape");
        Tap("<Keyboard>/escape");
        Assert.Null(MenuHelpers.GetActiveMenu());

        // At sensitivity 2 the turn is twice the first one, to one decimal place.
        Assert.Equal(2f * atOne, Turn(), 1);
        AssertNoErrors();
    }

    [Fact]
    public void TheKeyboardTabsResetDropsTheKeyboardOverridesKeepsThePadsAndClosingTheTabSavesThem()
    {
        StartMenusOnly();
        var jump = GameInput.GetInputAction("Jump");
        // Binding 0 gets a keyboard key and binding 1 a gamepad button, so the reset's effect on
        // each shows.
        jump.ApplyBindingOverride(0, "<Keyboard>/j");
        jump.ApplyBindingOverride(1, "<Gamepad>/buttonNorth");
        var options = OpenOptions();
        OpenTab(options.KBMButton, options.KBMMenu);

        InputSystemHost.Press("<Keyboard>/r");
        EngineHost.Frames(2);
        InputSystemHost.Release("<Keyboard>/r");
        EngineHost.Frame();
        // The keyboard tab's reset restores the space binding and keeps the gamepad override.
        Assert.Equal("<Keyboard>/space", jump.bindings[0].effectivePath);
        Assert.Equal("<Gamepad>/buttonNorth", jump.bindings[1].effectivePath);

        Tap("<Keyboard>/escape");
        // Closing the tab writes Controls.json with the kept override and without the dropped one.
        var saved = File.ReadAllText(Path.Combine(DataPath, "Controls.json"));
        Assert.Contains("buttonNorth", saved);
        Assert.DoesNotContain("<Keyboard>/j", saved);
        AssertNoErrors();
    }

    [Fact]
    public void TheHelpBarShowsTheHintsOfTheSchemeInUse()
    {
        StartMenusOnly();
        var main = OpenMainMenu();
        var bar = main.Helpbar.GetComponent<ControlBar>();
        // The keyboard-and-mouse bar shows until a gamepad is used.
        Assert.Equal(1f, bar.KeyboardMouseBar.alpha);
        Assert.Equal(0f, bar.ControllerBar.alpha);

        // Adding a gamepad and pressing its south button switches which bar is visible.
        InputSystemHost.AddGamepad();
        InputSystemHost.Press("<Gamepad>/buttonSouth");
        EngineHost.Frames(2);

        Assert.Equal(0f, bar.KeyboardMouseBar.alpha);
        Assert.Equal(1f, bar.ControllerBar.alpha);
        AssertNoErrors();
    }
}
