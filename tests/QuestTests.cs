/*
 * Drives a running game world through simulated key presses to check quests, talks, carried items,
 * graffiti, gardens and saved progress end to end. The helpers at the top hold keys, walk forward,
 * jump and land, and run a whole conversation box by box. Each test hands StartWorld a world
 * number and a callback that builds its scene, then moves the player until a condition holds and
 * checks live objects, the world save container and the file read back by SavedFile. Across the
 * tests, the save's worldsData is read at the index one below the number given to StartWorld, so
 * world 4 is worldsData[3]. Every test ends with AssertNoErrors, and many also check the log for
 * caught exceptions.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class QuestTests : GameTest
{

    /// <summary>
    /// Expression-bodied, so the singleton is looked up on every access; after a scene reload the
    /// new instance is read, not one held from before.
    /// </summary>
    static scrTextbox Textbox => scrTextbox.instance;

    /// <summary>Fails on an exception that the game caught and logged (the carry logs what it catches).</summary>
    static void AssertNoLoggedExceptions() => Assert.DoesNotContain(EngineHost.LogLines, line => line.Contains("Exception"));

    /// <summary>Holds a key until the condition holds.</summary>
    static void HoldUntil(string key, System.Func<bool> condition, int maxFrames, string what)
    {
        // The key stays down for every frame RunUntil runs and is released only after it returns,
        // so the caller's next step starts with the key up.
        InputSystemHost.Press(key);
        RunUntil(condition, maxFrames, what);
        InputSystemHost.Release(key);
    }

    /// <summary>Holds W (forward, away from the camera) until the condition holds.</summary>
    static void WalkUntil(System.Func<bool> condition, int maxFrames, string what) => HoldUntil("<Keyboard>/w", condition, maxFrames, what);

    /// <summary>Jumps (Space) and runs until the player has landed again.</summary>
    static void JumpAndLand(MyCharacterController player)
    {
        // Space is held only until the player leaves stable ground, at most 30 frames, so one
        // press gives one jump rather than repeated hops.
        HoldUntil("<Keyboard>/space", () => !player.Motor.GroundingStatus.IsStableOnGround, 30, "the jump");
        RunUntil(() => player.Motor.GroundingStatus.IsStableOnGround, 180, "the landing");
        // One more frame after landing before the caller checks what the landing changed, such as
        // paint counts or jump counters.
        EngineHost.Frame();
    }

    /// <summary>Walks forward until the prompt offers to talk.</summary>
    static void WalkToTalk() => WalkUntil(() => scrActionButtonPromt.instance.textMesh.text == "Talk", 240, "the talk prompt");

    /// <summary>Talks with the NPC whose zone the player stands in, box after box to the end. Returns the conversation.</summary>
    static string Talk()
    {
        // the zone reads the button in the physics step, which not every frame has
        HoldUntil("<Keyboard>/e", () => Textbox.isOn, 10, "the talk begun");
        // One frame after the textbox turns on, so the conversation name is read once the talk has
        // set it.
        EngineHost.Frame();
        var conversation = Textbox.conversation;
        // Each pass waits for the next-box icon, shown once a box is fully typed, then taps E; the
        // loop stops once the box is off or already closing.
        while (Textbox.isOn && !Textbox.isDying)
        {
            RunUntil(() => Textbox.imgNextboxIcon.gameObject.activeSelf, 300, conversation + " typed");
            Tap("<Keyboard>/e");
        }
        // Returns the name read at the start, which callers compare with names such as "hatQuest";
        // the wait makes sure the box is shut before the next step moves the player.
        RunUntil(() => !Textbox.isOn, 300, "the textbox closed");
        return conversation;
    }

    [Fact]
    public void AFetchQuestGoesFromTheAskToTheCarriedThingToTheCoin()
    {
        scrFetchQuest quest = null;
        // The callback runs inside StartWorld and stores the quest through the closure; the
        // returned player is the character controller used for grounding and state checks.
        var player = StartWorld(4, () => quest = Example.Scenes.FetchQuest("hat", new Vector3(0, 0, 9), new Vector3(0, 0, 4)));
        var hat = quest.item;
        var animations = PlayerAnimations.instance;

        // the hat lies on the way, but is only taken once the frog has asked for it
        WalkToTalk();
        // The hat lies on the walk to the frog, so it staying uncarried here shows that passing
        // over it before the ask does not pick it up.
        Assert.False(hat.isBeingCarried);
        Assert.Equal("hatQuest", Talk());

        // S walks back towards the camera to the hat.
        HoldUntil("<Keyboard>/s", () => hat.isBeingCarried, 240, "the hat picked up");
        Assert.True(animations.isCarrying);
        // While carried, the hat's first child is hidden, and the frog still shows its quest
        // state.
        Assert.False(hat.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(quest.NPCsQuest.activeSelf);

        // Walking forward again with the hat swaps the frog to its reward state, which ends the
        // quest state and the carry animation.
        WalkUntil(() => quest.NPCsReward.activeSelf, 240, "the hat brought back");
        Assert.False(quest.NPCsQuest.activeSelf);
        Assert.False(animations.isCarrying);
        // Unity overloads == so a destroyed object compares equal to null; this waits for the hat
        // to be destroyed once it is handed over.
        RunUntil(() => hat == null, 30, "the hat handed over");

        Assert.Equal("hatReward", Talk());
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("hat"), 300, "the coin");
        // The player stays out of Normal while the coin is shown; waiting here lets the save
        // settle before the file is read.
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        // After the reward the frog's trigger points at its post-quest conversation.
        Assert.Equal("hatPost", quest.NPCsReward.GetComponent<scrTextboxTrigger>().conversation);
        var saved = SavedFile();
        // World 4's coin lands in worldsData[3], and the general coin count rises from zero to
        // one.
        Assert.Equal(new[] { "hat" }, saved.worldsData[3].coinFlags);
        Assert.Equal(1, saved.generalGameData.coinAmount);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void TheRoofCatsChainOfTalksEndsInItsCoin()
    {
        scrRoofCat cat = null;
        // Pepper, at z 4, stands between the player and the cat at z 10, so walking forward meets
        // her first.
        var player = StartWorld(5, () => cat = Example.Scenes.RoofCat(new Vector3(0, 0, 10), Example.Scenes.NPC("Pepper", new Vector3(0, 0, 4), "pepperTalk")));

        // the guide's talk sends the waypoint to the roof
        WalkToTalk();
        Assert.Equal("pepperTalk", Talk());
        // One frame after the talk so the waypoint pointer has moved before its position is
        // compared.
        EngineHost.Frame();
        Assert.Equal(cat.waypointQuest.position, scrWaypointSystem.instance.pointer.transform.position);

        // Walks past z 9 onto the roof, into the cat's zone next to z 10.
        WalkUntil(() => player.transform.position.z > 9, 240, "the roof");
        // The cat's three talks are run one after another without moving; its functionality object
        // is on after the second and checked off once the coin is in.
        Assert.Equal("catTalk1", Talk());
        Assert.Equal("catTalk2", Talk());
        Assert.True(cat.functionality.activeSelf);
        Assert.Equal("catTalk3", Talk());

        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("gunter"), 300, "the coin");
        Assert.False(cat.functionality.activeSelf);
        Assert.True(cat.npcDown.activeSelf);
        Assert.True(cat.gunterJump.activeSelf);
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        // Once the coin is given, the waypoint icon is hidden.
        Assert.False(scrWaypointSystem.instance.iconImage.activeSelf);
        Assert.Equal(new[] { "gunter" }, SavedFile().worldsData[4].coinFlags);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void AChainOfTalksTakesItsRewardNoteAwayWhenTheRewardTalkOpens()
    {
        Notification note = null;
        StartWorld(5, () =>
        {
            // The NPC opens with catTalk1, and the coin "gunter" is tied to the chain catTalk1,
            // catTalk2, catTalk3.
            var reward = Example.Scenes.CoinsAfterConversation(Example.Scenes.NPC("Gunter", new Vector3(0, 0, 4), "catTalk1"), "gunter", "catTalk1", "catTalk2", "catTalk3");
            reward.useNotification = true;
            reward.note = note = Example.Scenes.Note("noteWelcome", 999, false).note;
        });
        // The live queue is held, so later Contains checks see its current contents.
        var notes = scrNotificationDisplayer.instance.notificationQueue;

        WalkToTalk();
        Assert.Equal("catTalk1", Talk());
        // One frame after the first talk ends so the note has been queued.
        EngineHost.Frame();
        Assert.Contains(note, notes);
        Assert.Equal("catTalk2", Talk());
        // Opening catTalk2, the reward talk, takes the note out of the queue again.
        Assert.DoesNotContain(note, notes);
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("gunter"), 300, "the coin");
        AssertNoErrors();
    }

    [Fact]
    public void GraffitiSprayedOnEachLandingFinishesTheQuestAtFiveAndIsSaved()
    {
        scrGraffitiMaster graffiti = null;
        var player = StartWorld(6, () => graffiti = Example.Scenes.Graffiti(new Vector3(0, 0, 4), new Vector3(12, 0, 0), new Vector3(0, 0, 8)));
        var world = scrWorldSaveDataContainer.instance;
        // The quest's first can; it is the one whose material and spray index are checked below.
        var can = graffiti.spraycans[0];

        WalkToTalk();
        Assert.Equal("graffitiQuest", Talk());
        WalkUntil(() => can.isBeingCarried, 240, "the can picked up");

        // the can sprays from half a second after it is taken
        EngineHost.RunFor(0.5f);
        JumpAndLand(player);
                // The first landing makes one paint, and the artist switches to the state that
                // says there are too few.
                Assert.Single(world.graffitiPaints);
        Assert.True(graffiti.NPCTooFew.activeSelf);
        Assert.False(graffiti.NPC.activeSelf);
        // Four more landings bring the count to five, which puts the artist in the reward state.
        for (int i = 0; i < 4; i++) JumpAndLand(player);
        Assert.Equal(5, world.graffitiPaints.Count);
        Assert.True(graffiti.NPCReward.activeSelf);
        Assert.False(graffiti.NPCTooFew.activeSelf);
        // Only enabled paint components are counted; all five must use the first can's material.
        var paints = Object.FindObjectsOfType<scrGraffitiPaint>().Where(p => p.enabled).ToList();
        Assert.Equal(5, paints.Count);
        Assert.All(paints, p => Assert.Same(graffiti.spraycanMaterials[0], p.GetComponentInChildren<MeshRenderer>().sharedMaterial));

        // a sixth landing finds the can empty
        JumpAndLand(player);
        // The count stays at five after the sixth landing, so the can sprays no more than five
        // paints.
        Assert.Equal(5, world.graffitiPaints.Count);

        // put the can down, go back and take the reward
        HoldUntil("<Keyboard>/e", () => !can.isBeingCarried, 10, "the can put down");
        // S walks back towards the camera until the artist's talk prompt shows.
        HoldUntil("<Keyboard>/s", () => scrActionButtonPromt.instance.textMesh.text == "Talk", 240, "the artist");
        Assert.Equal("graffitiReward", Talk());
        RunUntil(() => world.coinFlags.Contains("graffiti"), 300, "the coin");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");

        var saved = SavedFile().worldsData[5];
        Assert.Equal(new[] { "graffiti" }, saved.coinFlags);
        Assert.Equal(5, saved.graffitiPaints.Count);
        // Every saved paint records spray index 0, the first can.
        Assert.All(saved.graffitiPaints, p => Assert.Equal(0, p.sprayIndex));
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void LandingOnPaintWithTheMopCleansItOutOfTheSave()
    {
        scrGraffitiMaster graffiti = null;
        // The positions are ordered so that walking forward reaches the can first and the mop
        // after it.
        var player = StartWorld(6, () => graffiti = Example.Scenes.Graffiti(new Vector3(8, 0, 0), new Vector3(0, 0, 9), new Vector3(0, 0, 4)));
        var world = scrWorldSaveDataContainer.instance;

        WalkUntil(() => graffiti.spraycans[0].isBeingCarried, 240, "the can picked up");
        EngineHost.RunFor(0.5f);
        JumpAndLand(player);
        Assert.Single(world.graffitiPaints);
        // Single fails unless exactly one enabled paint exists, so this also checks that the first
        // landing made only one.
        var paint = Object.FindObjectsOfType<scrGraffitiPaint>().Single(p => p.enabled);

        HoldUntil("<Keyboard>/e", () => !graffiti.spraycans[0].isBeingCarried, 10, "the can put down");
        WalkUntil(() => graffiti.mop.isBeingCarried, 240, "the mop picked up");
        // Backs up with S until the player is within 1.5 units in z of the paint, then waits until
        // the player is nearly still so the jump lands on the spot.
        HoldUntil("<Keyboard>/s", () => player.transform.position.z < paint.transform.position.z + 1.5f, 240, "the paint");
        RunUntil(() => player.Motor.Velocity.magnitude < 0.1f, 60, "the player standing");
        JumpAndLand(player);

        // Destroyed objects compare equal to null in Unity, so this waits for the paint to be
        // removed, then checks both the live container and the saved file.
        RunUntil(() => paint == null, 10, "the paint cleaned");
        Assert.Empty(world.graffitiPaints);
        Assert.Empty(SavedFile().worldsData[5].graffitiPaints);
        // a later landing there cleans nothing more
        JumpAndLand(player);
        // After the clean the first can's sprayed count reads zero, and the second landing has not
        // made any paint.
        Assert.Equal(0, graffiti.spraycansSprayedCount[0]);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void AFinishedGraffitiQuestStaysFinishedWithFewerThanFivePaintsSaved()
    {
        // The save is written before the world starts, so the quest loads already finished with a
        // single saved paint.
        WriteSave(data =>
        {
            data.worldsData[5].coinFlags.Add("graffiti");
            data.worldsData[5].graffitiPaints.Add(new graffitiPaint(new Vector3(6, 0, 6), 0, 0, 0, 2));
        });
        scrGraffitiMaster graffiti = null;
        StartWorld(6, () => graffiti = Example.Scenes.Graffiti(new Vector3(0, 0, 4), new Vector3(12, 0, 0), new Vector3(0, 0, 8)));
        // One frame after start for the saved paint to be rebuilt; only one enabled paint exists,
        // yet the artist is in the reward state.
        EngineHost.Frame();
        Assert.Single(Object.FindObjectsOfType<scrGraffitiPaint>().Where(p => p.enabled));
        Assert.True(graffiti.NPCReward.activeSelf);
        Assert.False(graffiti.NPCTooFew.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void PassingEveryToriiOpensTheRealmWhereTheDragonsWindEarnsPellysCoin()
    {
        scrWindDragonManager dragon = null;
        var player = StartWorld(7, () => dragon = Example.Scenes.WindDragon(new Vector3(0, 0, 22), new Vector3(0, 0, 15), new Vector3(8, 0, 0),
            new Vector3(0, 0, 3), new Vector3(0, 0, 6), new Vector3(0, 0, 9)));
        // The spirit realm stays hidden until every torii has been passed.
        Assert.False(dragon.spiritRealm.activeSelf);

        WalkUntil(() => dragon.triggeredTorii[0], 120, "the first torii");
        // One frame so the counter text has updated after the first torii.
        EngineHost.Frame();
        Assert.Equal("一", dragon.counterTextMesh.text);
        Assert.False(dragon.spiritRealm.activeSelf);
        WalkUntil(() => dragon.triggeredAllTorii, 240, "every torii");
        Assert.Equal("三", dragon.counterTextMesh.text);
        Assert.True(dragon.spiritRealm.activeSelf);
        // With every torii passed, the waypoint pointer moves to the dragon.
        Assert.Equal(dragon.waypointDragon.position, scrWaypointSystem.instance.pointer.transform.position);

        WalkToTalk();
        // The dragon's fader is visible by the time the talk prompt shows.
        Assert.True(dragon.dragonFader.visible);
        Assert.Equal("dragonTalk", Talk());
        // One talk completes the quest: the quest object goes, the reward, wind and turbine come
        // on, and the trigger moves to the post-talk conversation.
        Assert.True(dragon.questCompleted);
        Assert.False(dragon.Quest.activeSelf);
        Assert.True(dragon.Reward.activeSelf);
        Assert.True(dragon.wind.activeSelf);
        Assert.True(dragon.turbine.enabled);
        Assert.Equal("dragonPost", dragon.dragonTextTrigger.conversation);

        // Pelly stands near z 22, so walking past z 21 enters her zone.
        WalkUntil(() => player.transform.position.z > 21, 240, "Pelly");
        Assert.Equal("pellyReward", Talk());
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("main"), 300, "the coin");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        Assert.Equal(new[] { "main" }, SavedFile().worldsData[6].coinFlags);

        // back in the level, the saved coin restores the quest as done
        var done = dragon;
        UnityEngine.SceneManagement.SceneManager.LoadScene("TestWorld");
        // Passes only when the dragon variable refers to a manager other than the one kept before
        // the reload and that one reports the quest completed from the saved coin.
        RunUntil(() => dragon != done && dragon.questCompleted, 60, "the quest restored");
        EngineHost.Frame();
        Assert.True(dragon.Reward.activeSelf);
        Assert.True(dragon.wind.activeSelf);
        // After the reload Pelly's trigger is already on her post-reward conversation.
        Assert.Equal("pellyPost", dragon.pellyRewardTrigger.conversation);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void CarryingWithoutJumpingThrowsLouistOffOnTheJumpTooManyAndDeliversHimWithJumpsLeft()
    {
        scrCarryWithoutJumpQuest quest = null;
        // The last argument, 1, is the jump counter's starting value, as the text check after
        // pickup shows.
        var player = StartWorld(8, () => quest = Example.Scenes.CarryWithoutJump(new Vector3(0, 0, 3), new Vector3(0, 0, 7), new Vector3(0, 0, 14), 1));
        var louist = quest.carrable;

        WalkToTalk();
        Assert.Equal("carryQuest", Talk());
        WalkUntil(() => louist.isBeingCarried, 240, "Louist picked up");
        EngineHost.Frame();
        Assert.True(quest.objJumpCounter.activeSelf);
        Assert.Equal("1", quest.txtJumpCounter.text);

        // One jump is allowed: Louist stays carried and the counter drops to 0.
        JumpAndLand(player);
        Assert.True(louist.isBeingCarried);
        Assert.Equal("0", quest.txtJumpCounter.text);
        // The jump after the counter reaches 0 throws him off, hides the counter and ends the
        // carry animation.
        JumpAndLand(player);
        Assert.False(louist.isBeingCarried);
        Assert.False(PlayerAnimations.instance.isCarrying);
        Assert.False(quest.objJumpCounter.activeSelf);
        // Waits for his first child to show again, which is when he is back at his place.
        RunUntil(() => louist.transform.GetChild(0).gameObject.activeSelf, 90, "Louist back at his place");

        // step out of his reach and back in to take him again, then walk him home
        HoldUntil("<Keyboard>/s", () => player.transform.position.z < 4, 120, "a step back");
        WalkUntil(() => louist.isBeingCarried, 120, "Louist picked up again");
        // Carrying him to his home near z 14 switches both Louist and Serschel to their happy
        // states and ends the carry.
        WalkUntil(() => quest.LouistHappy.activeSelf, 240, "Louist home");
        Assert.False(quest.LouistLost.activeSelf);
        Assert.True(quest.SerschelHappy.activeSelf);
        Assert.False(quest.SerschelSearch.activeSelf);
        Assert.False(louist.isBeingCarried);

        // back at Serschel, happy now, for the coin
        HoldUntil("<Keyboard>/s", () => scrActionButtonPromt.instance.textMesh.text == "Talk", 300, "Serschel's talk prompt");
        Assert.Equal("carryReward", Talk());
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("carrynojump"), 300, "the coin");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        Assert.Equal(new[] { "carrynojump" }, SavedFile().worldsData[7].coinFlags);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void WalkingByOpensTheDoorBumpsTheFrogAndSwitchesTheColour()
    {
        scrDoor door = null;
        scrHopOnBump frog = null;
        scrColorSwitch colours = null;
        StartWorld(9, () =>
        {
            door = Example.Scenes.Door(new Vector3(0, 0, 5), new Vector3(0, 90, 0));
            frog = Example.Scenes.BumpFrog(new Vector3(0, 0, 10));
            Example.Scenes.ColorSetTrigger(new Vector3(0, 0, 13), false);
            colours = Example.Scenes.ColorSwitch(new Vector3(20, 3, 0), new Vector3(20, 6, 0));
        });
        // Before any trigger, pink objects are shown and the others hidden.
        Assert.True(colours.pinkObjects[0].activeSelf);
        Assert.False(colours.otherObjects[0].activeSelf);

        // Walking up turns the door until its yaw passes 89.9 degrees, and the squeak clip is set.
        WalkUntil(() => door.transform.eulerAngles.y > 89.9f, 120, "the door open");
        Assert.Equal(door.sndSqueek, door.audioSource.clip);
        WalkUntil(() => frog.hasHopped, 120, "the frog bumped");
        // The bump is counted in the in-memory game data.
        Assert.Equal(1, scrGameSaveManager.instance.gameData.generalGameData.frogBumps);
        EngineHost.Frame();
        // One frame after the hop, so the frog has been lifted above its local origin.
        Assert.True(frog.transform.localPosition.y > 0);
        // The colour state is a static flag; a frame later pink objects are hidden and the others
        // shown.
        WalkUntil(() => !scrColorSwitch.colorSwitchIsPink, 120, "the colour trigger");
        EngineHost.Frame();
        Assert.False(colours.pinkObjects[0].activeSelf);
        Assert.True(colours.otherObjects[0].activeSelf);

        // the door swings shut behind the player with a bang
        Assert.Equal(0f, door.transform.eulerAngles.y, 3);
        Assert.Equal(door.sndClose, door.audioSource.clip);
        AssertNoErrors();
    }

    [Fact]
    public void ObjectsFollowTheSavedFlagsTheConversationsCuesAndTheTimers()
    {
        // World 10 reads save index 9, which is also the world index the CheckTag calls are given.
        WriteSave(data => data.worldsData[9].coinFlags.Add("hat"));
        GameObject hatOn = null, hatOff = null, notMisc = null, bridge = null, bell = null;
        scrTextboxTrigger builder = null;
        StartWorld(10, () =>
        {
            hatOn = new GameObject("HatOnShelf");
            hatOff = new GameObject("EmptyShelf");
            Example.Scenes.CheckTag(9, scrCheckTag.Flagtypes.coin, "hat", hatOn, hatOff);
            notMisc = new GameObject("NotAMiscFlag");
            // A misc check on "hat" hides its first object and keeps StaysOn shown, so the saved
            // coin flag "hat" does not count as a misc flag.
            Example.Scenes.CheckTag(9, scrCheckTag.Flagtypes.misc, "hat", notMisc, new GameObject("StaysOn"));
            builder = Example.Scenes.NPC("Builder", new Vector3(0, 0, 4), "bridgeTalk");
            bridge = new GameObject("Bridge");
            bridge.SetActive(false);
            // The bridge starts hidden and is shown when the builder's conversation reaches the
            // "bridge" cue.
            Example.Scenes.ActivateOnCue(builder, "bridge", bridge);
            bell = new GameObject("Bell");
            bell.SetActive(false);
            // The timer is set to 3, and the bell must not be shown until game time reaches 3
            // seconds.
            Example.Scenes.EventTimer(3, () => bell.SetActive(true));
        });
        Assert.True(hatOn.activeSelf);
        Assert.False(hatOff.activeSelf);
        Assert.False(notMisc.activeSelf);
        Assert.True(GameObject.Find("StaysOn").activeSelf);

        WalkToTalk();
        Assert.Equal("bridgeTalk", Talk());
        Assert.True(bridge.activeSelf);

        Assert.False(bell.activeSelf);
        RunUntil(() => bell.activeSelf, 300, "the timer");
        Assert.True(Time.time >= 3);
        AssertNoErrors();
    }

    [Fact]
    public void TheLastBoneFoundBringsOutTheDogsCoin()
    {
        scrBoneQuest quest = null;
        var player = StartWorld(11, () => quest = Example.Scenes.BoneQuest(new Vector3(6, 0, 0), new Vector3(0, 0, 12), "bones", new Vector3(0, 0, 4), new Vector3(0, 0, 8)));
        var coin = quest.coin;
        Assert.False(coin.activeSelf);

        // The bones lie at z 4 and 8, so after the first one the parent holds one bone and the UI
        // reads "1 / 2".
        WalkUntil(() => quest.boneParent.transform.childCount == 1, 120, "the first bone");
        EngineHost.Frame();
        Assert.Equal("1 / 2", quest.UItext.text);
        Assert.True(quest.UIhider.visible);

        // The quest object is destroyed once the last bone is found, which shows the coin and the
        // happy dog.
        WalkUntil(() => quest == null, 120, "the last bone");
        Assert.True(coin.activeSelf);
        Assert.True(GameObject.Find("DogHappy").activeSelf);
        // GameObject.Find returns only active objects, so null here means the first dog is hidden
        // or gone.
        Assert.Null(GameObject.Find("Dog"));
        WalkUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("bones"), 300, "the coin taken");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        Assert.Equal(new[] { "bones" }, SavedFile().worldsData[10].coinFlags);
        AssertNoErrors();
    }

    [Fact]
    public void PepperTalksByHerselfAndShowsTheFirstCoinNotFound()
    {
        WriteSave(data =>
        {
            data.worldsData[11].coinFlags.AddRange(new[] { "main", "hat" });
            // Saved with two coins and the interview flag set, so the interview is hidden and the
            // post-interview object shown from the start.
            data.generalGameData.generalFlags.Add("pepperInterview");
        });
        scrPepperAdvice pepper = null;
        scrPepperInterview interview = null;
        StartWorld(12, () =>
        {
            pepper = Example.Scenes.Pepper(new Vector3(0, 0, 8), new[] { "hat", "gunter", "graffiti" }, new[] { new Vector3(20, 0, 0), new Vector3(-20, 0, 0), new Vector3(0, 0, 30) });
            interview = Example.Scenes.PepperInterview(new Vector3(5, 0, 8), "pepperInterview");
            Example.Scenes.Coin(new Vector3(-3, 0, 4.5f), "gunter");
        });
        Assert.False(interview.interview.activeSelf);
        Assert.True(interview.postInterview.activeSelf);
        // Two saved coins give "2 / " followed by the level's coin count.
        Assert.Equal("2 / " + levelData.coinsPerLevel[11], pepper.coinsTextmesh.text);

        // No E press: walking near her opens her talk by itself, and it can be either hint
        // conversation.
        WalkUntil(() => Textbox.isOn, 240, "Pepper's greeting");
        Assert.True(scrPepperAdvice.hasTalked);
        Assert.Contains(Textbox.conversation, new[] { "pepperHint1", "pepperHint2" });
        // Of her list hat, gunter, graffiti, hat is saved, so the first not found is gunter, index
        // 1, and its camera point is used.
        Assert.Same(pepper.cameraPoints[1], pepper.textboxTrigger.camPoints[1]);

        // with only the last coin left, she points at that one
        Talk();
        // A walks left to the gunter coin at x -3; once it is collected, graffiti, index 2, is the
        // first not found.
        HoldUntil("<Keyboard>/a", () => scrWorldSaveDataContainer.instance.coinFlags.Contains("gunter"), 240, "the second coin");
        RunUntil(() => MyCharacterController.instance.state == MyCharacterController.States.Normal, 300, "the coin shown");
        // Gives her 4.1 seconds to update; the camera point then switches to cameraPoints[2].
        EngineHost.RunFor(4.1f);
        Assert.Same(pepper.cameraPoints[2], pepper.textboxTrigger.camPoints[1]);
        Assert.Contains(pepper.textboxTrigger.conversation, new[] { "pepperHint1", "pepperHint2" });
        AssertNoErrors();
    }

    [Fact]
    public void DustansFirstMeetingIsSavedOnceHisCoinIsGiven()
    {
        scrDustanCheck dustan = null;
        var player = StartWorld(13, () => dustan = Example.Scenes.Dustan(new Vector3(0, 0, 4)));
        var general = scrGameSaveManager.instance.gameData.generalGameData;

        WalkToTalk();
        Assert.Equal("DustanFirstTime", Talk());
        // Right after the first talk the flag is not yet set; it appears one frame after the
        // reward reports the quest complete.
        Assert.DoesNotContain("Dustan", general.generalFlags);
        RunUntil(() => dustan.rewardScript.QuestComplete, 30, "the coin given");
        EngineHost.Frame();
        Assert.Contains("Dustan", general.generalFlags);
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        var saved = SavedFile();
        Assert.Equal(new[] { "Dustan" }, saved.generalGameData.generalFlags);
        // The saved file holds exactly the Dustan flag and the coin "distanttraveler" in world
        // 13's slot.
        Assert.Equal(new[] { "distanttraveler" }, saved.worldsData[12].coinFlags);
        Assert.Equal("DustanPost", dustan.rewardScript.textboxTrigger.conversation);
        AssertNoErrors();
    }

    [Fact]
    public void DivingIntoTheTreeAfterEachTalkShakesOutItsThingsAndLastItsCoin()
    {
        scrTreeQuest tree = null;
        var player = StartWorld(14, () => tree = Example.Scenes.TreeQuest(new Vector3(0, 0, 5), new Vector3(3, 0, 3), new Vector3(-4, 0, 5)));
        // Four seconds in, the tree's first object is still hidden.
        EngineHost.RunFor(4);
        Assert.False(tree.objects[0].gameObject.activeSelf);

        WalkToTalk();
        Assert.Equal("treeTalk0", Talk());
        // Left Shift dives into the tree; the hold ends when the tree's trigger moves on to the
        // next conversation.
        HoldUntil("<Keyboard>/leftShift", () => tree.treeText.conversation == "treeTalk1", 60, "the dive into the tree");
        RunUntil(() => tree.objects[0].gameObject.activeSelf, 120, "the apple shaken out");
        Assert.False(tree.objects[1].gameObject.activeSelf);
        // Waits until the tree's trigger marks a new conversation before talking again.
        RunUntil(() => tree.treeText.isNewConversation, 180, "the tree's next talk");

        Assert.Equal("treeTalk1", Talk());
        HoldUntil("<Keyboard>/leftShift", () => tree.treeText.conversation == "treeTalk2", 60, "the second dive");
        RunUntil(() => tree.objects[1].gameObject.activeSelf, 120, "the coin shaken out");
        // A walks left to the coin the second dive shook out.
        HoldUntil("<Keyboard>/a", () => scrWorldSaveDataContainer.instance.coinFlags.Contains("tree"), 240, "the coin taken");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 300, "the coin shown");
        Assert.Equal(new[] { "tree" }, SavedFile().worldsData[13].coinFlags);

        // back in the level, what the tree gave stays out
        var done = tree;
        UnityEngine.SceneManagement.SceneManager.LoadScene("TestWorld");
        // The wait needs the tree variable to refer to a new, live quest after the reload.
        RunUntil(() => tree != done && tree != null, 60, "the tree again");
        // After 4.5 seconds the first shaken-out object is shown, since the quest is restored from
        // the saved coin.
        EngineHost.RunFor(4.5f);
        Assert.True(tree.objects[0].gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void ABlueSeedPlantedInAPotSendsEchoesThatPlantTheRowsAroundIt()
    {
        scrFlowerSeed seed = null;
        var player = StartWorld(15, () =>
        {
            // Four cells lie in a row at z -1, at x -1, 0, 1 and 2, and one cell is at the origin.
            var cells = new[] { new Vector3(0, 0, -1), new Vector3(1, 0, -1), new Vector3(2, 0, -1), new Vector3(-1, 0, -1), new Vector3(0, 0, 0) };
            Example.Scenes.FlowerPuzzle(new Vector3(0, 0, 10), new Vector3(10, 0, 0), cells, new[] { new Vector3(0, 0, -6) });
            // The true argument makes the search include inactive objects.
            seed = Object.FindObjectOfType<scrFlowerSeed>(true);
            seed.SeedPlanter = Example.Scenes.BluePlanter();
        });

        WalkUntil(() => seed.GetComponent<scrCarrable>().isBeingCarried, 240, "the seed picked up");
        // Walks until past z 8.8 to stand on the pot's cell, then waits until the player is nearly
        // still before the jump.
        WalkUntil(() => player.transform.position.z > 8.8f, 240, "the first pot's cell");
        RunUntil(() => player.Motor.Velocity.magnitude < 0.1f, 60, "the player standing");
        JumpAndLand(player);

        // the seed's planter fills the pot under it and gives up the seed; its echoes walk out
        // a cell a pot, so the row's pots further out fill too
        RunUntil(() => Object.FindObjectsOfType<scrFlowerPlanterBlueEcho>().Length == 4, 30, "the echoes");
        Assert.False(seed.GetComponent<scrCarrable>().isBeingCarried);
        RunUntil(() => Object.FindObjectsOfType<scrPot>().All(p => p.state != scrPot.States.empty), 120, "every pot planted");
        // The one echo east of x 0.5; it must pass x 2.9, beyond the row's last cell at x 2.
        var east = Object.FindObjectsOfType<scrFlowerPlanterBlueEcho>().Single(e => e.transform.position.x > 0.5f);
        RunUntil(() => east.transform.position.x > 2.9f, 30, "the east echo past the row's last pot");
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void GardenSeedsAreSavedAndTheLastOneEndsTheScissors()
    {
        scrMiscFlagCountSwitch garden = null;
        var player = StartWorld(3, () => garden = Example.Scenes.Garden(Vector3.zero, new Vector3(0, 0, 5), new Vector3(0, 0, 9)));
        var world = scrWorldSaveDataContainer.instance;

        // The first seed flag sends the player into the back-to-daisy state, which ends at the
        // daisy at z 0.
        WalkUntil(() => world.miscFlags.Count == 1, 120, "the first seed");
        Assert.Equal(MyCharacterController.States.backToDaisy, player.state);
        RunUntil(() => player.state == MyCharacterController.States.Normal, 120, "the way back to the daisy");
        Assert.Equal(0f, player.transform.position.z, 0);
        // After one seed, the second switch object is shown, the first hidden, and two scissors
        // remain.
        Assert.True(garden.objectsToSwitch[1].activeSelf);
        Assert.False(garden.objectsToSwitch[0].activeSelf);
        Assert.Equal(2, Object.FindObjectsOfType<scrScissor>().Length);
        // After 2.5 seconds the third rising object stands at its end position.
        EngineHost.RunFor(2.5f);
        Assert.Equal(new Vector3(20, 0, 30), garden.objectsToRise[2].transform.position);

        WalkUntil(() => world.miscFlags.Count == 2, 180, "the second seed");
        // Two frames after the second flag before the saved file and the scene are checked.
        EngineHost.Frames(2);

        Assert.Equal(new[] { "gardenSeed1", "gardenSeed2" }, SavedFile().worldsData[2].miscFlags);
        // The last seed removes every scissor, puts the player on the end daisy and sets the
        // daisy's static open flag.
        Assert.Empty(Object.FindObjectsOfType<scrScissor>());
        Assert.Same(garden.endDaisy, player.currentDaisy);
        Assert.True(scrDaisy.alwaysOpen);
        AssertNoLoggedExceptions();
        AssertNoErrors();
    }

    [Fact]
    public void AGardenWithMoreSavedFlagsThanStagesStaysEnded()
    {
        // Three saved misc flags, one more than the two seeds the scene is built with.
        WriteSave(data => data.worldsData[2].miscFlags.AddRange(new[] { "gardenSeed1", "gardenSeed2", "sunflowerSeed0" }));
        scrMiscFlagCountSwitch garden = null;
        var player = StartWorld(3, () => garden = Example.Scenes.Garden(Vector3.zero, new Vector3(0, 0, 5), new Vector3(0, 0, 9)));
        // Starting with these flags, the third switch object is shown and the player is on the end
        // daisy.
        Assert.True(garden.objectsToSwitch[2].activeSelf);
        Assert.Same(garden.endDaisy, player.currentDaisy);
        Assert.True(scrDaisy.alwaysOpen);
        AssertNoErrors();
    }
}
