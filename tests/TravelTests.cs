/*
 * Drives the game's travel and progression end to end: the train map, kiosk purchases, the ending
 * screen, level barriers with announced waves, and the title screen with its scene switcher. A
 * test that seeds a save calls WriteSave before StartWorld, so the world begins from those values.
 * StartWorld's builder lambda places the scene objects and hands them to locals the test can
 * inspect. Input goes through InputSystemHost and time passes through EngineHost and RunUntil,
 * which waits for a condition within a limit and names what it waited for. Results are checked in
 * the live data and again in the written save file.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class TravelTests : GameTest
{

    /// <summary>
    /// An expression-bodied property that reads through the save manager singleton on every access,
    /// so it still gives current data after a scene change replaces what was loaded.
    /// </summary>
    static GeneralGameData Progress => scrGameSaveManager.instance.gameData.generalGameData;

    [Fact]
    public void TheTrainMapTakesThePlayerToAnotherUnlockedLevel()
    {
        WriteSave(data =>
        {
            // The coin and cassette flags in worldsData[3] drive the map's text for the level 4
            // entry: two coin flags give "2 / " plus coinsPerLevel[3], and one cassette flag gives
            // "1 / " plus cassettesPerLevel[3].
            data.generalGameData.unlockedLevels[4] = true;
            data.worldsData[3].coinFlags.AddRange(new[] { "coin1", "coin2" });
            data.worldsData[3].cassetteFlags.Add("cassette1");
        });
        scrTrainMap map = null;
        // Holding w until mapIsActive is how the player reaches this map. The key is released once
        // it opens so later taps go only to the map.
        var player = StartWorld(2, () => map = Example.Scenes.TrainMap(new Vector3(0, 1, 4)));

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => map.mapIsActive, 120, "the map opened");
        InputSystemHost.Release("<Keyboard>/w");
        Assert.True(player.blockMovementInput);
        // The cursor opens on the world the player is standing in.
        Assert.Equal(scrWorldSaveDataContainer.instance.worldIndex, map.levelSelected);

        // Level 3 (map index 2) is locked, so the step right lands on level 4 (map index 3).
        Tap("<Keyboard>/d");
        Assert.Equal(3, map.levelSelected);
        Assert.Equal("2 / " + levelData.coinsPerLevel[3], map.coinsTextmesh.text);
        Assert.Equal("1 / " + levelData.cassettesPerLevel[3], map.cassetesTextmesh.text);
        Assert.Equal("Level 4", map.levelTitleTextmesh.text);

        Tap("<Keyboard>/e");
        // The goal holds the level number 4, not the map index 3. Level25 comes up first as the
        // ride, then Level4.
        Assert.Equal(4, SystemMaster.mapSceneGoal);
        RunUntil(() => SceneManager.GetActiveScene().name == "Level25", 600, "the train ride");
        RunUntil(() => SceneManager.GetActiveScene().name == "Level4", 900, "the arrival in level 4");
        // Progress is read only after the arriving world has loaded, so currentLevel is checked in
        // its final state.
        RunUntil(() => scrWorldSaveDataContainer.instance != null && scrWorldSaveDataContainer.instance.worldLoaded, 60, "the level's world");

        Assert.Equal(4, Progress.currentLevel);
        Assert.Equal(4, SavedFile().generalGameData.currentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void ConfirmingTheLevelThePlayerIsInOnlyClosesTheMap()
    {
        scrTrainMap map = null;
        var player = StartWorld(2, () => map = Example.Scenes.TrainMap(new Vector3(0, 1, 4)));
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => map.mapIsActive, 120, "the map opened");
        InputSystemHost.Release("<Keyboard>/w");

        Tap("<Keyboard>/e");
        // The map hides at once on the tap, but it only turns inactive and frees movement later.
        // The 1.1 seconds of run time cover that gap, and the goal stays 0 because no train is
        // called.
        Assert.False(map.mapHider.visible);
        EngineHost.RunFor(1.1f);
        Assert.False(map.mapIsActive);
        Assert.False(player.blockMovementInput);
        Assert.False(scrTrainManager.instance.isLoadingNewScene);
        Assert.Equal(0, SystemMaster.mapSceneGoal);
        AssertNoErrors();
    }

    [Fact]
    public void AKioskSellsTheNextLevelForItsPriceInCoins()
    {
        // The save holds exactly the price, which is the lowest amount that still allows the
        // purchase. After the sale the balance is price − price = 0.
        int price = levelData.levelPrices[3];
        WriteSave(data => data.generalGameData.coinAmount = price);
        scrKioskManager kiosk = null;
        StartWorld(2, () => kiosk = Example.Scenes.Kiosk(new Vector3(0, 0, 4), 2));
        EngineHost.Frames(2);
        Assert.True(kiosk.NPCbuy.activeSelf);
        Assert.False(kiosk.NPCnomoney.activeSelf);
        Assert.Equal(price + "/" + price, kiosk.textMesh.text);
        Assert.Equal(new[] { kiosk.noteEnough }, scrNotificationDisplayer.instance.notificationQueue);

        TalkTo("kioskBuy");
        Assert.True(Progress.unlockedLevels[3]);
        Assert.Equal(0, Progress.coinAmount);
        Assert.True(kiosk.NPCbought.activeSelf);
        Assert.True(kiosk.fixedElevator.activeSelf);
        Assert.False(kiosk.brokenElevator.activeSelf);

        // The ride to level 3, with its phone call on the way.
        RunUntil(() => SceneManager.GetActiveScene().name == "InsideTrain3", 600, "the train ride");
        var saved = SavedFile().generalGameData;
        Assert.True(saved.unlockedLevels[3]);
        Assert.Equal(0, saved.coinAmount);
        // A save written during the ride records the train scene index for level 3 rather than 3
        // itself. This save is kept as rideSave so the second run can start from it.
        Assert.Equal(levelData.trainSceneIndexes[3], saved.currentLevel);
        string rideSave = File.ReadAllText(SavePath);
        RideToLevel3();

        // A start from the save made during the ride goes on the same way.
        NewRun();
        File.WriteAllText(SavePath, rideSave);
        Example.Scenes.RegisterAll();
        SceneManager.LoadScene("Boot");
        RideToLevel3();

        // Shared by both runs. alreadyTalking is true because the phone call's textbox is already
        // open when the wait ends. WaitForSave comes between the live check and the file check
        // because the file may be written after currentLevel changes.
        void RideToLevel3()
        {
            RunUntil(() => scrTextbox.instance != null && scrTextbox.instance.isOn, 900, "the phone call");
            TalkTo("trainPhoneCall", alreadyTalking: true);
            RunUntil(() => SceneManager.GetActiveScene().name == "Level3", 900, "the arrival in level 3");
            Assert.Equal(3, Progress.currentLevel);
            WaitForSave();
            Assert.Equal(3, SavedFile().generalGameData.currentLevel);
            AssertNoErrors();
        }
    }

    [Fact]
    public void AKioskRefusesTheSaleWithoutEnoughCoins()
    {
        // One coin below the price is the closest case that must still be refused, and it shows
        // the noteAlmost notification instead of noteEnough.
        WriteSave(data => data.generalGameData.coinAmount = levelData.levelPrices[3] - 1);
        scrKioskManager kiosk = null;
        StartWorld(2, () => kiosk = Example.Scenes.Kiosk(new Vector3(0, 0, 4), 2));
        EngineHost.Frames(2);
        Assert.True(kiosk.NPCnomoney.activeSelf);
        Assert.False(kiosk.NPCbuy.activeSelf);
        Assert.True(kiosk.brokenElevator.activeSelf);
        Assert.Equal(new[] { kiosk.noteAlmost }, scrNotificationDisplayer.instance.notificationQueue);

        TalkTo("kioskNoMoney");
        // The checks wait for the textbox to close, so that nothing bought, spent, saved or loaded
        // on dismissal slips past. The scene stays TestWorld.
        RunUntil(() => !scrTextbox.instance.isOn, 300, "the textbox closed");

        Assert.False(Progress.unlockedLevels[3]);
        Assert.Equal(levelData.levelPrices[3] - 1, Progress.coinAmount);
        Assert.True(kiosk.NPCnomoney.activeSelf);
        Assert.Equal("TestWorld", SceneManager.GetActiveScene().name);
        Assert.False(SavedFile().generalGameData.unlockedLevels[3]);
        AssertNoErrors();
    }

    [Fact]
    public void TheEndingTakesTheTrainBackOnceTheCreditsHaveRun()
    {
        scrEndingScreen ending = null;
        // The ending screen is built to send the train to level 7, which is the scene and saved
        // level checked at the end.
        StartWorld(2, () => ending = Example.Scenes.EndingScreen(new Vector3(0, 0, 4), 7));

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => ending.cameraArea.isOn, 120, "the ending's camera");
        InputSystemHost.Release("<Keyboard>/w");
        Assert.Equal(PlayerCamera.States.Passive, PlayerCamera.instance.state);

        // The logo has shown for its time, but the credits still roll: the train waits for them.
        EngineHost.RunFor(ending.durationLogoShow + 0.5f);
        Assert.True(scrSpeedRunData.SpeedRunData.onEndingScreen);
        Assert.False(ending.credits.ended);
        Assert.Equal(1f, ending.endingGroup.alpha);
        Assert.False(scrTrainManager.instance.isLoadingNewScene);

        RunUntil(() => ending.credits.ended, 300, "the credits' end");
        RunUntil(() => scrTrainManager.instance.isLoadingNewScene, 120, "the logo faded and the train called");
        RunUntil(() => SceneManager.GetActiveScene().name == "Level7", 600, "the train to level 7");
        Assert.Equal(7, SavedFile().generalGameData.currentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void ProgressTakesBarriersAwayAndAWaveBringsItsContent()
    {
        WriteSave(data => data.generalGameData.unlockedLevels[3] = true);
        scrCheckForLevelUnlock open = null, closed = null;
        scrWaveCheck content = null, leftovers = null, later = null;
        StartWorld(2, () =>
        {
            // Only level 3 is unlocked in the save. The Unity null check on open holds because its
            // barrier is destroyed, while the barrier for level 4 remains.
            open = Example.Scenes.LevelBarrier(new Vector3(10, 0, 0), 3);
            closed = Example.Scenes.LevelBarrier(new Vector3(-10, 0, 0), 4);
            // With true, the objects start hidden and appear with wave1. With false, they start
            // shown and are hidden by it. Objects tied to wave2 stay hidden until their own wave.
            content = Example.Scenes.WaveContent(scrWaveCheck.Waves.wave1, true, "NewVisitor");
            leftovers = Example.Scenes.WaveContent(scrWaveCheck.Waves.wave1, false, "Scaffolding");
            later = Example.Scenes.WaveContent(scrWaveCheck.Waves.wave2, true, "LaterVisitor");
            Example.Scenes.WaveAnnouncer(new Vector3(0, 0, 4), scrTriggerWave.Waves.wave1);
        });
        Assert.True(open == null, "the barrier of an unlocked level is gone");
        Assert.False(closed == null, "the barrier of a locked level stands");
        Assert.False(content.affectedObjects[0].activeSelf);
        Assert.True(leftovers.affectedObjects[0].activeSelf);

        TalkTo("waveNews");
        RunUntil(() => content.affectedObjects[0].activeSelf, 10, "the wave's content");
        Assert.False(leftovers.affectedObjects[0].activeSelf);
        Assert.False(later.affectedObjects[0].activeSelf);
        var saved = SavedFile().generalGameData;
        Assert.True(saved.wave1);
        Assert.False(saved.wave2);
        Assert.Equal(new[] { false, true, true, true, false }, saved.newIconLevels.Take(5));

        // the second wave, started later in the same scene, brings its content too
        EngineHost.Build(() => Example.Scenes.WaveAnnouncer(new Vector3(0, 0, 9), scrTriggerWave.Waves.wave2));
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => MyCharacterController.instance.transform.position.z > 7.5f, 120, "the second announcer");
        InputSystemHost.Release("<Keyboard>/w");
        TalkTo("waveNews");
        RunUntil(() => later.affectedObjects[0].activeSelf, 10, "the second wave's content");
        Assert.True(SavedFile().generalGameData.wave2);
        AssertNoErrors();
    }

    [Fact]
    public void APressOnTheTitleAndTheSceneSwitcherLoadScenes()
    {
        // SystemMaster is built before the first scene loads. PressStart is wired to continue to
        // Level2.
        Example.Scenes.RegisterAll();
        EngineHost.RegisterScene("PressStart", () => Example.Scenes.PressToNextScene("Level2"));
        // foreach gives each iteration its own level variable, so each registered lambda builds
        // its own level.
        foreach (var level in new[] { 2, 3 })
            EngineHost.RegisterScene(levelData.sceneNames[level], () => { Example.Scenes.Level(level); Example.Scenes.SceneSwitcher(); });
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        SceneManager.LoadScene("PressStart");
        EngineHost.Frames(2);
        var press = Object.FindObjectOfType<scrPressToNextScene>();

        Tap("<Keyboard>/e");
        // A fade alpha above zero right after the tap shows the transition has started, before
        // Level2 becomes active within the limit.
        Assert.True(press.fadeImage.color.a > 0);
        RunUntil(() => SceneManager.GetActiveScene().name == "Level2", 90, "the scene after the title");

        // The switcher's Next and Back buttons step between the two registered levels, and each
        // switch takes effect within two frames.
        EngineHost.ClickGUI("Next");
        EngineHost.Frames(2);
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        EngineHost.ClickGUI("Back");
        EngineHost.Frames(2);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        AssertNoErrors();
    }
}
