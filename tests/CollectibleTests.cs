/*
 * Checks pickups, their HUD counters and their saving in the running game. Each test calls
 * StartWorld with its own extra scene objects, moves the player by pressing keys, and steps frames
 * with RunUntil or EngineHost until a condition holds. It then checks three things: the live
 * objects, the counters' alpha or hider, and the save read back through SavedFile. Saved flags
 * carry over a scene reload within one test, which is how the reload checks show a taken coin or
 * bug staying gone. Two tests clear scrLevelIntroduction.isOn themselves before expecting
 * notifications or the Hud button.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class CollectibleTests : GameTest
{

    /// <summary>
    /// Reads the in-memory general game data held by the save manager. The tests compare it with
    /// SavedFile's copy to show a pickup reached both.
    /// </summary>
    static GeneralGameData General => scrGameSaveManager.instance.gameData.generalGameData;

    [Fact]
    public void WalkingIntoACoinAndACassetteSavesThemAndShowsTheirCounters()
    {
        // The coin sits at x -0.7 and the cassette at x 0.7, both at z 3, so one straight walk
        // forward along z reaches both.
        var player = StartWorld(2, () =>
        {
            Example.Scenes.Coin(new Vector3(-0.7f, 0, 3), "coinPier");
            Example.Scenes.Cassette(new Vector3(0.7f, 0, 3), "cassetteRoof");
        });
        var coins = Object.FindObjectOfType<scrCoinDisplayer>();
        var cassettes = Object.FindObjectOfType<scrCassetteDisplayer>();
        // Both counters start hidden, at alpha 0, before anything is picked up.
        Assert.Equal(0f, coins.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, cassettes.GetComponent<CanvasGroup>().alpha);

        InputSystemHost.Press("<Keyboard>/w");
        // The touch is detected by the scrObtainCoin and scrObtainCassette objects appearing; the
        // next lines check that the scrCoin and scrCassette objects are gone by then.
        RunUntil(() => Object.FindObjectOfType<scrObtainCoin>() != null && Object.FindObjectOfType<scrObtainCassette>() != null, 240, "the coin and the cassette touched");
        InputSystemHost.Release("<Keyboard>/w");
        Assert.Null(Object.FindObjectOfType<scrCoin>());
        Assert.Null(Object.FindObjectOfType<scrCassette>());
        // Recording the flags in scrWorldSaveDataContainer is waited for separately, as it need
        // not happen in the same frame as the touch.
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("coinPier") && scrWorldSaveDataContainer.instance.cassetteFlags.Contains("cassetteRoof"), 240, "the pickups recorded");
        EngineHost.Frame();
        // While the pickups are shown the player is held by blockMovementInput. coinAmountTotal
        // rises along with coinAmount.
        Assert.True(player.blockMovementInput);
        Assert.Equal(1, General.coinAmount);
        Assert.Equal(1, General.coinAmountTotal);
        Assert.Equal(1, General.cassetteAmount);
        Assert.Equal(1f, coins.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("1", coins.textMesh.text);
        Assert.Equal(1f, cassettes.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("1", cassettes.textMesh.text);

        // The world started as 2 keeps its flags under worldsData[1], while the counts sit in
        // generalGameData.
        var saved = SavedFile();
        Assert.Equal(new[] { "coinPier" }, saved.worldsData[1].coinFlags);
        Assert.Equal(new[] { "cassetteRoof" }, saved.worldsData[1].cassetteFlags);
        Assert.Equal(1, saved.generalGameData.coinAmount);
        Assert.Equal(1, saved.generalGameData.cassetteAmount);

        // once both are put away, the player is free and the counters hide
        RunUntil(() => !player.blockMovementInput, 300, "the player released");
        // Half a second after the player is let go gives the counters time to fade back to alpha
        // 0.
        EngineHost.RunFor(0.5f);
        Assert.Equal(0f, coins.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, cassettes.GetComponent<CanvasGroup>().alpha);
        AssertNoErrors();
    }

    [Fact]
    public void ACollectedCoinStaysGoneWhenTheWorldIsLoadedAgain()
    {
        StartWorld(2, () => Example.Scenes.Coin(new Vector3(0, 0, 3), "coinPier"));
        InputSystemHost.Press("<Keyboard>/w");
        // The coin lies straight ahead, so holding W until its flag is recorded is enough to take
        // it.
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("coinPier"), 480, "the coin recorded");
        InputSystemHost.Release("<Keyboard>/w");

        // Reloading TestWorld rebuilds the world container. The wait is for a new instance with
        // worldLoaded set, plus two frames, before anything is checked.
        SceneManager.LoadScene("TestWorld");
        RunUntil(() => scrWorldSaveDataContainer.instance != null && scrWorldSaveDataContainer.instance.worldLoaded, 60, "the world again");
        EngineHost.Frames(2);
        MenuHelpers.SetMouseInputEnabled(false);
        // The coin is left out of the reloaded world because its coinPier flag is already saved.
        Assert.Null(Object.FindObjectOfType<scrCoin>());

        InputSystemHost.Press("<Keyboard>/w");
        EngineHost.RunFor(1f);
        InputSystemHost.Release("<Keyboard>/w");
        // Walking over the old spot for a second spawns no scrObtainCoin, and coinAmount stays 1,
        // so the coin is not counted twice.
        Assert.Null(Object.FindObjectOfType<scrObtainCoin>());
        Assert.Equal(1, General.coinAmount);
        AssertNoErrors();
    }

    [Fact]
    public void AnAppleAndABugAreTakenByTouchAndShownOnTheirCounters()
    {
        // The apple is at z 3 and the bug at z 6, so walking forward takes the apple first and
        // then the bug, the order the waits below expect.
        StartWorld(2, () =>
        {
            Example.Scenes.Apple(new Vector3(0, 0.5f, 3));
            Example.Scenes.Bug(new Vector3(0, 0, 6));
        });
        var apples = Object.FindObjectOfType<scrAppleDisplayer>();
        var bugs = Object.FindObjectOfType<scrBugDisplayer>();

        InputSystemHost.Press("<Keyboard>/w");
        // The apple count lives in the general data, but the bug count lives in the world
        // container; the save checks below read them from generalGameData and worldsData[1]
        // respectively.
        RunUntil(() => General.appleAmount == 1, 240, "the apple taken");
        EngineHost.Frame();
        Assert.True(apples.hider.visible);
        Assert.Equal("1", apples.textMesh.text);
        RunUntil(() => scrWorldSaveDataContainer.instance.bugAmount == 1, 240, "the bug caught");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frame();
        // The bug displayer's hider and text are fetched as components rather than through fields,
        // unlike the apple displayer.
        Assert.True(bugs.GetComponent<scrUIhider>().visible);
        Assert.Equal("1", bugs.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(1, General.appleAmount);

        var saved = SavedFile();
        Assert.Equal(1, saved.generalGameData.appleAmount);
        Assert.Equal(1, saved.worldsData[1].bugAmount);
        // After 2.5 more seconds the apple object is gone and both counters are hidden again.
        EngineHost.RunFor(2.5f);
        Assert.Null(Object.FindObjectOfType<scrApple>());
        Assert.False(apples.hider.visible);
        Assert.False(bugs.GetComponent<scrUIhider>().visible);

        // the caught bug is not there to be caught again on the next visit
        LoadTestWorldAgain();
        Assert.Null(Object.FindObjectOfType<scrBugCatchable>());
        AssertNoErrors();
    }

    /// <summary>
    /// Reloads TestWorld the same way as the coin test: load the scene, wait for a loaded world
    /// container, then two more frames. The bug and butterfly tests use it to check what the next
    /// visit leaves out.
    /// </summary>
    static void LoadTestWorldAgain()
    {
        SceneManager.LoadScene("TestWorld");
        RunUntil(() => scrWorldSaveDataContainer.instance != null && scrWorldSaveDataContainer.instance.worldLoaded, 60, "the world again");
        EngineHost.Frames(2);
    }

    [Fact]
    public void AButterflySwitchedOffAndOnIsCaughtOnApproachAndStaysCaught()
    {
        scrBugButterfly butterfly = null;
        StartWorld(2, () => butterfly = Example.Scenes.Butterfly(new Vector3(0, 0.5f, 5)));
        // The butterfly is switched off for a frame and back on before the walk, so catching is
        // checked after it has been re-enabled.
        butterfly.gameObject.SetActive(false);
        EngineHost.Frame();
        butterfly.gameObject.SetActive(true);

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => scrWorldSaveDataContainer.instance.bugAmount == 1, 240, "the butterfly caught");
        InputSystemHost.Release("<Keyboard>/w");
        // Once caught, the butterfly's functionality object is switched off.
        Assert.False(butterfly.functionality.activeSelf);

        LoadTestWorldAgain();
        Assert.Null(Object.FindObjectOfType<scrBugButterfly>());
        // After the reload there is no butterfly, and the saved bug count is still 1, not 2.
        Assert.Equal(1, SavedFile().worldsData[1].bugAmount);
        AssertNoErrors();
    }

    [Fact]
    public void NotificationsShowNewestFirstAndATimedOneRunsOut()
    {
        StartWorld(2, () =>
        {
            // By the checks below, noteWelcome arrives first and stays, while noteFishing arrives
            // second and is the timed one.
            Example.Scenes.Note("noteWelcome", 0, false);
            Example.Scenes.Note("noteFishing", 1, true, 1);
        });
        // as the level's introduction leaves it when it ends; notifications wait for that
        scrLevelIntroduction.isOn = false;
        var notes = scrNotificationDisplayer.instance;

        // A queue count of 1 means the first note is being shown. It counts as typed once
        // maxVisibleCharacters reaches the text length, and as slid in once the group's alpha is
        // 1.
        RunUntil(() => notes.notificationQueue.Count == 1, 30, "the first note");
        RunUntil(() => notes.textMesh.maxVisibleCharacters >= notes.textMesh.text.Length, 120, "the first note typed");
        Assert.Equal("Welcome to the island!", notes.textMesh.text);
        RunUntil(() => notes.group.alpha == 1f, 60, "the first note slid in");

        // Newest first: when the second note joins the queue it takes over the text, even though
        // the first note is still queued.
        RunUntil(() => notes.notificationQueue.Count == 2, 60, "the second note");
        Assert.Equal("Try the fishing spot!", notes.textMesh.text);
        // The note's sound is the clip named sndnoteFishing for the key noteFishing.
        Assert.Equal("sndnoteFishing", notes.audioSource.clip.name);

        // the timed one goes after its second; the untimed one stays
        RunUntil(() => notes.notificationQueue.Count == 1, 90, "the timed note gone");
        // Once the timed note leaves, the display falls back to the remaining welcome note.
        Assert.Equal("Welcome to the island!", notes.textMesh.text);
        EngineHost.RunFor(2f);
        Assert.Single(notes.notificationQueue);
        AssertNoErrors();
    }

    [Fact]
    public void TheTwelfthBottleUnlocksItsAchievementAndShowsThePopup()
    {
        // A save with 11 bottles is written to SavePath before the world starts. Picking up the
        // envelope makes the count 12, the count this test expects to unlock BOTTLED_UP.
        var data = new GameData();
        data.generalGameData.bottles = 11;
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
        StartWorld(2, () => Example.Scenes.Envelope(new Vector3(0, 0, 3), "letter2"));
        var popup = AchievementPopup.instance;
        Assert.False(popup.UIhider.visible);

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => General.bottles == 12, 240, "the letter picked up");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frame();

        // The achievement is read back through Steamworks' SteamUserStats, so the unlock has to
        // reach the Steam stats and not only the popup.
        SteamUserStats.GetAchievement("BOTTLED_UP", out bool achieved);
        Assert.True(achieved);
        Assert.True(popup.UIhider.visible);
        Assert.Equal("Bottled Up", popup.nameMesh.text);
        Assert.Equal("sprAchBottledUp", popup.icon.sprite.name);
        Assert.True(popup.audioSource.isPlaying);
        // The unlock is also saved as the achBottledUp flag in generalFlags.
        Assert.Contains("achBottledUp", SavedFile().generalGameData.generalFlags);
        AssertNoErrors();
    }

    [Fact]
    public void TheHudButtonShowsEveryCounterAndHidesThemAgain()
    {
        StartWorld();
        // as the level's introduction leaves it when it ends; the Hud button waits for that
        scrLevelIntroduction.isOn = false;
        // Six counters are checked. The bug displayer and key counter have their scrUIhider
        // fetched as a component, while the others expose a hider field.
        var hiders = new[]
        {
            Object.FindObjectOfType<scrCoinDisplayer>().hider, Object.FindObjectOfType<scrCassetteDisplayer>().hider,
            Object.FindObjectOfType<scrFishDisplayer>().hider, Object.FindObjectOfType<scrAppleDisplayer>().hider,
            Object.FindObjectOfType<scrBugDisplayer>().GetComponent<scrUIhider>(), Object.FindObjectOfType<scrKeyCounter>().GetComponent<scrUIhider>(),
        };
        Assert.All(hiders, h => Assert.False(h.visible));

        // Each tap of Tab toggles all counters together: after half a second they are all at alpha
        // 1, then after the second tap all at 0.
        Tap("<Keyboard>/tab");
        EngineHost.RunFor(0.5f);
        Assert.All(hiders, h => Assert.Equal(1f, h.GetComponent<CanvasGroup>().alpha));

        Tap("<Keyboard>/tab");
        EngineHost.RunFor(0.5f);
        Assert.All(hiders, h => Assert.Equal(0f, h.GetComponent<CanvasGroup>().alpha));
        AssertNoErrors();
    }
}
