/*
 * Exercises the trailer tools, the trailer dolly, the testing controls, the benchmark tester, the
 * frame-rate text and the build manager, each placed into world 2 by StartWorld. They are driven
 * with key taps, holds, mouse deltas and button clicks. Tap and Hold here take a bare key name,
 * add the keyboard path, and run one frame after release so the tool sees the key go up. Tagged
 * finds a canvas by tag so the tests can check which UIs are enabled. Trailer mode is a static
 * flag, and the test with two worlds calls NewRun before starting its second.
 */
using System.Globalization;
using System.Linq;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolTests : GameTest
{
    /// <summary>Presses a key for one frame and lets it go.</summary>
    static void Tap(string key)
    {
        InputSystemHost.Press("<Keyboard>/" + key);
        EngineHost.Frame();
        InputSystemHost.Release("<Keyboard>/" + key);
        EngineHost.Frame();
    }

    /// <summary>
    /// Keeps the key down for the given number of frames, then releases it and runs one more frame.
    /// </summary>
    static void Hold(string key, int frames)
    {
        InputSystemHost.Press("<Keyboard>/" + key);
        EngineHost.Frames(frames);
        InputSystemHost.Release("<Keyboard>/" + key);
        EngineHost.Frame();
    }

    static Canvas Tagged(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<Canvas>();

    [Fact]
    public void TheTrailerToolsHideTheUIMuteTheMusicAndOpenTheirMenu()
    {
        scrTrailerTools tools = null;
        GameObject counter = null;
        StartWorld(2, () =>
        {
            tools = Example.Scenes.TrailerTools();
            // A UI object named TrailerHiddenCounter under MainUI; with scrTrailerScaleUI on it,
            // trailer mode leaves it at zero scale.
            counter = Example.Scenes.UI(GameObject.FindGameObjectWithTag("MainUI"), "TrailerHiddenCounter");
            counter.AddComponent<scrTrailerScaleUI>();
        });
        var save = scrGameSaveManager.instance.gameData.generalGameData;

        Assert.True(scrTrailerTools.trailerModeOn);
        // Trailer mode sets both wave flags in the live save.
        Assert.True(save.wave1 && save.wave2);
        Assert.Equal(Vector3.zero, counter.transform.localScale);
        // Only the sound effects play while the tools run, whatever state is asked for.
        scrAudioMixerMaster.instance.ChangeState(scrAudioMixerMaster.States.normal);
        EngineHost.Frame();
        scrAudioMixerMaster.instance.mixer.GetFloat("MusicState", out float music);
        scrAudioMixerMaster.instance.mixer.GetFloat("SFXState", out float sfx);
        Assert.Equal((-80f, 0f), (music, sfx));

        // 0 toggles all three tagged canvases together and reports the new state on the console
        // text.
        Tap("0");
        Assert.False(Tagged("MainUI").enabled || Tagged("SnailCanvas").enabled || Tagged("loadingUI").enabled);
        Assert.Equal("Game UI OFF", tools.console.text);
        Tap("0");
        Assert.True(Tagged("MainUI").enabled && Tagged("SnailCanvas").enabled && Tagged("loadingUI").enabled);
        Assert.Equal("Game UI ON", tools.console.text);

        // The menu frees the mouse for its sliders; its buttons change the live counts.
        Tap("9");
        Assert.True(tools.UIparent.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Two AddCoin clicks and one AddBug from a fresh save give 2 coins and 1 bug, shown on the
        // menu's texts after a frame.
        foreach (var name in new[] { "AddCoin", "AddCoin", "AddBug" })
            tools.UIparent.transform.Find(name).GetComponent<UnityEngine.UI.Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        EngineHost.Frame();
        Assert.Equal(2, save.coinAmount);
        Assert.Equal(("Coins: 2", "Bugs: 1"), (tools.txtCoin.text, tools.txtBug.text));
        // Closing the menu locks the cursor again.
        Tap("9");
        Assert.False(tools.UIparent.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        AssertNoErrors();
    }

    [Fact]
    public void TrailerToolsLeftOffTouchNeitherSaveNorModeAndWithTheZoomOffFollowThePlayersFOV()
    {
        scrTrailerTools tools = null;
        // With enableme set false before the first frame, the tools stay disabled, trailer mode
        // stays off and the save's wave flags are untouched.
        StartWorld(2, () => { tools = Example.Scenes.TrailerTools(); tools.enableme = false; });
        var save = scrGameSaveManager.instance.gameData.generalGameData;
        Assert.False(scrTrailerTools.trailerModeOn || tools.enabled || save.wave1 || save.wave2);
        AssertNoErrors();

        // On, with the zoom toggle off from the first frame, before the player's camera is found.
        NewRun();
        // With FOVOn off from the start, both cameras stay at the player's 60 instead of the
        // trailer zoom.
        StartWorld(2, () => { tools = Example.Scenes.TrailerTools(); tools.FOVOn.isOn = false; });
        Assert.Equal(60f, PlayerCamera.instance.camera.fieldOfView);
        Assert.Equal(60f, tools.GetComponent<Camera>().fieldOfView);
        AssertNoErrors();
    }

    [Fact]
    public void TheTrailerCameraTurnsOnFliesZoomsAndFocusesOnItsKeys()
    {
        scrTrailerTools tools = null;
        StartWorld(2, () => tools = Example.Scenes.TrailerTools());
        var cam = tools.GetComponent<Camera>();
        var playerCam = PlayerCamera.instance;
        var depth = tools.GetComponent<PostProcessVolume>().profile.GetSetting<DepthOfField>();

        // Before 8 turns the camera on, the flying keys do nothing and it stays at the origin.
        Hold("i", 20);
        Assert.Equal(Vector3.zero, tools.transform.position);

        Tap("8");
        Assert.True(cam.enabled);
        Assert.True(playerCam.blockInput);
        Assert.Equal("Trailer cam ON", tools.console.text);
        // Holding i and then o moves it forward and up with no sideways drift.
        Hold("i", 30);
        Hold("o", 30);
        var p = tools.transform.position;
        Assert.True(p.z > 0.5f && p.y > 0.2f && Mathf.Abs(p.x) < 0.001f, "the camera at " + p);
        // It eases on after the keys are let go.
        EngineHost.Frames(10);
        // It is still moving 10 frames after release, so its motion carries on past the keys.
        Assert.True(tools.transform.position.z > p.z);

        // The mouse turns it and keeps it level, while the player's camera takes no look input.
        var playerLook = playerCam.transform.rotation;
        // Ten frames of mouse delta (20, 10) turn the yaw into 1 to 180 degrees and the pitch
        // above 180, with roll kept at 0.
        for (int i = 0; i < 10; i++)
        {
            InputSystemHost.Set("<Mouse>/delta", new Vector2(20, 10));
            EngineHost.Frame();
        }
        var turned = tools.transform.eulerAngles;
        Assert.True(turned.y > 1f && turned.y < 180f && turned.x > 180f, "the camera turned to " + turned);
        Assert.Equal(0f, turned.z, 3);
        // The player's camera rotation stays unchanged, since blockInput is on.
        Assert.Equal(playerLook, playerCam.transform.rotation);
        // The menu's reset button brings it back to the player's camera.
        Tap("9");
        // The reset button puts it at the player's camera position.
        tools.btnResetCam.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(playerCam.transform.position, tools.transform.position);
        Tap("9");

        // Zoomed in at the minimum; 6 zooms out to the maximum over the zoom duration (1 s).
        Assert.Equal(30f, cam.fieldOfView, 3);
        Tap("6");
        Assert.Equal("FOV OUT", tools.console.text);
        EngineHost.Frames(60);
        Assert.Equal(70f, cam.fieldOfView, 3);

        // The focus has gone far; 7 brings it near over the focus duration, and the DOF toggle weighs it in.
        Assert.Equal(40f, depth.focusDistance.value, 3);
        // The focus override stays on, and 7 brings the distance from 40 to 2 within 60 frames.
        Assert.True(depth.focusDistance.overrideState);
        Tap("7");
        Assert.Equal("Depth of Field NEAR", tools.console.text);
        EngineHost.Frames(60);
        Assert.Equal(2f, depth.focusDistance.value, 3);
        // The volume's weight stays at 0 until the DOF toggle is on, then reads 1 a frame later.
        Assert.Equal(0f, tools.GetComponent<PostProcessVolume>().weight);
        tools.DOFON.isOn = true;
        EngineHost.Frame();
        Assert.Equal(1f, tools.GetComponent<PostProcessVolume>().weight);

        // 8 again hands control back to the player's camera.
        Tap("8");
        Assert.False(cam.enabled);
        Assert.False(playerCam.blockInput);
        Assert.Equal("Trailer cam OFF", tools.console.text);
        AssertNoErrors();
    }

    [Fact]
    public void TheFunctionKeysLoadLevelsByBuildIndexAndTheTrailerToolsStay()
    {
        scrTrailerTools tools = null;
        StartWorld(2, () => tools = Example.Scenes.TrailerTools());

        // Boot, Startup, then the levels: index 3 is Level1, index 22 is Level20.
        Tap("f3");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        EngineHost.Frames(2);
        // Unity's null check on a component, so this fails if the load destroyed the tools.
        Assert.True(tools != null);
        // Trailer mode skips the level's title and pan, and the tools widen the new level's culling.
        Assert.False(scrLevelIntroduction.titleScreenIsActive);
        Assert.False(MyCharacterController.instance.blockMovementInput);
        // The new level's culling manager gets a distance of 8000 from the tools.
        Assert.Equal(8000f, GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrCullingManager>().cullDistance);

        Tap("f10");
        // f10 lands on Level20, and the tools again outlive the load.
        Assert.Equal("Level20", SceneManager.GetActiveScene().name);
        EngineHost.Frames(2);
        Assert.True(tools != null);
        AssertNoErrors();
    }

    [Fact]
    public void TheDollyFliesTheCameraAlongItsCurve()
    {
        scrTrailerDolly dolly = null;
        // Start, pull and end points with a flight of 1 second; the middle point bends the path
        // toward x = 10.
        StartWorld(2, () => dolly = Example.Scenes.TrailerDolly(new Vector3(0, 10, -10), new Vector3(10, 10, 0), new Vector3(0, 10, 10), 1f));
        var main = GameObject.FindGameObjectWithTag("MainCamera");

        // While the dolly is in use, MainUI targets display 2 and the player's camera is off.
        Assert.Equal(2, Tagged("MainUI").targetDisplay);
        Assert.False(main.GetComponent<Camera>().enabled);
        Assert.False(PlayerCamera.instance.enabled);
        Assert.Same(dolly.myCamera, Camera.current);
        // Before GO is set, the main camera waits at the start point.
        Assert.Equal(new Vector3(0, 10, -10), main.transform.position);

        dolly.GO = true;
        // At half time the expected point is (5, 10, 0), as a quadratic curve gives: 0.25·start +
        // 0.5·pull + 0.25·end = (0 + 5 + 0, 10, -2.5 + 0 + 2.5).
        RunUntil(() => dolly.timer >= 0.5f, 60, "half the flight");
        // Halfway along a curve bent toward the pull point.
        Assert.True(Vector3.Distance(new Vector3(5, 10, 0), main.transform.position) < 0.3f, "the camera at " + main.transform.position);
        RunUntil(() => dolly.timer >= 1f, 60, "the end of the flight");
        // At the end it sits exactly on the end point, turned to a yaw of 90.
        Assert.Equal(new Vector3(0, 10, 10), main.transform.position);
        Assert.Equal(90f, main.transform.eulerAngles.y, 3);
        AssertNoErrors();
    }

    [Fact]
    public void TestingControlsQuitAndLoadTheNextLevelForEnoughCoins()
    {
        TestingControls controls = null;
        // The controls load Level2 only once at least 5 coins are held.
        StartWorld(2, () => controls = Example.Scenes.TestingControls("Level2", 5));
        var save = scrGameSaveManager.instance.gameData.generalGameData;
        // Set after the world starts, so the next key sees 4 coins.
        save.coinAmount = 4;

        // With 4 of 5 coins, 9 plays the error sound and the scene stays TestWorld.
        Tap("9");
        Assert.True(controls.audioError.isPlaying);
        Assert.Equal("TestWorld", SceneManager.GetActiveScene().name);

        Tap("escape");
        // Escape asks the engine to quit rather than loading a scene.
        Assert.True(EngineHost.QuitRequested);

        save.coinAmount = 5;
        Tap("9");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        AssertNoErrors();
    }

    [Fact]
    public void TheBenchmarkFliesItsPathAndLogsTheFrameRateAndItsAverage()
    {
        scrBenchmarkTester tester = null;
        DrawCallText fps = null;
        StartWorld(2, () =>
        {
            tester = Example.Scenes.BenchmarkTester(new Vector3(0, 5, 0), new Vector3(0, 0, 4), 2, 1);
            fps = Example.Scenes.DrawCallText();
        });
        var player = MyCharacterController.instance;
        var cam = PlayerCamera.instance;

        // Waits for the average line before reading the samples and the positions.
        RunUntil(() => EngineHost.LogLines.Any(l => l.StartsWith("FPS Avrage")), 240, "the average");
        // The camera rides the flying point, and the player is pinned to it.
        Assert.Same(tester.transform, cam.transform.parent);
        Assert.Equal(tester.transform.position, cam.transform.position);
        Assert.True(tester.transform.position.z > 10f);
        Assert.True(Vector3.Distance(tester.transform.position, player.transform.position) < 0.2f, "the player at " + player.transform.position);
        Assert.True(player.blockMovement);

        var samples = EngineHost.LogLines.Where(l => l.StartsWith("FPS ") && !l.StartsWith("FPS Avrage")).ToList();
        // Exactly three samples, numbered 0 to 2, each written as "FPS n: " followed by the value.
        Assert.Equal(new[] { "FPS 0: ", "FPS 1: ", "FPS 2: " }, samples.Select(l => l.Substring(0, l.IndexOf(':') + 2)));
        // Parsed with the current culture, so a decimal comma parses wherever the running culture
        // uses one.
        var values = samples.Select(l => double.Parse(l.Substring(l.IndexOf(':') + 2), CultureInfo.CurrentCulture)).ToList();
        Assert.All(values, v => Assert.InRange(v, 50, 61));
        // The logged average must match the mean of the three samples to six places.
        var average = double.Parse(EngineHost.LogLines.Single(l => l.StartsWith("FPS Avrage")).Substring("FPS Avrage: ".Length), CultureInfo.CurrentCulture);
        Assert.Equal(values.Average(), average, 6);

        // The frame-rate text shows the same loop's rate with the fraction dropped (1 / (1/60f) is just under 60).
        Assert.Equal("FPS: 59", fps.GetComponentInChildren<TextMeshProUGUI>().text);
        AssertNoErrors();
    }

    [Fact]
    public void TheBuildManagerTakesTheCatalogsPlaceAsItsHomeAtStart()
    {
        scrBuildManager build = null;
        StartWorld(2, () => build = Example.Scenes.BuildManager(new Vector3(0, 2, 0), 3));

        // At start, the home position is taken from where the catalog's parent was placed, (0, 2,
        // 0).
        Assert.Equal(new Vector3(0, 2, 0), build.catalogItemsParentHomePosition);
        AssertNoErrors();
    }
}
