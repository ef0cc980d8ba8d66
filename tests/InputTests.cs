/*
 * Each test builds a scene through EngineHost, presses and releases controls through
 * InputSystemHost, runs whole frames or seconds of game time, and then checks GameInput's state,
 * the menu, the sprites on screen or the pad's vibration. The GameTest constructor gives every
 * test a fresh run and its own data folder. A test that calls NewRun partway through keeps that
 * folder, so the second run reads the Controls.json the first one wrote. Input only counts once a
 * frame has run, which is why every press is followed by Frame, Frames or RunFor before anything
 * is asserted.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

/// <summary>
/// Input as the player meets it: keys bound to the game's actions, the keyboard tab's rebinding
/// rows saved to Controls.json, the glyphs that follow the device in use, and pad rumble.
/// </summary>
public class InputTests : GameTest
{
    /// <summary>
    /// The path sits inside this test's own DataPath, so the file exists only if this test's
    /// rebinding wrote it.
    /// </summary>
    string ControlsPath => Path.Combine(DataPath, "Controls.json");

    /// <summary>
    /// effectivePath is the path with any override applied, so it shows a rebind's result. It reads
    /// the first KeyboardMouse binding, and First throws if the action has none.
    /// </summary>
    static string Binding(string action) =>
        GameInput.GetInputAction(action).bindings.First(b => b.groups.Contains("KeyboardMouse")).effectivePath;

    /// <summary>Starts a level with the pause menu, opens Options, then its Keyboard (or Controller) tab, and submits the tab's Jump row.</summary>
    static ButtonRebinder SubmitJumpRow(bool controller = false)
    {
        // The pause menu is built inside the world scene, so escape has a menu to open.
        StartWorld(2, () => Example.Scenes.PauseMenu());
        Tap("<Keyboard>/escape");
        RunUntil(() => MainMenu.Instance.IsOpen, 60, "the main menu");
        var options = (OptionsMenu)MainMenu.Instance.OptionsMenu;
        MenuHelpers.SetActiveMenu(options, true);
        RunUntil(() => options.IsOpen, 60, "the options menu");
        var tab = controller ? options.ControllerMenu : options.KBMMenu;
        // Switching category this way opens the tab without pressing any further keys.
        options.OnCategoryChanged(tab);
        RunUntil(() => tab.IsOpen, 60, "the tab");
        var row = tab.GetComponentsInChildren<ButtonRebinder>().Single(r => r.Action == "Jump");
        // Submit goes through the EventSystem, as it would from a key or pad, and so the row must
        // be selected first.
        EventSystem.current.SetSelectedGameObject(row.gameObject);
        ExecuteEvents.Execute(row.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        // This guarantees the row is waiting for a key before the caller presses one; otherwise
        // that press would go to the game.
        Assert.True(GameInput.IsRebindingKey);
        return row;
    }

    [Fact]
    public void ThePressedJumpKeyIsAJumpDownInItsFrameOnly()
    {
        StartWorld();

        InputSystemHost.Press("<Keyboard>/space");
        // After one frame with space held, Jump is down and Action, on another key, is not.
        EngineHost.Frame();
        Assert.True(GameInput.GetButtonDown("Jump"));
        Assert.False(GameInput.GetButtonDown("Action"));

        // A second frame with the key still held: it is no longer down, but it is still held.
        EngineHost.Frame();
        Assert.False(GameInput.GetButtonDown("Jump"));
        Assert.True(GameInput.GetButton("Jump"));

        InputSystemHost.Release("<Keyboard>/space");
        EngineHost.Frame();
        Assert.True(GameInput.GetButtonUp("Jump"));
        Assert.False(GameInput.GetButtonDown("Jump"));
        AssertNoErrors();
    }

    [Fact]
    public void JumpReboundToTheActionKeySwapsThemAndTheNextRunLoadsIt()
    {
        var row = SubmitJumpRow();

        Tap("<Keyboard>/e");
        // The rebind finishes, and Controls.json is written, over these 0.2 seconds of game time.
        EngineHost.RunFor(0.2f);

        Assert.False(GameInput.IsRebindingKey);
        Assert.Equal("<Keyboard>/e", Binding("Jump"));
        // E was Action's: Action gets Jump's old Space, so no key is bound twice.
        Assert.Equal("<Keyboard>/space", Binding("Action"));
        Assert.Contains(EngineHost.LogLines, l => l.Contains("<Keyboard>/e was bound to Action, which gets <Keyboard>/space"));
        Assert.Equal("E", row.GetComponentInChildren<scrBlankButton>().GetComponentInChildren<TextMeshProUGUI>().text);
        var saved = File.ReadAllText(ControlsPath);
        Assert.Contains("\"path\":\"<Keyboard>/e\"", saved);
        Assert.Contains("\"path\":\"<Keyboard>/space\"", saved);
        AssertNoErrors();

        // Statics go back to a fresh process while the data folder stays, so the run starts from
        // the saved Controls.json.
        NewRun();
        StartWorld();

        InputSystemHost.Press("<Keyboard>/e");
        EngineHost.Frame();
        Assert.True(GameInput.GetButtonDown("Jump"));
        // E is still held and was never released, so in this frame only Space's new action,
        // Action, is down.
        InputSystemHost.Press("<Keyboard>/space");
        EngineHost.Frame();
        Assert.True(GameInput.GetButtonDown("Action"));
        Assert.False(GameInput.GetButtonDown("Jump"));
        AssertNoErrors();
    }

    [Fact]
    public void EscapeCancelsTheRebindAndLeavesTheKeyboardTabOpen()
    {
        SubmitJumpRow();
        // The tab that is open during the rebind, kept to check that escape does not close it.
        var tab = MenuHelpers.GetActiveMenu();

        Tap("<Keyboard>/escape");
        EngineHost.RunFor(0.2f);

        Assert.False(GameInput.IsRebindingKey);
        Assert.Same(tab, MenuHelpers.GetActiveMenu());
        Assert.Equal("<Keyboard>/space", Binding("Jump"));
        // Cancelling changes nothing, so no Controls.json is written.
        Assert.False(File.Exists(ControlsPath));
        AssertNoErrors();
    }

    [Fact]
    public void TheControllerRowPassesOverKeysAndTakesAPadButton()
    {
        // The pad is added before the menu opens, so the Controller tab has a device to listen to.
        InputSystemHost.AddGamepad();
        SubmitJumpRow(controller: true);

        Tap("<Keyboard>/k");
        EngineHost.RunFor(0.2f);
        // A keyboard key on the Controller row leaves the rebind waiting.
        Assert.True(GameInput.IsRebindingKey);

        Tap("<Gamepad>/buttonNorth");
        EngineHost.RunFor(0.2f);

        Assert.False(GameInput.IsRebindingKey);
        var jump = GameInput.GetInputAction("Jump").bindings;
        // The Controller rebind leaves the keyboard binding of the same action as it was.
        Assert.Equal("<Keyboard>/space", jump.First(b => b.groups.Contains("KeyboardMouse")).effectivePath);
        Assert.Equal("<Gamepad>/buttonNorth", jump.First(b => b.groups.Contains("Controller")).effectivePath);
        AssertNoErrors();
    }

    [Fact]
    public void TheGlyphsFollowTheDeviceInUse()
    {
        StartWorld(2, () => Example.Scenes.ControlHints(scrDeviceManager.Buttons.Jump));
        var prompt = scrActionButtonPromt.instance.uiButton;
        var promptImage = prompt.GetComponent<Image>();
        var promptText = prompt.GetComponentInChildren<TextMeshProUGUI>();
        var glyph = Object.FindObjectOfType<scrGetButtonSprite>().GetComponent<Image>();
        var hint = Object.FindObjectOfType<scrAxisDisplayer>();
        // A key press makes keyboard and mouse the scheme in use before the first checks.
        Tap("<Keyboard>/e");

        Assert.Equal("kb_blank", promptImage.sprite.name);
        Assert.True(promptText.enabled);
        Assert.Equal("E", promptText.text);
        Assert.Equal("kb_Jump", glyph.sprite.name);
        Assert.Equal(1f, hint.KeyboardMouse.alpha);

        InputSystemHost.AddGamepad();
        // A pad button switches the scheme, so the prompt shows a pad sprite with its text hidden,
        // and the hint fades the keyboard group.
        Tap("<Gamepad>/buttonWest");

        Assert.Equal("Controller", GameInput.ActiveScheme);
        Assert.Equal("xbox_buttonWest", promptImage.sprite.name);
        Assert.False(promptText.enabled);
        Assert.Equal("xbox_Jump", glyph.sprite.name);
        Assert.Equal(0f, hint.KeyboardMouse.alpha);
        Assert.Equal(1f, hint.Controller.alpha);

        // Any key switches back, and every glyph returns to its keyboard sprite.
        Tap("<Keyboard>/e");

        Assert.Equal("kb_blank", promptImage.sprite.name);
        Assert.Equal("E", promptText.text);
        Assert.Equal("kb_Jump", glyph.sprite.name);
        AssertNoErrors();
    }

    [Fact]
    public void ThePromptShowsTheAskedButtonAndGoesBackToActionOnceNoLongerAsked()
    {
        StartWorld();
        var prompt = scrActionButtonPromt.instance;
        var key = prompt.uiButton.GetComponentInChildren<TextMeshProUGUI>();
        Assert.Equal("E", key.text);

        prompt.ShowButton("Level1", true, "Jump");
        EngineHost.Frame();
        Assert.Equal("Space", key.text);

        // Once the button is no longer asked for, within 0.6 seconds the prompt shows Action's key
        // again.
        EngineHost.RunFor(0.6f);
        Assert.Equal("E", key.text);
        AssertNoErrors();
    }

    [Fact]
    public void ARumbleSetsThePadsVibrationAndThenStopsIt()
    {
        StartWorld();
        InputSystemHost.AddGamepad();
        // Before any rumble, the pad's last vibration is zero on both motors.
        Assert.Equal((0f, 0f), GamePad.LastVibration(PlayerIndex.One));

        EngineHost.Build(() => Example.Scenes.RumbleOnStart(0.25f, 0.3f));
        EngineHost.Frame();

        Assert.True(GamePad.LastVibration(PlayerIndex.One).leftMotor > 0.5f);
        Assert.True(GamePad.LastVibration(PlayerIndex.One).rightMotor > 0.5f);

        // The rumble lasts its 0.3 seconds.
        EngineHost.RunFor(0.2f);
        // At 0.2 seconds the rumble is still running.
        Assert.True(GamePad.LastVibration(PlayerIndex.One).leftMotor > 0f);

        // By 0.35 seconds in total, the 0.3 seconds have passed and both motors are set back to
        // zero.
        EngineHost.RunFor(0.15f);
        Assert.Equal((0f, 0f), GamePad.LastVibration(PlayerIndex.One));
        AssertNoErrors();
    }

    [Fact]
    public void WithoutAMouseTheKeysStillMoveThroughTheMenu()
    {
        // The mouse is removed before the menu is built, so the menu starts without one.
        InputSystemHost.RemoveMouse();
        MenuTests.StartWithPauseMenu();
        var main = MenuTests.OpenMainMenu();

        MenuTests.Move(MoveDirection.Down);
        Assert.Same(main.OptionsButton.gameObject, MenuTests.Selected);
        AssertNoErrors();
    }

    [Fact]
    public void AGameMapWithoutALookActionStillMoves()
    {
        // Renaming the Look action in the bundled map's JSON gives a map with no Look action at
        // all.
        var json = Resources.Load<TextAsset>("Input/GameControls").text.Replace("\"name\": \"Look\"", "\"name\": \"Peek\"");
        EngineHost.Build(() => new GameObject("Input").AddComponent<GameInput>().Actions = InputActionAsset.FromJson(json));

        InputSystemHost.Press("<Keyboard>/w");
        EngineHost.Frame();

        Assert.Null(GameInput.LookAxis);
        // With no look axis, W still reads as full forward on the move axis.
        Assert.Equal(new Vector2(0, 1), GameInput.GetMoveAxis());
        AssertNoErrors();
    }
}
