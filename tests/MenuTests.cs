using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus as a player meets them in a level: Pause opens the main menu, its buttons lead to the
/// options and out of the game, popups ask, and Pause or Back closes what is open. The arrow keys,
/// the stick and the d-pad move the selection, and Enter or the pad's south button submit it.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>Starts level 2 with the pause menu in it.</summary>
    internal static scrPauseMenu StartWithPauseMenu()
    {
        scrPauseMenu pause = null;
        StartWorld(2, () => pause = Example.Scenes.PauseMenu());
        return pause;
    }

    /// <summary>Only the SystemMaster and the pause menu, for the menus' own work, which needs no
    /// world and runs faster without one.</summary>
    internal static scrPauseMenu StartMenusOnly()
    {
        Example.Scenes.RegisterAll();
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        var pause = Example.Scenes.PauseMenu();
        RunUntil(() => scrGameSaveManager.instance.loaded, 60, "the save");
        MenuHelpers.SetMouseInputEnabled(false);
        return pause;
    }

    internal static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    /// <summary>Enter on the selected object.</summary>
    internal static void Submit()
    {
        Assert.NotNull(Selected);
        Tap("<Keyboard>/enter");
    }

    /// <summary>An arrow key, which moves the selection one step.</summary>
    internal static void Move(MoveDirection direction)
    {
        Assert.NotNull(Selected);
        Tap("<Keyboard>/" + direction.ToString().ToLowerInvariant() + "Arrow");
    }

    /// <summary>Opens the main menu with Pause and waits for its open animation.</summary>
    internal static MainMenu OpenMainMenu()
    {
        Tap("<Keyboard>/escape");
        RunUntil(() => MainMenu.Instance.rectTransform.localScale.x >= 1, 60, "the main menu's open animation");
        return MainMenu.Instance;
    }

    /// <summary>Submits the selected button and waits until its press animation has run its action.</summary>
    internal static void Press(System.Func<bool> done, string what)
    {
        Submit();
        RunUntil(done, 60, what);
    }

    /// <summary>Pause, then Options on the main menu; returns the options menu once it is open.</summary>
    internal static OptionsMenu OpenOptions()
    {
        var main = OpenMainMenu();
        var options = (OptionsMenu)main.OptionsMenu;
        SelectByMoving(main.OptionsButton, MoveDirection.Down);
        Press(() => MenuHelpers.GetActiveMenu() == options, "the options menu");
        return options;
    }

    /// <summary>From the options menu, moves to a category button and presses it; returns once the tab
    /// is open and its rows are set up.</summary>
    internal static OptionsTabMenu OpenTab(CustomButton category, OptionsTabMenu tab)
    {
        SelectByMoving(category, MoveDirection.Down);
        Press(() => MenuHelpers.GetActiveMenu() == tab, "the tab " + tab.name);
        RunUntil(() => tab.rectTransform.localScale.x >= 1, 60, "the tab's open animation");
        EngineHost.Frames(2);
        return tab;
    }

    /// <summary>Moves the selection in one direction until the target is selected.</summary>
    internal static void SelectByMoving(UnityEngine.UI.Selectable target, MoveDirection direction)
    {
        for (int i = 0; i < 12 && Selected != target.gameObject; i++)
        {
            Move(direction);
        }
        Assert.Same(target.gameObject, Selected);
    }

    internal static T Row<T>(OptionsTabMenu tab, string option) where T : OptionContainer
        => tab.OptionContainers.OfType<T>().Single(r => r.OptionName == option);

    /// <summary>Steps the selected list row with Left or Right; returns once its arrow's press has run.</summary>
    internal static void Step(ListOptionContainer row, MoveDirection direction)
    {
        var before = GameOptions.GetOption(row.OptionName).Format();
        Move(direction);
        RunUntil(() => GameOptions.GetOption(row.OptionName).Format() != before, 60, "the step of " + row.OptionName);
        EngineHost.Frames(15);
    }

    /// <summary>Back on the options menu, then OK or Cancel on "Apply current settings?" with a pad;
    /// returns once what the answer does has come about.</summary>
    internal static void BackAndAnswer(OptionsMenu options, bool ok, System.Func<bool> done, string what)
    {
        SelectByMoving(options.BackButton, MoveDirection.Down);
        Submit();
        Assert.True(options.Popup.IsOpen);
        Assert.Equal("Apply current settings?", options.Popup.Text.text);
        InputSystemHost.AddGamepad();
        if (!ok)
        {
            Tap("<Gamepad>/dpad/right");
        }
        Assert.Same((ok ? options.Popup.OKButton : options.Popup.CancelButton).gameObject, Selected);
        Tap("<Gamepad>/buttonSouth");
        RunUntil(done, 60, what);
    }

    [Fact]
    public void PauseOpensTheMainMenuInALevelAndPauseClosesIt()
    {
        StartWithPauseMenu();
        var player = MyCharacterController.instance;
        var main = MainMenu.Instance;
        Assert.False(main.gameObject.activeSelf);

        OpenMainMenu();
        var standing = player.transform.position;
        InputSystemHost.Press("<Keyboard>/w");
        EngineHost.Frames(20);
        InputSystemHost.Release("<Keyboard>/w");
        Assert.Equal(standing, player.transform.position);

        Assert.Same(main, MenuHelpers.GetActiveMenu());
        Assert.True(main.IsOpen);
        Assert.Same(main.NewGameButton.gameObject, Selected);
        Assert.All(main.Background, b => Assert.True(b.gameObject.activeSelf));
        Assert.Equal(0.8f, main.Background[0].color.a, 3);

        Tap("<Keyboard>/escape");
        RunUntil(() => !main.gameObject.activeSelf, 60, "the main menu's close animation");

        Assert.Null(MenuHelpers.GetActiveMenu());
        Assert.False(main.IsOpen);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        AssertNoErrors();
    }

    [Fact]
    public void OptionsOpensOverTheMainMenuAndBackReturnsToTheOptionsButton()
    {
        StartWithPauseMenu();
        var main = OpenMainMenu();
        var options = (OptionsMenu)main.OptionsMenu;

        Move(MoveDirection.Down);
        Assert.Same(main.OptionsButton.gameObject, Selected);
        Press(() => MenuHelpers.GetActiveMenu() == options, "the options menu");

        Assert.True(main.IsDisabled);
        Assert.Equal(2, MenuHelpers.GetActiveMenuCount());
        Assert.Same(options.GameplayButton.gameObject, Selected);
        main.ExitButton.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frames(30);
        Assert.False(EngineHost.QuitRequested);

        SelectByMoving(options.BackButton, MoveDirection.Down);
        Submit();
        RunUntil(() => !options.gameObject.activeSelf, 60, "the options menu's close animation");

        Assert.Same(main, MenuHelpers.GetActiveMenu());
        Assert.False(main.IsDisabled);
        Assert.Same(main.OptionsButton.gameObject, Selected);
        AssertNoErrors();
    }

    [Fact]
    public void CancelOnTheApplyPopupRevertsTheEditsAndClosesTheOptions()
    {
        StartMenusOnly();
        var options = OpenOptions();
        var graphics = OpenTab(options.GraphicsButton, options.GraphicsMenu);
        var vsync = Row<ListOptionContainer>(graphics, "VSync");
        SelectByMoving(vsync, MoveDirection.Down);
        Step(vsync, MoveDirection.Left);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Tap("<Keyboard>/escape");

        BackAndAnswer(options, ok: false, () => MenuHelpers.GetActiveMenu() == MainMenu.Instance, "the way back to the main menu");

        Assert.Equal(1, ((IntOption)GameOptions.GetOption("VSync")).Value);
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal("On", vsync.OptionText.text);
        Assert.Contains("\"VSync\":1", File.ReadAllText(Path.Combine(DataPath, "Settings.json")));
        AssertNoErrors();
    }

    [Fact]
    public void TheSavegameTabsButtonOpensTheDeleterPopupAndCancelClosesItBackToTheTab()
    {
        StartMenusOnly();
        var options = OpenOptions();
        var savegame = OpenTab(options.SavegameButton, options.SavegameMenu);
        var row = (ButtonContainer)savegame.OptionContainers.Single();
        Assert.Same(row.Button.gameObject, Selected);

        var deleter = Object.FindObjectOfType<SavegameDeleterPopupMenu>(true);
        Press(() => deleter.IsOpen, "the deleter popup");
        Assert.Same(deleter.CancelButton.gameObject, Selected);
        Press(() => !deleter.gameObject.activeSelf, "the deleter popup closing");

        Assert.Same(savegame, MenuHelpers.GetActiveMenu());
        Assert.NotEqual(scrTransitionManager.States.obscuring, scrTransitionManager.instance.state);
        AssertNoErrors();
    }

    [Fact]
    public void MovingTheMouseFreesTheCursorAndTheKeysTakeTheSelectionBackWhereItWas()
    {
        StartMenusOnly();
        var main = OpenMainMenu();
        var cursor = Object.FindObjectOfType<scrCursor>().GetComponent<Image>();
        Move(MoveDirection.Down);
        EngineHost.Frames(20);

        InputSystemHost.Set("<Mouse>/position", new Vector2(300, 200));
        RunUntil(() => MenuHelpers.IsMouseActive, 5, "the mouse taking over");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Null(Selected);
        RunUntil(() => cursor.color.a >= 1, 20, "the pointer fading in");
        Assert.Equal(new Vector3(300, 200, 0), cursor.transform.position);

        InputSystemHost.Press("<Keyboard>/downArrow");
        RunUntil(() => !MenuHelpers.IsMouseActive, 5, "the keys taking over");
        InputSystemHost.Release("<Keyboard>/downArrow");
        Assert.Same(main.OptionsButton.gameObject, Selected);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        RunUntil(() => cursor.color.a <= 0, 20, "the pointer fading out");
        AssertNoErrors();
    }

    [Fact]
    public void ATabScrollsAPageWhenTheSelectionLeavesItAndItsArrowScrollsBackWithTheMouseAndItReopensAtTheTop()
    {
        StartMenusOnly();
        var options = OpenOptions();
        var graphics = OpenTab(options.GraphicsButton, options.GraphicsMenu);
        Assert.Equal(0f, graphics.ArrowUp.Image.color.a);
        Assert.Equal(1f, graphics.ArrowDown.Image.color.a);

        SelectByMoving(Row<ListOptionContainer>(graphics, "AntiAliasing"), MoveDirection.Down);
        EngineHost.Frames(10);
        Assert.Equal(0f, graphics.LayoutObject.anchoredPosition.y);

        Move(MoveDirection.Down);
        EngineHost.Frames(10);
        Assert.Equal(5 * 60f, graphics.LayoutObject.anchoredPosition.y);
        Assert.Equal(1f, graphics.ArrowUp.Image.color.a);
        Assert.Equal(0f, graphics.ArrowDown.Image.color.a);

        graphics.ArrowUp.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frames(10);
        Assert.Equal(5 * 60f, graphics.LayoutObject.anchoredPosition.y);
        InputSystemHost.Set("<Mouse>/position", new Vector2(600, 400));
        RunUntil(() => MenuHelpers.IsMouseActive, 5, "the mouse taking over");
        graphics.ArrowUp.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frames(10);
        Assert.Equal(0f, graphics.LayoutObject.anchoredPosition.y);

        // The pointer lights a row, the page goes down, and the tab is closed and opened again.
        var vsync = Row<ListOptionContainer>(graphics, "VSync");
        vsync.OnPointerEnter(new PointerEventData(EventSystem.current));
        graphics.ArrowDown.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frames(10);
        Assert.Equal(0.8f, vsync.BackgroundImage.color.a, 3);
        Tap("<Keyboard>/escape");
        RunUntil(() => !graphics.gameObject.activeSelf, 60, "the tab closing");
        options.GraphicsButton.OnPointerClick(new PointerEventData(EventSystem.current));
        RunUntil(() => graphics.IsOpen && graphics.rectTransform.localScale.x >= 1, 60, "the tab again");
        EngineHost.Frames(10);
        Assert.Equal(0f, vsync.BackgroundImage.color.a);
        Assert.Equal(0f, graphics.ArrowUp.Image.color.a);
        graphics.ArrowDown.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frames(10);
        Assert.Equal(5 * 60f, graphics.LayoutObject.anchoredPosition.y);
        AssertNoErrors();
    }

    [Fact]
    public void AButtonWhoseMenuWasHiddenMidPressStillRunsItsNextPress()
    {
        StartMenusOnly();
        var main = OpenMainMenu();
        Move(MoveDirection.Down);
        Submit();
        main.gameObject.SetActive(false);
        main.gameObject.SetActive(true);
        SelectByMoving(main.OptionsButton, MoveDirection.Down);

        Press(() => MenuHelpers.GetActiveMenu() == main.OptionsMenu, "the options menu");
        AssertNoErrors();
    }

    [Fact]
    public void ExitWritesTheResolutionToThePlayerPrefsAndQuits()
    {
        StartMenusOnly();
        // The resolution option wrote the prefs when it was built; without them, what Exit writes shows.
        File.Delete(Path.Combine(DataPath, "PlayerPrefs.json"));
        var main = OpenMainMenu();

        // A held stick moves at once, and again only after the repeat delay of half a second.
        InputSystemHost.AddGamepad();
        InputSystemHost.Set("<Gamepad>/leftStick", new Vector2(0, -1));
        EngineHost.Frame();
        Assert.Same(main.OptionsButton.gameObject, Selected);
        EngineHost.Frames(25);
        Assert.Same(main.OptionsButton.gameObject, Selected);
        EngineHost.Frames(10);
        Assert.Same(main.ExitButton.gameObject, Selected);
        InputSystemHost.Set("<Gamepad>/leftStick", Vector2.zero);
        Tap("<Gamepad>/buttonSouth");
        RunUntil(() => EngineHost.QuitRequested, 60, "the quit");

        Assert.Equal(1920, PlayerPrefs.GetInt("Screenmanager Resolution Width"));
        Assert.Equal(1080, PlayerPrefs.GetInt("Screenmanager Resolution Height"));
        AssertNoErrors();
    }
}
