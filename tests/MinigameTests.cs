/*
 * Drives each minigame through simulated keyboard input, frame by frame, and then checks the live
 * scene objects and what the save file holds. Each test builds its minigame with a callback passed
 * to StartWorld. It holds keys around RunUntil waits that have frame limits, then asserts, and
 * ends with AssertNoErrors. SavedWorld reads a level's world back from the file the save loop
 * writes. SaveBeforeTheStart writes a save before StartWorld, so the game loads it at the start.
 * ReadToTheEnd clicks through whatever conversation is open.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class MinigameTests : GameTest
{

    /// <summary>The world's data as the save file holds it, once the save loop has written what was marked.</summary>
    WorldData SavedWorld(int level = 1) => SavedFile().worldsData[level];

    /// <summary>Writes a save, before the game starts, whose level 1 world is changed as given.</summary>
    void SaveBeforeTheStart(System.Action<WorldData> change) => WriteSave(data => change(data.worldsData[1]));

    /// <summary>Presses Action box after box until the open conversation ends, then lets the textbox close.</summary>
    static void ReadToTheEnd()
    {
        // The textbox is captured once; the loop condition reads its flags again on every pass.
        var textbox = scrTextbox.instance;
        // The loop stops as soon as the textbox is off or dying, so no further press lands after
        // the last box. The cap of 300 presses bounds a conversation that never ends.
        for (int i = 0; i < 300 && textbox.isOn && !textbox.isDying; i++)
        {
            // Press and release fall on separate frames. The frame with the key up between presses
            // lets each one count as a new press rather than one held key.
            InputSystemHost.Press("<Keyboard>/e");
            EngineHost.Frame();
            InputSystemHost.Release("<Keyboard>/e");
            EngineHost.Frame();
        }
        // Once dying, the textbox can still be open for a while; this waits up to 300 frames for
        // it to turn off.
        RunUntil(() => !textbox.isOn, 300, "the textbox closed");
    }

    [Fact]
    public void VolleyballPassesSetANewHighscoreThatIsSavedAndShown()
    {
        scrVolleyball ball = null;
        StartWorld(2, () => ball = Example.Scenes.Volleyball(new Vector3(0, 1, 2), new Vector3(0, 0, 14), 3));
        // The right-hand highscore starts at "2", so a rally of three passes beats it.
        Assert.Equal("2", ball.highscoreTextRight.text);

        InputSystemHost.Press("<Keyboard>/w");
        // Holding W walks the player forward until currentPass reads 0, the first hit.
        RunUntil(() => ball.currentPass == 0, 120, "the first hit");
        InputSystemHost.Release("<Keyboard>/w");
        RunUntil(() => ball.passHighscore == 3, 900, "three passes in a rally");
        // With the highscore reached, D walks the player sideways until the ball is crashed.
        InputSystemHost.Press("<Keyboard>/d");
        RunUntil(() => ball.crashed, 300, "the ball dropped");
        InputSystemHost.Release("<Keyboard>/d");
        // One more frame lets the save loop write what the crash marked, before the file is read
        // below.
        EngineHost.Frame();

        Assert.Equal(3, SavedWorld().volleyHighscore);
        // After the crash the left texts read a single space, the right score returns to "0", and
        // the right highscore shows the new 3.
        Assert.Equal(" ", ball.highscoreText.text);
        Assert.Equal("3", ball.highscoreTextRight.text);
        Assert.Equal(" ", ball.scoreText.text);
        Assert.Equal("0", ball.scoreTextRight.text);
        AssertNoErrors();
    }

    [Fact]
    public void CatchingTheRequestedBugsBringsOutTheRewardNPC()
    {
        scrBugCatchingMaster challenge = null;
        StartWorld(2, () => challenge = Example.Scenes.BugChallenge(new Vector3(8, 0, 0), 2, new Vector3(0, 0, 3), new Vector3(0, 0, 6)));
        // Before any bug is caught, the quest NPC is out.
        Assert.True(challenge.NPCQuest.activeSelf);

        InputSystemHost.Press("<Keyboard>/w");
        // Walking forward along z passes over both bug positions given to the scene, which raises
        // bugAmount to 2.
        RunUntil(() => scrWorldSaveDataContainer.instance.bugAmount == 2, 180, "both bugs caught");
        InputSystemHost.Release("<Keyboard>/w");
        // One frame for the master to swap the NPCs and for the save loop to write the count.
        EngineHost.Frame();

        Assert.False(challenge.NPCQuest.activeSelf);
        Assert.True(challenge.NPCReward.activeSelf);
        Assert.Equal(2, SavedWorld().bugAmount);
        AssertNoErrors();
    }

    [Fact]
    public void PlantingASeedInEveryPotSolvesTheFlowerPuzzle()
    {
        scrFlowerPuzzleMaster master = null;
        // One seed at z 2 and one pot at z 4, both on the player's straight path forward.
        StartWorld(2, () => master = Example.Scenes.FlowerPuzzle(Vector3.zero, new Vector3(8, 0, 0), new[] { new Vector3(0, 0, 4) }, new[] { new Vector3(0, 0, 2) }));
        var puzzle = master.PuzzleParent.GetComponentInChildren<scrFlowerPuzzle>();
        var pot = puzzle.pots.GetComponentInChildren<scrPot>();
        var seed = puzzle.seeds.GetComponentInChildren<scrCarrable>();

        InputSystemHost.Press("<Keyboard>/w");
        // The seed is picked up on the way, and W stays held until the player is past z 3, close
        // to the pot.
        RunUntil(() => seed.isBeingCarried, 120, "the seed picked up");
        RunUntil(() => MyCharacterController.instance.transform.position.z > 3f, 120, "the player before the pot");
        InputSystemHost.Release("<Keyboard>/w");
        // Speed under 0.01 means the player has stopped, so the drop below happens on the pot's
        // cell and not while sliding past it.
        RunUntil(() => MyCharacterController.instance.GetCurrentVelocity().magnitude < 0.01f, 120, "the player stopped on the pot's cell");
        // Space held for 5 frames puts the carried seed down into the pot.
        InputSystemHost.Press("<Keyboard>/space");
        EngineHost.Frames(5);
        InputSystemHost.Release("<Keyboard>/space");
        RunUntil(() => pot.state != scrPot.States.empty, 180, "the seed planted");
        Assert.False(seed.isBeingCarried);
        RunUntil(() => master.NPCReward.activeSelf, 120, "the reward NPC");

        Assert.True(puzzle.isComplete);
        // A planted seed leaves the pot white, and its flag is saved in miscFlags.
        Assert.Equal(scrPot.States.white, pot.state);
        Assert.False(master.NPCQuest.activeSelf);
        Assert.Contains("flowerPuzzle1", SavedWorld().miscFlags);
        AssertNoErrors();
    }

    [Fact]
    public void AHamsterballRunTakesEverySeedAndEndsAtTheExit()
    {
        scrHamsterballMaster course = null;
        // StartWorld returns the player, used below to check the exit position and the blocked
        // input.
        var player = StartWorld(2, () => course = Example.Scenes.HamsterballCourse(new Vector3(0, 2, 6), 6, new Vector3(8, 0, 0), new Vector3(-3, 0, 0), new Vector3(0, 1, 14), new Vector3(0, 1, 20)));
        Assert.False(course.NPCReward.activeSelf);

        InputSystemHost.Press("<Keyboard>/w");
        // Ten frames of walking come before Shift, so the dive starts from a run.
        EngineHost.Frames(10);
        InputSystemHost.Press("<Keyboard>/leftShift");
        RunUntil(() => course.hamsterball.activeSelf, 120, "the dive into the ball");
        InputSystemHost.Release("<Keyboard>/leftShift");
        Assert.True(player.blockMovementInput);
        var ball = course.hamsterball.transform;
        // up.y near -0.7 is the cosine of 135 degrees (about -0.707), accepted within 0.15, after
        // the first seed has been rolled over.
        RunUntil(() => course.seedCount == 1 && Mathf.Abs(ball.up.y + 0.7f) < 0.15f, 200, "the ball past a seed, turned 135 degrees");
        // The jump is measured from this ground height; the ball must rise more than 0.005 within
        // 10 frames.
        float groundY = ball.position.y;
        Tap("<Keyboard>/space");
        RunUntil(() => ball.position.y > groundY + 0.005f, 10, "the jump in the ball");
        RunUntil(() => course.seedCount == 0, 400, "every seed rolled over");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(2);
        // E leaves the ball, and the player is set down at the exit given to the scene, at x -3,
        // within 0.05.
        Tap("<Keyboard>/e");
        RunUntil(() => Mathf.Abs(player.transform.position.x + 3f) < 0.05f, 30, "the player at the exit");

        Assert.False(course.hamsterball.activeSelf);
        Assert.True(course.hamsterballStart.activeSelf);
        Assert.True(course.NPCReward.activeSelf);
        Assert.False(course.NPC.activeSelf);
        // The seed UI parent holds two images, one for each seed taken.
        Assert.Equal(2, course.seedUIParent.GetComponentsInChildren<UnityEngine.UI.Image>().Length);
        Assert.False(player.blockMovementInput);
        Assert.Equal(new[] { "sunflowerSeed0", "sunflowerSeed1" }, SavedWorld().miscFlags);

        // the ball never went under the shallow pond, so nothing splashed; water over it splashes at its top
        var splashes = GameObject.FindGameObjectWithTag("instancesSplashesBig").GetComponent<scrInstantiable>().instances;
        // A splash at y -5000 is parked and unused, so every one is still parked here.
        Assert.All(splashes, s => Assert.Equal(-5000f, s.transform.position.y));
        // Raising the water surface to y 5 puts the ball under water.
        course.waterSurface.position = new Vector3(0, 5, 12);
        RunUntil(() => splashes.Any(s => s.transform.position.y > -5000f), 5, "the splash");
        // Exactly one splash leaves the pool, placed 2 units above the ball's centre: a ball at y
        // 1 gives a splash at y 3.
        Assert.Equal(ball.position + new Vector3(0, 2, 0), splashes.Single(s => s.transform.position.y > -5000f).transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void TheArcadeCoinIsWonAndThePlayerSentOut()
    {
        scrArcadeManager arcade = null;
        var player = StartWorld(2, () => arcade = Example.Scenes.Arcade(new Vector3(0, 0, 2), new Vector3(0, 0, 4), new Vector3(20, 0, 0), "arcade"));

        InputSystemHost.Press("<Keyboard>/w");
        // The coin is destroyed when taken, and UnityEngine.Object's equality reports a destroyed
        // object as null.
        RunUntil(() => arcade.coin == null, 120, "the coin taken");
        InputSystemHost.Release("<Keyboard>/w");
        Assert.True(arcade.SecretLevel.activeSelf);
        RunUntil(() => arcade.objectsToTurnOn[0].activeSelf, 600, "the arcade completed");

        Assert.False(arcade.objectsToTurnOff[0].activeSelf);
        // The send-off puts the player at x 20, the target given to the scene, to the nearest
        // whole unit.
        Assert.Equal(20f, player.transform.position.x, 0);
        var saved = SavedWorld();
        Assert.Contains("arcade", saved.coinFlags);
        // The coin count lives in the general game data, outside any world, and goes from none to
        // 1.
        Assert.Equal(1, scrGameSaveManager.instance.gameData.generalGameData.coinAmount);
        AssertNoErrors();
    }

    [Fact]
    public void AFishCaughtInThePondIsSavedUnderItsFlag()
    {
        scrFishingMaster fishing = null;
        StartWorld(2, () => fishing = Example.Scenes.FishingSpot(Vector3.zero));
        var textbox = scrTextbox.instance;

        InputSystemHost.Press("<Keyboard>/e");
        // Pressing E at the start point reaches the fisher without walking.
        RunUntil(() => textbox.isOn, 10, "the talk with the fisher");
        InputSystemHost.Release("<Keyboard>/e");
        ReadToTheEnd();
        // Reading the talk through puts the master into Fishing.
        RunUntil(() => fishing.state == scrFishingMaster.States.Fishing, 10, "fishing on the dock");

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => fishing.state == scrFishingMaster.States.Pullup, 120, "a bite in the pond");
        InputSystemHost.Release("<Keyboard>/w");
        // A bite opens the fisher's conversation "fish0", and the flag is already in the saved
        // file at this point, before that talk is read.
        RunUntil(() => textbox.isOn && textbox.conversation == "fish0", 120, "the fisher showing the catch");
        Assert.Equal(0, fishing.currentFish);
        Assert.Equal(new[] { "fish0" }, SavedWorld().fishFlags);
        Assert.False(fishing.seaFish[0].JumpFreely);

        ReadToTheEnd();
        // Only after the talk does fish 0 start jumping in the pond; fish 1 stays still and the
        // HUD counts 1.
        RunUntil(() => fishing.pondFish[0].JumpFreely, 60, "the fish in the pond");
        Assert.False(fishing.pondFish[1].JumpFreely);
        Assert.Equal("1", fishing.HUD.textMesh.text);
        AssertNoErrors();
    }

    [Fact]
    public void WinningTheRallyAndTalkingToTheOpponentGivesTheCoin()
    {
        scrVolleyball ball = null;
        StartWorld(2, () => ball = Example.Scenes.Volleyball(new Vector3(0, 1, 2), new Vector3(0, 0, 9), 1));
        var notes = Object.FindObjectOfType<scrNotificationDisplayer>();

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => ball.currentPass == 0, 120, "the first hit");
        InputSystemHost.Release("<Keyboard>/w");
        // With a single pass as the mark, the first pass wins.
        RunUntil(() => ball.passHighscore == 1, 300, "the winning pass");
        EngineHost.Frame();
        // The win switches the trigger's conversation and queues the ball's notification.
        Assert.Equal("volleyWin", ball.textboxTrigger.conversation);
        Assert.Contains(ball.note, notes.notificationQueue);

        InputSystemHost.Press("<Keyboard>/w");
        // The opponent stands at z 9; W is held until the player is past z 7.
        RunUntil(() => MyCharacterController.instance.transform.position.z > 7f, 120, "the player at the opponent");
        InputSystemHost.Release("<Keyboard>/w");
        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => scrTextbox.instance.isOn, 30, "the talk with the opponent");
        InputSystemHost.Release("<Keyboard>/e");
        ReadToTheEnd();
        // The coin flag appears in the live world container first, so this wait comes before the
        // file check.
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("volley"), 300, "the coin");

        // Taking the coin removes the queued note and moves the trigger on to "volleyWon".
        Assert.DoesNotContain(ball.note, notes.notificationQueue);
        Assert.Equal("volleyWon", ball.textboxTrigger.conversation);
        Assert.Contains("volley", SavedWorld().coinFlags);
        AssertNoErrors();
    }

    [Fact]
    public void TheBugCounterShowsWhileTheBugNPCTalks()
    {
        // The bug NPC stands 1.5 to the side, in reach of E without walking.
        StartWorld(2, () => Example.Scenes.BugChallenge(new Vector3(1.5f, 0, 0), 2));
        var counter = GameObject.FindGameObjectWithTag("UIbugs").GetComponent<scrUIhider>();

        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => scrTextbox.instance.isOn, 10, "the talk with the bug NPC");
        InputSystemHost.Release("<Keyboard>/e");
        EngineHost.Frame();
        // The counter shows one frame after the talk opens and hides one frame after it closes.
        Assert.True(counter.visible);
        ReadToTheEnd();
        EngineHost.Frame();

        Assert.False(counter.visible);
        AssertNoErrors();
    }

    [Fact]
    public void ASavedFishSwimsInThePondAndIsNotSavedAgain()
    {
        // The flag is in the save before StartWorld, so the fishing spot starts as if fish 0 were
        // already caught.
        SaveBeforeTheStart(world => world.fishFlags.Add("fish0"));
        scrFishingMaster fishing = null;
        StartWorld(2, () => fishing = Example.Scenes.FishingSpot(Vector3.zero));
        // A saved fish 0 swims free in the pond and is missing from the sea, while sea fish 1
        // still swims.
        Assert.True(fishing.pondFish[0].JumpFreely);
        Assert.False(fishing.seaFish[0].JumpFreely);
        Assert.True(fishing.seaFish[1].JumpFreely);

        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => scrTextbox.instance.isOn, 10, "the talk with the fisher");
        InputSystemHost.Release("<Keyboard>/e");
        ReadToTheEnd();
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => fishing.state == scrFishingMaster.States.Pullup, 120, "a bite in the pond");
        InputSystemHost.Release("<Keyboard>/w");
        // A bite that brings up fish 0 again ends in Inactive, with no textbox left open.
        RunUntil(() => fishing.state == scrFishingMaster.States.Inactive, 120, "the pull up");

        Assert.Equal("fisherOldCatch", fishing.fisherTextbox.GetComponent<scrTextboxTrigger>().conversation);
        Assert.True(fishing.fisherNewFish.activeSelf);
        Assert.False(scrTextbox.instance.isOn);
        // The flag list still holds a single "fish0", with no second copy.
        Assert.Equal(new[] { "fish0" }, scrWorldSaveDataContainer.instance.fishFlags);
        AssertNoErrors();
    }

    [Fact]
    public void ASavedArcadeCoinLeavesTheArcadeCompleteWithoutASendOff()
    {
        // With the arcade coin already saved, the arcade should come up finished.
        SaveBeforeTheStart(world => world.coinFlags.Add("arcade"));
        scrArcadeManager arcade = null;
        var player = StartWorld(2, () => arcade = Example.Scenes.Arcade(new Vector3(0, 0, 2), new Vector3(0, 0, 4), new Vector3(20, 0, 0), "arcade"));
        // Ten frames give the arcade time for any send-off it would start.
        EngineHost.Frames(10);

        Assert.True(arcade.coin == null);
        Assert.True(arcade.objectsToTurnOn[0].activeSelf);
        Assert.False(arcade.objectsToTurnOff[0].activeSelf);
        Assert.False(arcade.teleporter.isTeleporting);
        // The player stays at the start, within 0.05 of x 0, instead of being sent to x 20.
        Assert.Equal(0f, player.transform.position.x, 1);
        AssertNoErrors();
    }
}
