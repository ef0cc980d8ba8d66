/*
 * Drives the save through scrGameSaveManager and scrWorldSaveDataContainer. Each test writes a
 * JSON save at SavePath or leaves none, builds a scene, runs frames until the save has loaded,
 * then checks the in-memory GameData and the file written back. The earlier save holds two worlds,
 * and world n reads and writes worldsData[n - 1], so StartWorld(2) works on the second entry.
 * Writes run outside the frame loop, so tests wait with WaitForSave or on the manager's task
 * before reading the file. The delete test reaches its popup by clicking through the main menu,
 * the options and the savegame tab in that order.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

public class SaveTests : GameTest
{

    /// <summary>A save from an earlier run, as the engine wrote it: two worlds with coins, letters and a graffiti paint.</summary>
    const string EarlierSave = @"{""worldsData"":[
        {""coinFlags"":[""0|coinTree""],""cassetteFlags"":[],""fishFlags"":[],""letterFlags"":[""stamp|0|frog|1|2""],""conversationFlags"":[],""miscFlags"":[],
         ""graffitiPaints"":[],""volleyHighscore"":0,""bugAmount"":0,""keyAmount"":0,""bugsStatus"":[],""talkStatus"":[]},
        {""coinFlags"":[""1|coinRoof"",""1|coinWell""],""cassetteFlags"":[],""fishFlags"":[],""letterFlags"":[""stamp|1|cat|3|4""],""conversationFlags"":[],""miscFlags"":[],
         ""graffitiPaints"":[{""position"":{""x"":1.5,""y"":2.0,""z"":-3.0},""angle"":90.0,""sprayIndex"":2,""color"":0.25,""size"":1.5}],
         ""volleyHighscore"":12,""bugAmount"":0,""keyAmount"":1,""bugsStatus"":[],""talkStatus"":[]}],
      ""generalGameData"":{""currentLevel"":1,""coinAmount"":7,""handsomeFrogs"":[true],""unlockedLevels"":[true,true]}}";

    [Fact]
    public void NewGameWritesTheSaveFile()
    {
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        // loaded turns true once the manager has read or created the save; here there is no file
        // at SavePath, so a fresh one is written.
        RunUntil(() => scrGameSaveManager.instance.loaded, 10, "the save loaded");

        Assert.True(File.Exists(SavePath));
        var written = JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        // A fresh save holds 16 world entries and 16 level slots, the same lengths the padded
        // lists reach when an older save loads.
        Assert.Equal(16, written.worldsData.Count);
        Assert.Equal(16, written.generalGameData.unlockedLevels.Count);
        AssertNoErrors();
    }

    [Fact]
    public void AWorldLoadsTheSaveAndTheLoopWritesItsNewFlag()
    {
        // The earlier save has two world entries, and StartWorld(2) loads the second, which is why
        // the container shows the roof and well coins.
        File.WriteAllText(SavePath, EarlierSave);
        StartWorld(2);
        var world = scrWorldSaveDataContainer.instance;
        var general = scrGameSaveManager.instance.gameData.generalGameData;
        Assert.Equal(new[] { "1|coinRoof", "1|coinWell" }, world.coinFlags);
        Assert.Equal(new[] { "stamp|1|cat|3|4" }, world.letterFlags);
        Assert.Equal(7, general.coinAmount);
        Assert.Equal(1, general.currentLevel);
        // The level lists are padded: the first slot past the saved ones unlocks.
        Assert.Equal(new[] { true, true, true, false }, general.unlockedLevels.Take(4));
        Assert.Equal(16, general.unlockedLevels.Count);

        // Change the loaded world, then SaveWorld; the write happens later, so WaitForSave comes
        // before the file is read.
        world.coinFlags.Add("1|coinBench");
        world.keyAmount = 2;
        world.SaveWorld();
        WaitForSave();

        var saved = SavedFile();
        // The file is padded to 16 worlds, world 0's flags stay as loaded, and the graffiti paint
        // keeps every field.
        Assert.Equal(16, saved.worldsData.Count);
        Assert.Equal(new[] { "1|coinRoof", "1|coinWell", "1|coinBench" }, saved.worldsData[1].coinFlags);
        Assert.Equal(2, saved.worldsData[1].keyAmount);
        Assert.Equal(12, saved.worldsData[1].volleyHighscore);
        Assert.Equal(new[] { "0|coinTree" }, saved.worldsData[0].coinFlags);
        Assert.Equal(new[] { "stamp|0|frog|1|2" }, saved.worldsData[0].letterFlags);
        var paint = Assert.Single(saved.worldsData[1].graffitiPaints);
        Assert.Equal(new Vector3(1.5f, 2f, -3f), paint.position);
        Assert.Equal((90f, 2, 0.25f, 1.5f), (paint.angle, paint.sprayIndex, paint.color, paint.size));
        Assert.Equal(7, saved.generalGameData.coinAmount);
        Assert.Equal(1, saved.generalGameData.currentLevel);
        // handsomeFrogs was saved with one entry and comes back padded to 12, with the saved true
        // still first.
        Assert.Equal(12, saved.generalGameData.handsomeFrogs.Count);
        Assert.True(saved.generalGameData.handsomeFrogs[0]);

        // The loop's snapshot shares no list with the game's data, and flags go to bits and back.
        var snapshot = scrGameSaveManager.instance.copiedGameData.generalGameData;
        general.handsomeFrogs[1] = true;
        general.snailBoughtClothes.Add(true);
        Assert.False(snapshot.handsomeFrogs[1]);
        Assert.DoesNotContain(true, snapshot.snailBoughtClothes);
        // A worked round trip: 10 turned into a bool list and back into an integer gives 10 again.
        Assert.Equal(10, world.BoolListToInt(world.IntToBoolList(10)));
        AssertNoErrors();
    }

    [Fact]
    public void AFileThatIsNotJsonKeepsTheDefaultsAndIsKeptBesideTheNewOne()
    {
        // The text is not JSON, so the load keeps the default GameData, writes a new file, and
        // leaves the old text in a .bak file beside it.
        File.WriteAllText(SavePath, "NikoSave v1: coins=7; level=3");
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        RunUntil(() => scrGameSaveManager.instance.loaded, 10, "the save loaded");

        var data = scrGameSaveManager.instance.gameData;
        Assert.Equal(0, data.generalGameData.coinAmount);
        Assert.Equal(16, data.worldsData.Count);
        var written = SavedFile();
        Assert.Equal(16, written.worldsData.Count);
        // A currentLevel of 0 and a coinAmount of 0 are the defaults, not values from the
        // unreadable file.
        Assert.Equal(0, written.generalGameData.currentLevel);
        Assert.Equal("NikoSave v1: coins=7; level=3", File.ReadAllText(SavePath + ".bak"));
        AssertNoErrors();
    }

    [Fact]
    public void ANewGameKeepsTheHandsomeFrogMetInThisWorld()
    {
        scrHandsomefrogSaver frog = null;
        // World 4 maps to handsomeFrogs[3]; the frog stands one unit ahead of the player, so
        // holding E starts the talk.
        StartWorld(4, () => frog = Example.Scenes.HandsomeFrog(new Vector3(0, 0, 1)));

        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => !frog.textboxTrigger.isNewConversation, 30, "the talk with the frog");
        InputSystemHost.Release("<Keyboard>/e");
        EngineHost.Frames(2);

        var frogs = scrGameSaveManager.instance.gameData.generalGameData.handsomeFrogs;
        Assert.True(frogs[3]);
        // Only this world's slot is set.
        Assert.Equal(1, frogs.Count(met => met));
        AssertNoErrors();
    }

    /// <summary>Clicks a menu button with the mouse and runs frames until its press animation has run its action.</summary>
    static void Click(CustomButton button, System.Func<bool> done, string what)
    {
        // The click starts the button's press. done is polled for at most 60 frames, and 20 more
        // frames run once it holds before the caller goes on.
        button.OnPointerClick(new PointerEventData(EventSystem.current));
        RunUntil(done, 60, what);
        EngineHost.Frames(20);
    }

    [Fact]
    public void TheDeletePopupClearsTheSaveBehindTheWipe()
    {
        File.WriteAllText(SavePath, EarlierSave);
        StartWorld(2, () => Example.Scenes.PauseMenu());
        var before = scrGameSaveManager.instance.gameData;
        InputSystemHost.Press("<Keyboard>/escape");
        RunUntil(() => MainMenu.Instance.IsOpen, 10, "the main menu");
        InputSystemHost.Release("<Keyboard>/escape");
        EngineHost.Frames(20);
        var options = (OptionsMenu)MainMenu.Instance.OptionsMenu;
        Click(MainMenu.Instance.OptionsButton, () => options.IsOpen, "the options");
        Click(options.SavegameButton, () => options.SavegameMenu.IsOpen, "the savegame tab");
        var delete = options.SavegameMenu.GetComponentInChildren<ButtonContainer>();
        // The delete button opens its popup through scrOpenMenu, whose Target is the popup
        // confirmed below.
        var popup = (SavegameDeleterPopupMenu)delete.GetComponent<scrOpenMenu>().Target;
        Click(delete.Button, () => popup.IsOpen, "the popup");

        GameData underTheWipe = null;
        // ??= keeps only the GameData seen at the first screenObscured, the moment the wipe has
        // covered the screen.
        scrTransitionManager.instance.screenObscured.AddListener(() => underTheWipe ??= scrGameSaveManager.instance.gameData);
        popup.OKButton.OnPointerClick(new PointerEventData(EventSystem.current));
        // The clear swaps in a new GameData object, so a change of reference marks the end of the
        // reset.
        RunUntil(() => scrGameSaveManager.instance.gameData != before, 120, "the save cleared");

        // The screen was covered while the old save was still there.
        Assert.Same(before, underTheWipe);
        Assert.Equal(0, MenuHelpers.GetActiveMenuCount());
        WaitForSave();
        var saved = SavedFile();
        // The written save is a fresh game: no coins, an empty coin list in every world, and the
        // frog list at its 12 entries.
        Assert.Equal(0, saved.generalGameData.coinAmount);
        Assert.Equal(20, saved.generalGameData.currentLevel);
        Assert.All(saved.worldsData, w => Assert.Empty(w.coinFlags));
        Assert.Equal(12, saved.generalGameData.handsomeFrogs.Count);
        AssertNoErrors();
    }

    [Fact]
    public void QuittingWaitsForTheRunningWriteAndWritesTheLastChange()
    {
        StartWorld(2);
        scrWorldSaveDataContainer.instance.coinFlags.Add("1|coinRoof");
        scrWorldSaveDataContainer.instance.SaveWorld();
        // IsDirty clears when the background loop takes the pending change, so from here the first
        // write is under way.
        RunUntil(() => !scrGameSaveManager.IsDirty, 200, "the write started");
        // A coin taken before the check loop's next pass.
        scrWorldSaveDataContainer.instance.coinFlags.Add("1|coinWell");
        // This marks the save dirty again while the first write may still be running.
        scrWorldSaveDataContainer.instance.SaveWorld();

        // Quit has to wait for SaveGameTask and then write the second change, so the file read
        // next holds both coins.
        Application.Quit();

        Assert.True(scrGameSaveManager.instance.SaveGameTask.IsCompleted);
        var saved = JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        Assert.Equal(new[] { "1|coinRoof", "1|coinWell" }, saved.worldsData[1].coinFlags);
        AssertNoErrors();
    }
}
