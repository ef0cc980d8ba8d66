/*
 * Drives conversations with characters and letter pickups through keyboard input. A talk runs like
 * this: WalkIntoTalkZone holds W until the prompt reads "Talk", each E tap opens or advances the
 * textbox, and RunUntilTyped waits for the current box to finish typing. The checks then read
 * scrTextbox.instance's text, name, voice clip and answer slots. Markup in a conversation also
 * drives the character's face, the camera, scene effects and box skipping. Closing a talk should
 * give movement back, turn the player camera's script on and save the character's flag. The letter
 * tests follow an envelope from pickup to the letter viewer, toggled with F.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class ConversationTests : GameTest
{

    /// <summary>
    /// Every check goes through the textbox singleton, so only one conversation is open at a time
    /// here.
    /// </summary>
    static scrTextbox Textbox => scrTextbox.instance;

    /// <summary>Runs until the shown box is typed out to its end.</summary>
    static void RunUntilTyped(string what)
    {
        // The next-box icon becoming active is what marks a box as fully typed.
        RunUntil(() => Textbox.imgNextboxIcon.gameObject.activeSelf, 300, what + " typed");
    }

    /// <summary>Walks forward (W) until the prompt offers to talk.</summary>
    static void WalkIntoTalkZone()
    {
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => scrActionButtonPromt.instance.textMesh.text == "Talk", 240, "the talk prompt");
        InputSystemHost.Release("<Keyboard>/w");
        // Two more frames pass after W is released before the caller taps E.
        EngineHost.Frames(2);
    }

    [Fact]
    public void TalkingToAnNpcTypesItsBoxesAndAnAnswerSkipsToTheBoxItNames()
    {
        scrTextboxTrigger frog = null;
        // The frog uses the conversation key frogTalk and the flag talkedFrog; that flag is what
        // appears in miscFlags after the talk. Its icon shows before anyone speaks to it.
        var player = StartWorld(2, () => frog = Example.Scenes.NPC("Frog", new Vector3(0, 0, 4), "frogTalk", "talkedFrog"));
        Assert.True(frog.objIcon.activeSelf);

        WalkIntoTalkZone();
        // One tap of E opens the textbox in the same frame. The conversation has four boxes, the
        // player is held, and the icon is hidden.
        Tap("<Keyboard>/e");
        Assert.True(Textbox.isOn);
        Assert.Equal("frogTalk", Textbox.conversation);
        Assert.Equal(4, Textbox.conversationLocalized.Count);
        Assert.True(player.blockMovementInput);
        Assert.False(frog.objIcon.activeSelf);

        RunUntilTyped("the first box");
        Assert.Equal("Hello, Niko!", Textbox.textMesh.text);
        Assert.Equal("Frog", Textbox.nameMesh.text);
        Assert.Equal("FrogVoice0", Textbox.GetComponent<AudioSource>().clip.name);

        Tap("<Keyboard>/e");
        RunUntilTyped("the question");
        Assert.Equal("Do you like frogs?", Textbox.textMesh.text);
        Assert.Equal("FrogVoice1", Textbox.GetComponent<AudioSource>().clip.name);
        // There are always four answer slots, and unused ones hold empty strings.
        Assert.Equal(new[] { "Yes", "No", "", "" }, Textbox.answerTextObjects.Select(t => t.text));

        // the second answer, "No", skips the one box that follows "Yes"
        Tap("<Keyboard>/d");
        // D moves the selection from answer 0 to answer 1.
        Assert.Equal(1, Textbox.answerSelected);
        Tap("<Keyboard>/e");
        RunUntilTyped("the answer's box");
        Assert.Equal("Oh. That is a shame.", Textbox.textMesh.text);
        // The answer slots are cleared once an answer has been taken.
        Assert.Equal(new[] { "", "", "", "" }, Textbox.answerTextObjects.Select(t => t.text));

        Tap("<Keyboard>/e");
        // After closing, isNewConversation is false, so the icon stays off, and talkedFrog is
        // saved under worldsData[1].
        RunUntil(() => !Textbox.isOn, 300, "the textbox closed");
        Assert.False(player.blockMovementInput);
        Assert.True(PlayerCamera.instance.scriptIsOn);
        Assert.False(frog.isNewConversation);
        Assert.False(frog.objIcon.activeSelf);
        Assert.Equal(new[] { "talkedFrog" }, SavedFile().worldsData[1].miscFlags);
        AssertNoErrors();
    }

    [Fact]
    public void TheMarkupChangesFaceCameraAndSpeedRunsEffectsAndSkipsBoxes()
    {
        scrTextboxTrigger crab = null;
        scrAnimateTextureArray face = null;
        Transform camPoint = null;
        GameObject gate = null;
        scrMoveUp rock = null;
        StartWorld(2, () =>
        {
            crab = Example.Scenes.NPC("Crab", new Vector3(0, 0, 4), "crabTalk");
            // The crab gets a face and a camera point. It also gets two effects: one activates
            // objects keyed crabGate, and one moves a scrMoveUp object. The gate starts inactive,
            // so its activation can be seen.
            face = Example.Scenes.NPCFace(crab, "CrabIdle", "CrabTalk", "CrabShout");
            camPoint = Example.Scenes.NPCCamera(crab, new Vector3(6, 3, 4), new Vector3(0, 1, 4));
            Example.Scenes.NPCEffect(crab, Example.Scenes.ActivateObjectCue("crabGate"));
            Example.Scenes.NPCEffect(crab, Example.Scenes.MoveUpCue());
            gate = new GameObject("Gate");
            gate.SetActive(false);
            Example.Scenes.ActivatedObject("crabGate", gate);
            rock = Example.Scenes.MovingUp("Rock", new Vector3(5, 0, 10));
        });
        var camera = PlayerCamera.instance.transform;

        WalkIntoTalkZone();
        Tap("<Keyboard>/e");
        RunUntilTyped("the first box");
        Assert.Equal("Look over there!", Textbox.textMesh.text);
        Assert.Equal("Crab", Textbox.nameMesh.text);
        // The markup in the first box sets the face's FrameBegin to 8; after the talk it is back
        // to 0.
        Assert.Equal(8, face.FrameBegin);
        Assert.False(PlayerCamera.instance.scriptIsOn);
        // With the camera script off, the camera moves to requestedDistance behind the camera
        // point along its forward, within 0.01.
        RunUntil(() => Vector3.Distance(camera.position, camPoint.position - camPoint.forward * crab.requestedDistance) < 0.01f, 180, "the camera at its point");

        Tap("<Keyboard>/e");
        RunUntilTyped("the second box");
        Assert.Equal("Wait...", Textbox.textMesh.text);
        Assert.Equal(1, Textbox.typeSpeedMod);
        Assert.True(gate.activeSelf);
        // By the time the second box is typed the gate is active, but the rock has not moved yet.
        Assert.Equal(0f, rock.transform.position.y);

        Tap("<Keyboard>/e");
        RunUntilTyped("the last box");
        Assert.Equal("Bye!", Textbox.textMesh.text);
        EngineHost.Frame();
        // The rock only starts rising one frame after the last box is typed.
        Assert.True(rock.transform.position.y > 0f);

        // ##end made this box the last
        Assert.Equal(4, Textbox.conversationLocalized.Count);
        Tap("<Keyboard>/e");
        RunUntil(() => !Textbox.isOn, 300, "the textbox closed");
        // Closing resets the face's FrameBegin to 0 and turns the camera script back on.
        Assert.Equal(0, face.FrameBegin);
        Assert.True(PlayerCamera.instance.scriptIsOn);
        AssertNoErrors();
    }

    [Fact]
    public void AForcedIconShowsItsTypeAgainAfterTheTalk()
    {
        scrTextboxTrigger frog = null;
        StartWorld(2, () =>
        {
            frog = Example.Scenes.NPC("Frog", new Vector3(0, 0, 4), "frogTalk");
            Example.Scenes.NPCForcedIcon(frog, scrTextboxTrigger.IconType.quest);
        });
        var icon = frog.GetIcon();
        // One frame lets the forced quest icon set its sprite, which is checked both by name and
        // on the SpriteRenderer.
        EngineHost.Frame();
        Assert.Equal("quest", icon.GetSprite());
        Assert.Equal("quest", icon.GetComponent<SpriteRenderer>().sprite.name);

        WalkIntoTalkZone();
        Tap("<Keyboard>/e");
        Assert.False(frog.objIcon.activeSelf);
        InputSystemHost.Press("<Keyboard>/s");
        // Walking away with S ends this talk, because nothing in it is waiting for an answer.
        RunUntil(() => !Textbox.isOn, 400, "the walk away");
        InputSystemHost.Release("<Keyboard>/s");

        // shown again, popping in from nothing
        EngineHost.Frame();
        Assert.True(frog.objIcon.activeSelf);
        // On its first frame back, the icon's scale is below 1, and it grows to full size within
        // half a second.
        Assert.True(frog.objIcon.transform.localScale.x < 1f);
        EngineHost.RunFor(0.5f);
        Assert.Equal(Vector3.one, frog.objIcon.transform.localScale);
        AssertNoErrors();
    }

    [Fact]
    public void WalkingAwayEndsATalkButNotAQuestion()
    {
        var player = StartWorld(2, () => Example.Scenes.NPC("Frog", new Vector3(0, 0, 4), "frogTalk", "talkedFrog"));
        WalkIntoTalkZone();

        // held past a second, the stick ends the talk with the walk-away sound
        Tap("<Keyboard>/e");
        RunUntilTyped("the first box");
        InputSystemHost.Press("<Keyboard>/s");
        // isDying marks a talk that is closing, here started by holding S after the box was typed.
        RunUntil(() => Textbox.isDying, 90, "the walk away");
        InputSystemHost.Release("<Keyboard>/s");
        // The walk-away sound is found among all audio sources, not on the textbox.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "sndWalkaway" && a.isPlaying);
        RunUntil(() => !Textbox.isOn, 300, "the textbox closed");
        Assert.False(player.blockMovementInput);

        // a question waits for its answer however long the stick is held
        WalkIntoTalkZone();
        Tap("<Keyboard>/e");
        RunUntilTyped("the first box");
        Tap("<Keyboard>/e");
        RunUntilTyped("the question");
        InputSystemHost.Press("<Keyboard>/s");
        // While the question is shown, holding S for 1.5 seconds does not start closing the
        // textbox.
        EngineHost.RunFor(1.5f);
        InputSystemHost.Release("<Keyboard>/s");
        Assert.False(Textbox.isDying);
        Assert.Equal("Do you like frogs?", Textbox.textMesh.text);

        // the flag of the first talk is saved once
        Assert.Equal(new[] { "talkedFrog" }, scrWorldSaveDataContainer.instance.miscFlags);
        AssertNoErrors();
    }

    [Fact]
    public void AnEnvelopeSavesItsLetterAndTheViewerShowsIt()
    {
        // the same key already saved in another world: the viewer still shows the letter once
        WriteSave(data => data.worldsData[0].letterFlags.Add("letter1"));
        // The envelope carries letter1 into world 2, while the save already holds letter1 under
        // worldsData[0].
        var player = StartWorld(2, () => Example.Scenes.Envelope(new Vector3(0, 0, 3), "letter1"));
        var viewer = scrLetterDisplayer.instance;

        InputSystemHost.Press("<Keyboard>/w");
        // showLetters turns on when the envelope is picked up. The player is then held and a
        // single letter child appears under lettersParent.
        RunUntil(() => viewer.showLetters, 240, "the letter picked up");
        InputSystemHost.Release("<Keyboard>/w");

        Assert.True(player.blockMovementInput);
        var letter = Assert.Single(viewer.lettersParent.transform.Cast<Transform>());
        Assert.Equal("Dear Niko,\nWelcome to the islands!\nHave fun out there.", letter.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        // The letters count as slid in once lettersParent's local y rises above -1.
        RunUntil(() => viewer.lettersParent.transform.localPosition.y > -1, 120, "the letters slid up");
        EngineHost.Frame();
        Assert.Null(Object.FindObjectOfType<scrEnvelope>());
        var saved = SavedFile();
        Assert.Equal(new[] { "letter1" }, saved.worldsData[1].letterFlags);
        // The letter flag is saved under this world's worldsData[1], and the envelope also counts
        // as one bottle.
        Assert.Equal(1, saved.generalGameData.bottles);

        // the Letter button puts them away and gives the player back
        Tap("<Keyboard>/f");
        // Tapping F turns showLetters off and frees the player at once. isOn only goes false after
        // the slide down finishes.
        Assert.False(viewer.showLetters);
        Assert.False(player.blockMovementInput);
        RunUntil(() => !viewer.isOn, 120, "the letters slid down");

        // and brings them back
        Tap("<Keyboard>/f");
        Assert.True(viewer.showLetters);
        // The key saved in two worlds still gives a single obtained letter.
        Assert.Single(viewer.obtainedLetters);
        AssertNoErrors();
    }

    [Fact]
    public void ALetterPickedUpInTheLastWorldIsShownAtOnce()
    {
        // level 16's world is the last one, whose flags the viewer's list does not read
        StartWorld(16, () => Example.Scenes.Envelope(new Vector3(0, 0, 3), "letter2"));
        var viewer = scrLetterDisplayer.instance;

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => viewer.showLetters, 240, "the letter picked up");
        InputSystemHost.Release("<Keyboard>/w");

        // The letter shows even though it came from level 16's world; obtainedLetters holds it by
        // its key.
        Assert.Equal("letter2", Assert.Single(viewer.obtainedLetters).key);
        Assert.Single(viewer.lettersParent.transform.Cast<Transform>());
        AssertNoErrors();
    }
}
