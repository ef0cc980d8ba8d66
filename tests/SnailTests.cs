/*
 * Drives the train's snail game, the cassette buyer, the jukebox, a cutscene's music cue and the
 * train's music fade through real frames and keyboard input, then checks both live state and the
 * save file. Each test first seeds a save through Saved or WriteSave, then builds a scene and
 * steps frames with RunUntil waits, each bounded by a count and labelled by what it waits for. The
 * snail tests share Ride to reach its screen and Right to walk its rooms in a fixed order, and
 * WhenAwake must run before any mood or shop check. Mixer reads the exposed audio mixer parameters
 * that the music assertions compare.
 */
using System.IO;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class SnailTests : GameTest
{

    /// <summary>
    /// Read through the save manager on each access, so it reflects the live save at the moment of
    /// the assert.
    /// </summary>
    static GeneralGameData Progress => scrGameSaveManager.instance.gameData.generalGameData;

    /// <summary>Writes a save as the game would have left it, then lets the test change it first.</summary>
    void Saved(System.Action<GeneralGameData> change) => WriteSave(data => change(data.generalGameData));

    /// <summary>
    /// Returns the exposed parameter's current value; the tests expect 0 for an audible group and
    /// -80 for a silenced one.
    /// </summary>
    static float Mixer(string parameter)
    {
        scrAudioMixerMaster.instance.mixer.GetFloat(parameter, out var value);
        return value;
    }

    /// <summary>A long train ride, where the snail's screen is on and its buttons are the player's.</summary>
    static scrSnail Ride()
    {
        Example.Scenes.RegisterAll();
        // LongRide is registered under its own name, so the load below gets this train interior
        // rather than another scene.
        EngineHost.RegisterScene("LongRide", () => Example.Scenes.InsideTrain(60f));
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        SceneManager.LoadScene("LongRide");
        // The save must be loaded as well as the snail present, because tests read Progress right
        // after; state snail is its own room, which Right starts from.
        RunUntil(() => scrSnail.instance != null && scrGameSaveManager.instance.loaded && scrSnail.instance.state == scrSnail.States.snail, 180, "the snail's screen on");
        return scrSnail.instance;
    }

    /// <summary>On a keyboard Dive (left shift) slides the snail's world one room to the right.</summary>
    static void Right(scrSnail snail, scrSnail.States room)
    {
        // Each Dive moves exactly one room, and the wait confirms which room was reached. The
        // extra frame lets the room's text and images update before the asserts.
        Tap("<Keyboard>/leftShift");
        RunUntil(() => snail.state == room, 60, "the " + room + " room");
        EngineHost.Frame();
    }

    [Fact]
    public void TheSnailEatsWhatItIsFedWhenHungryAndIsCleanedAndCheeredUp()
    {
        // A hunger timer of 590 brings the first hunger within the 120-frame wait below; three
        // happy points are the baseline the batting hit must exceed; one poop pile gives the
        // toilet something to clear.
        Saved(g => { g.snailHungerTimer = 590; g.snailHappyPoints = 3; g.snailPoopCount = 1; });
        var snail = Ride();
        Assert.True(snail.hider.visible);

        Right(snail, scrSnail.States.kitchen);
        Assert.Equal("КУХНЯ", snail.textMesh.text);
        // Space in the kitchen fills the bowl, and the sprite switches to the full one at once.
        Tap("<Keyboard>/space");
        Assert.True(Progress.snailFood);
        Assert.Equal(snail.sprFoodFull, snail.imgFood.sprite);

        // It gets hungry while the player is still in the kitchen, and eats once they have left.
        RunUntil(() => Progress.snailHungry, 120, "the snail hungry");
        Assert.True(Progress.snailFood);
        // The asserts show the bowl still full while hungry in the kitchen; the hungry flag clears
        // only after the player moves on.
        Right(snail, scrSnail.States.toilet);
        RunUntil(() => !Progress.snailHungry, 30, "the snail fed");
        Assert.False(Progress.snailFood);
        // Eating resets hunger below 10 and leaves the happy and poop timers above 10.
        Assert.True(Progress.snailHungerTimer < 10);
        Assert.True(Progress.snailHappyTimer > 10);
        Assert.True(Progress.snailPoopTimer > 10);
        Assert.Equal(snail.sprFoodEmpty, snail.imgFood.sprite);

        // Eight scrubs clear a pile.
        for (int i = 0; i < 7; i++) Tap("<Keyboard>/space");
        // Seven scrubs leave the count at 1; only the eighth takes it from 1 to 0.
        Assert.Equal(1, Progress.snailPoopCount);
        Tap("<Keyboard>/space");
        Assert.Equal(0, Progress.snailPoopCount);

        // The batting game: a swing on the pitch's fourth frame is a hit, and fun goes up.
        Right(snail, scrSnail.States.sport);
        // currentFrame 3 is the pitch's fourth frame, the one on which a swing is a hit; the 600
        // limit lets several pitches go by while waiting for it.
        RunUntil(() => snail.gameImage.frames == snail.aniGameBall && snail.gameImage.currentFrame == 3, 600, "the hittable pitch");
        Tap("<Keyboard>/space");
        RunUntil(() => Progress.snailHappyPoints > 3, 120, "the hit counted");
        // The status text names the gain once the points rise past the seeded 3.
        Assert.Contains("Веселье +", snail.textMesh.text);
        AssertNoErrors();
    }

    /// <summary>
    /// Waits until the snail is awake (its sleep cycle starts at random), then goes to the kitchen
    /// and back, since coming back into its room is when it shows its mood again.
    /// </summary>
    static void WhenAwake(scrSnail snail)
    {
        // A sleepTimer under 180 is taken as awake; the long limit covers a sleep cycle that
        // starts at random.
        RunUntil(() => snail.sleepTimer < 180, 1500, "the snail awake");
        Right(snail, scrSnail.States.kitchen);
        // E leaves the kitchen straight back to the snail's room, whereas Dive only moves right.
        Tap("<Keyboard>/e");
        RunUntil(() => snail.state == scrSnail.States.snail, 60, "the snail's room");
        EngineHost.Frame();
    }

    [Fact]
    public void AHappySnailBuysClothesWithItsStepsAndWearsThem()
    {
        // Ten happy points make it happy, 2000 steps pay for clothes, and 7 coins let the test
        // check that coins are not spent.
        Saved(g => { g.snailHappyPoints = 10; g.snailSteps = 2000; g.coinAmount = 7; });
        var snail = Ride();
        WhenAwake(snail);
        Assert.Equal(scrSnail.Moods.happy, snail.mood);

        // Four Dives from its room reach the shop, passing kitchen, toilet and sport in order.
        foreach (var room in new[] { scrSnail.States.kitchen, scrSnail.States.toilet, scrSnail.States.sport, scrSnail.States.shop })
            Right(snail, room);
        Assert.Equal("МАГАЗИН\n-открыт-", snail.textMesh.text);
        // The item on show is found by its sprite's index in clothes, and priceList at that index
        // gives its price.
        var forSale = snail.clothes.IndexOf(snail.shopImage.sprite);
        var price = snail.priceList[forSale];
        // The first space shows the price; the next three confirm the purchase.
        Tap("<Keyboard>/space");
        Assert.Equal("Цена:\n$" + price, snail.textMesh.text);
        Tap("<Keyboard>/space");
        Tap("<Keyboard>/space");
        Tap("<Keyboard>/space");
        Assert.Equal("Куплено!", snail.textMesh.text);

        // Read from the written file, so the purchase must have been saved and not only held in
        // memory.
        var saved = SavedFile().generalGameData;
        // Paid in steps: a price of 500, for example, would leave 2000 - 500 = 1500, while coins
        // stay at 7.
        Assert.Equal(2000 - price, saved.snailSteps);
        Assert.Equal(7, saved.coinAmount);
        // Exactly one clothing flag is set, and it is at the index of the item bought.
        Assert.Equal(new[] { forSale }, Enumerable.Range(0, saved.snailBoughtClothes.Count).Where(i => saved.snailBoughtClothes[i]));

        // The wardrobe shows the bought item and the snail wears it.
        Right(snail, scrSnail.States.wardrobe);
        Assert.Equal(snail.clothes[forSale], snail.wardrobeImage.sprite);
        Assert.Equal(snail.clothes[forSale], snail.clothingImage.sprite);
        AssertNoErrors();
    }

    [Fact]
    public void TheCassetteBuyerTradesCassettesForACoinWithADance()
    {
        // Five cassettes match the 5 the buyer is built with, so it shows its not-bought state
        // rather than parentCantBuy.
        Saved(g => g.cassetteAmount = 5);
        scrCassetteBuyer buyer = null;
        StartWorld(2, () => buyer = Example.Scenes.CassetteBuyer(new Vector3(0, 0, 5), 5));
        EngineHost.Frames(2);
        Assert.True(buyer.parentNotBought.activeSelf);
        Assert.False(buyer.parentCantBuy.activeSelf);

        // Buying takes all five cassettes, leaving 0, and swaps the not-bought parent for the
        // bought one.
        TalkTo("cassetteBuyerBuy");
        Assert.True(buyer.isBought);
        Assert.Equal(0, Progress.cassetteAmount);
        Assert.True(buyer.parentBought.activeSelf);
        Assert.False(buyer.parentNotBought.activeSelf);
        EngineHost.Frames(30);
        Assert.True(buyer.danceMusic.isPlaying);
        // While the dance music plays, the mixer's music group sits at -80.
        Assert.Equal(-80f, Mixer("MusicState"));
        // During the dance the buyer's animator has moved to a frame from 2 to 6.
        Assert.InRange(buyer.NPCArrayAnimator.FrameBegin, 2, 6);

        // The coin comes during the dance: its flag lands on the world's save data and the coin
        // count goes from 0 to 1.
        RunUntil(() => scrWorldSaveDataContainer.instance.coinFlags.Contains("CassetteCoin"), 600, "the coin for the cassettes");
        Assert.Equal(1, Progress.coinAmount);
        // Once the mixer is back to normal, music is at 0 and the camera's field of view is back
        // to the option's value.
        RunUntil(() => scrAudioMixerMaster.instance.state == scrAudioMixerMaster.States.normal, 300, "the dance over");
        Assert.Equal(0f, Mixer("MusicState"));
        Assert.Equal(GameOptions.CameraFOV, Camera.main.fieldOfView);
        var saved = SavedFile();
        Assert.Equal(0, saved.generalGameData.cassetteAmount);
        // The coin flag is saved in worldsData at the current world's index.
        Assert.Contains("CassetteCoin", saved.worldsData[scrWorldSaveDataContainer.instance.worldIndex].coinFlags);
        AssertNoErrors();
    }

    [Fact]
    public void TheJukeboxPlaysTheCollectedCassettesInTurnAndABumpSkipsASong()
    {
        // Three cassettes; the 3f keeps the songs short enough that one ends within the waits
        // below.
        var cassettes = Example.Scenes.JukeboxCassettes(3f);
        // Only songs 3 and 1 are collected, written in that order, yet myCassettes follows the
        // jukebox's own order.
        WriteSave(data => data.worldsData[1].cassetteFlags.AddRange(new[] { "cassette3", "cassette1" }));
        scrJukebox jukebox = null;
        StartWorld(2, () => jukebox = Example.Scenes.Jukebox(new Vector3(0, 0, 8), cassettes));
        var speaker = jukebox.GetComponent<AudioSource>();

        // The collected ones, in the jukebox's order: song 1, then song 3; the first turn steps to the second.
        RunUntil(() => speaker.isPlaying, 10, "the jukebox playing");
        Assert.Equal(new[] { cassettes[0], cassettes[2] }, jukebox.myCassettes);
        // Playback begins on cassettes[2], because the first turn has already stepped past
        // cassettes[0].
        Assert.Equal(cassettes[2].clip, speaker.clip);
        RunUntil(() => speaker.clip == cassettes[0].clip, 200, "the next song once the first has ended");

        // Well before that song ends, the player bumps into the jukebox, which skips to the next.
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => speaker.clip == cassettes[2].clip, 90, "the bump skipping a song");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(2);
        // Playback goes on after the skip, and the displayer shows the new song's name.
        Assert.True(speaker.isPlaying);
        var displayer = Object.FindObjectOfType<scrCassetteDisplayer>();
        Assert.Equal("Song 3", displayer.title.text);
        Assert.True(displayer.visible);
        // the playing song's icon, the second collected, is enlarged and drawn on top
        Assert.Equal(new Vector3(1.6f, 1.6f, 1.6f), displayer.icons[1].transform.localScale);
        Assert.Equal(Vector3.one, displayer.icons[0].transform.localScale);
        Assert.Equal(displayer.icons[1].transform, displayer.transform.GetChild(displayer.transform.childCount - 1));
        AssertNoErrors();
    }

    [Fact]
    public void ACutsceneCueSilencesTheMusicThroughTheMixerUntilItEnds()
    {
        // The talker stands 4 units ahead, so walking forward reaches its talk range.
        StartWorld(2, () => Example.Scenes.CutsceneTalker(new Vector3(0, 0, 4)));
        EngineHost.Frames(2);
        Assert.Equal(0f, Mixer("MusicState"));

        InputSystemHost.Press("<Keyboard>/w");
        // Waiting for the prompt's text makes sure the player is in range before E is tapped.
        RunUntil(() => scrActionButtonPromt.instance.textMesh.text == "Talk", 240, "the talk prompt");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(2);
        Tap("<Keyboard>/e");
        // The cutscene counts as running while a scrStopMusic exists; its removal below marks the
        // cutscene's end.
        RunUntil(() => Object.FindObjectOfType<scrStopMusic>() != null, 30, "the cutscene");
        EngineHost.Frame();
        Assert.Equal(scrAudioMixerMaster.States.interruptingMusic, scrAudioMixerMaster.instance.state);
        // Only music is cut; the sound-effect and environment groups stay at 0.
        Assert.Equal(-80f, Mixer("MusicState"));
        Assert.Equal(0f, Mixer("SFXState"));
        Assert.Equal(0f, Mixer("EnvState"));

        // Finishes the conversation that is already under way.
        TalkTo("cutsceneTalk", alreadyTalking: true);
        RunUntil(() => Object.FindObjectOfType<scrStopMusic>() == null, 180, "the cutscene over");
        EngineHost.Frame();
        // With the cue gone, the mixer is back to normal and music to 0.
        Assert.Equal(scrAudioMixerMaster.States.normal, scrAudioMixerMaster.instance.state);
        Assert.Equal(0f, Mixer("MusicState"));
        AssertNoErrors();
    }

    [Fact]
    public void TheTrainMusicFadesOutAsTheTrainLeavesAndAcrossTheLoad()
    {
        Example.Scenes.RegisterAll();
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        // Sets the load target, so leaving Level25 leads to Level2.
        SystemMaster.mapSceneGoal = 2;
        SceneManager.LoadScene("Level25");
        EngineHost.Frames(2);
        var music = Object.FindObjectOfType<scrFadeOutMusic>();
        var source = music.GetComponent<AudioSource>();
        // The music is at full volume before the train leaves.
        Assert.Equal(1f, source.volume);

        RunUntil(() => music.fade, 180, "the train leaving");
        // The same object survives the load and arrives part way through its fade, between 0.2 and
        // 0.8.
        RunUntil(() => SceneManager.GetActiveScene().name == "Level2", 300, "the arrival");
        Assert.False(music == null);
        Assert.InRange(source.volume, 0.2f, 0.8f);
        // Five more seconds finish the fade at 0.
        EngineHost.RunFor(5f);
        Assert.Equal(0f, source.volume);
        AssertNoErrors();
    }

    [Fact]
    public void TheShopSellsNothingForTooFewSteps()
    {
        // Happy enough for the shop to be open, but 40 steps are too few for the item on show.
        Saved(g => { g.snailHappyPoints = 10; g.snailSteps = 40; });
        var snail = Ride();
        WhenAwake(snail);
        foreach (var room in new[] { scrSnail.States.kitchen, scrSnail.States.toilet, scrSnail.States.sport, scrSnail.States.shop })
            Right(snail, room);
        // The same four taps that buy in the purchase test: one for the price and three to
        // confirm.
        for (int i = 0; i < 4; i++) Tap("<Keyboard>/space");

        Assert.Equal("Не хватает денег!", snail.textMesh.text);
        // Nothing is paid and no clothing flag is set.
        Assert.Equal(40, Progress.snailSteps);
        Assert.DoesNotContain(true, Progress.snailBoughtClothes);
        AssertNoErrors();
    }
}
