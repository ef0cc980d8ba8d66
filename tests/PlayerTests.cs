/*
 * Checks the player controller's moves in level 2: jumps and a buffered jump, the dive, swimming,
 * turning, ladders, pain and deadly water, and the secret move. Each test holds keys and waits on
 * the controller's state, velocity and position, and on the animation strip the sprite shows.
 * Standing starts the level and waits until the player is grounded, so every test begins from the
 * ground. Strip finds the playing strip's name from the frame where the animator began. Save reads
 * and writes the live general game data, not the file.
 */
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// This is the in-memory data, so setting a field changes the running game at once.
    /// </summary>
    static GeneralGameData Save => scrGameSaveManager.instance.gameData.generalGameData;

    /// <summary>The strip the sprite's animator shows, as PlayerAnimations picked it.</summary>
    static string Strip(MyCharacterController player)
    {
        var animator = player.playerAnimationManager.GetComponent<scrAnimateTextureArray>();
        // The position of FrameBegin among the strips' begin indices is the same position in
        // AnimationNames. A FrameBegin that begins no strip gives -1 and the lookup fails.
        return animator.Bank.AnimationNames[animator.Bank.AnimationBeginIndices.IndexOf(animator.FrameBegin)];
    }

    static MyCharacterController Standing(System.Action extra = null)
    {
        // The extra action runs while the world is being built, before the first frame.
        var player = StartWorld(2, extra);
        RunUntil(() => player.CheckIfOnGround(), 60, "the player standing");
        return player;
    }

    [Fact]
    public void JumpLeavesTheGroundAndLands()
    {
        var player = Standing();

        InputSystemHost.Press("<Keyboard>/space");
        RunUntil(() => player.transform.position.y > 1.5f, 60, "the full jump");
        InputSystemHost.Release("<Keyboard>/space");
        RunUntil(() => player.GetCurrentVelocity().y < 0, 120, "the fall");
        // The falling strip is already playing while the player is still in the air.
        Assert.StartsWith("NikoFall", Strip(player));
        RunUntil(() => player.CheckIfOnGround(), 120, "the landing");

        // The squash must show within 5 frames of touching down.
        RunUntil(() => player.squisher.transform.localScale.y < 1f, 5, "the landing squash");
        // A precision of 1 rounds to one decimal, so the landing height must lie within about 0.05
        // of 0.
        Assert.Equal(0f, player.transform.position.y, 1);
        Assert.Equal(MyCharacterController.States.Normal, player.state);
        AssertNoErrors();
    }

    [Fact]
    public void AJumpPressedJustBeforeLandingIsKeptButOneAtTheTopIsNot()
    {
        var player = Standing();

        // pressed again at the top of a jump, far from the ground: dropped
        InputSystemHost.Press("<Keyboard>/space");
        RunUntil(() => player.GetCurrentVelocity().y < 0, 60, "the top");
        InputSystemHost.Release("<Keyboard>/space");
        EngineHost.Frame();
        InputSystemHost.Press("<Keyboard>/space");
        EngineHost.Frame();
        InputSystemHost.Release("<Keyboard>/space");
        RunUntil(() => player.CheckIfOnGround(), 60, "the landing");
        // A kept press would lift the player within these ten frames, so still being grounded
        // shows it was dropped.
        EngineHost.Frames(10);
        Assert.True(player.CheckIfOnGround());

        // pressed just above the ground (within JumpPreGroundingGraceTime): jumps on landing
        InputSystemHost.Press("<Keyboard>/space");
        RunUntil(() => player.GetCurrentVelocity().y < 0, 60, "the top");
        InputSystemHost.Release("<Keyboard>/space");
        // Below y 0.6 on the way down counts as just above the ground.
        RunUntil(() => player.transform.position.y < 0.6f, 60, "the fall");
        InputSystemHost.Press("<Keyboard>/space");
        // Space stays held, and the jump must start within 10 frames, as the player lands.
        RunUntil(() => player.GetCurrentVelocity().y > 0, 10, "the buffered jump");
        AssertNoErrors();
    }

    [Fact]
    public void DiveShootsForwardAndTheHopCancelsIt()
    {
        var player = Standing();
        InputSystemHost.Press("<Keyboard>/w");
        // Ten frames of walking give the dive a direction and a running start along z.
        EngineHost.Frames(10);

        InputSystemHost.Press("<Keyboard>/leftShift");
        RunUntil(() => player.state == MyCharacterController.States.Diving, 10, "the dive");
        EngineHost.Frames(2);
        // Two frames into the dive, the forward speed along z is over 10; the message prints the
        // full velocity.
        Assert.True(player.GetCurrentVelocity().z > 10f, "dive speed " + player.GetCurrentVelocity());
        Assert.StartsWith("NikoDive", Strip(player));
        InputSystemHost.Release("<Keyboard>/leftShift");
        RunUntil(() => player.CheckIfOnGround(), 120, "the belly landing");
        // Touching the ground does not end the dive; the player stays Diving until the hop.
        Assert.Equal(MyCharacterController.States.Diving, player.state);

        InputSystemHost.Press("<Keyboard>/space");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 10, "the dive-cancel hop");
        EngineHost.Frames(2);
        Assert.True(player.GetCurrentVelocity().y > 0f);
        AssertNoErrors();
    }

    [Fact]
    public void WalkingIntoDeepWaterSwims()
    {
        // The water is centred at z 8 and 3 high, so the player meets it while walking forward.
        var player = Standing(() => Example.Scenes.Water(new Vector3(0f, 0f, 8f), new Vector3(10f, 3f, 10f)));

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => player.state == MyCharacterController.States.Swimming, 120, "the swim");
        // At least one splash sound is playing when the swim begins.
        Assert.Contains(player.sfxSplash.instances, s => s.GetComponent<AudioSource>().isPlaying);
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(90);

        // afloat: held WaterDepth under the surface (1.5)
        Assert.Equal(MyCharacterController.States.Swimming, player.state);
        // Precision 2: the height must equal 1.5 minus WaterDepth to two decimals.
        Assert.Equal(1.5f - player.WaterDepth, player.transform.position.y, 2);
        Assert.True(player.isTouchingWater);
        Assert.StartsWith("NikoSwim", Strip(player));

        // the splash rises, falls back and fades in a few seconds, then parks itself for the pool
        RunUntil(() => player.sfxSplash.instances.TrueForAll(s => s.transform.position.y == -5000f), 300, "the splash parked");
        AssertNoErrors();
    }

    [Fact]
    public void ARequestedFacingTurnsTheFrontCheckerWhichLetsGoOfADestroyedCrate()
    {
        GameObject crate = null;
        var player = Standing(() =>
        {
            crate = new GameObject("Crate");
            // The crate hangs 1 unit to the player's right at height 1.25, out of the front
            // checker's reach while the player faces forward.
            crate.transform.position = new Vector3(1f, 1.25f, 0f);
            crate.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        });
        Assert.True(player.trigFrontMid.isEmpty());

        // turned by another component, with no move input
        player.requestNewDirection(Vector3.right);
        EngineHost.Frames(3);
        // A request for Vector3.right turns the direction object to a yaw of 90 degrees within 3
        // frames.
        Assert.Equal(90f, player.directionObject.transform.eulerAngles.y, 0);
        Assert.False(player.trigFrontMid.isEmpty());

        // destroyed inside the checker, the crate sends no exit
        Object.Destroy(crate);
        // Destroy takes effect at the end of the frame; three frames later the checker reports
        // empty all the same.
        EngineHost.Frames(3);
        Assert.True(player.trigFrontMid.isEmpty());
        AssertNoErrors();
    }

    [Fact]
    public void ALadderIsClimbedAndLeftWithAHopAtTheTop()
    {
        // A 4-high ladder at z 5, facing back toward the player.
        var player = Standing(() => Example.Scenes.Ladder(new Vector3(0f, 0f, 5f), Vector3.back, 4f));

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => player.state == MyCharacterController.States.Climbing, 120, "the climb");
        // Once climbing, the player is held at the ladder's z of 5.
        Assert.Equal(5f, player.transform.position.z, 1);
        RunUntil(() => player.transform.position.y > 2f, 60, "the way up");
        Assert.Equal(MyCharacterController.States.Climbing, player.state);
        RunUntil(() => player.state == MyCharacterController.States.Normal, 60, "the top");
        EngineHost.Frames(2);
        // Two frames after leaving the ladder the vertical speed is still upward, which is the
        // hop.
        Assert.True(player.GetCurrentVelocity().y > 0f, "the hop off the top");
        RunUntil(() => player.CheckIfOnGround(), 120, "the landing on the wall");
        // The player lands on top of the 4-high wall.
        Assert.Equal(4f, player.transform.position.y, 1);
        AssertNoErrors();
    }

    [Fact]
    public void PainSendsThePlayerBackToTheLastDaisy()
    {
        scrDaisy daisy = null;
        var player = Standing(() =>
        {
            daisy = Example.Scenes.Daisy(new Vector3(0f, 0f, 3f));
            // The daisy at z 3 lies on the way to the pain strip at z 10, so it is touched first.
            Example.Scenes.Pain(new Vector3(0f, 0.5f, 10f), new Vector3(10f, 1f, 1f));
        });

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => player.currentDaisy == daisy.gameObject, 120, "the daisy");
        RunUntil(() => player.state == MyCharacterController.States.backToDaisy, 120, "the pain");
        // One frame lets the hurt strip replace the walking one.
        EngineHost.Frame();
        Assert.StartsWith("NikoHurt", Strip(player));
        InputSystemHost.Release("<Keyboard>/w");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 120, "the return");
        RunUntil(() => player.CheckIfOnGround(), 120, "the landing");

        // The return puts the player back on the daisy at z 3.
        Assert.Equal(3f, player.transform.position.z, 0);
        Assert.True(daisy.modelOpen.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void InDeadlyWaterASwimEndsBackAtTheStartWhenNoDaisyWasTouched()
    {
        var player = Standing(() =>
        {
            Example.Scenes.Water(new Vector3(0f, 0f, 8f), new Vector3(10f, 3f, 10f));
            // This object makes the water deadly; no daisy exists in this scene.
            new GameObject("WaterIsDeath").AddComponent<scrWaterIsDeath>();
        });

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => player.state == MyCharacterController.States.backToDaisy, 120, "the drowning");
        InputSystemHost.Release("<Keyboard>/w");
        RunUntil(() => player.state == MyCharacterController.States.Normal, 120, "the return");
        RunUntil(() => player.CheckIfOnGround(), 120, "the landing");

        // With no daisy touched, the return ends within 0.1 of the world origin where the player
        // started.
        Assert.True(Vector3.Distance(Vector3.zero, player.transform.position) < 0.1f, "at " + player.transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void TheSecretMoveIsBoughtThenSpendsTwentyApples()
    {
        var player = Standing();
        Save.appleAmount = 270;
        // the reward object, switched on by its cue, buys the move
        new GameObject("SecretMoveReward").AddComponent<scrObtainSecretMove>();
        EngineHost.Frame();
        Assert.True(Save.secretMove);
        Assert.Equal(20, Save.appleAmount);

        // held: a jump, then the charge on the ground; let go after secretMoveWaitTime + 1 seconds
        InputSystemHost.Press("<Keyboard>/space");
        // 3.5 seconds with Space held covers the jump and the charge on the ground, and the apples
        // stay at 20 until the release.
        EngineHost.RunFor(3.5f);
        Assert.True(player.CheckIfOnGround());
        Assert.Equal(20, Save.appleAmount);
        InputSystemHost.Release("<Keyboard>/space");
        // The release spends the remaining 20 apples, down to 0, within 10 frames.
        RunUntil(() => Save.appleAmount == 0, 10, "the apples spent");

        // Whether the release's frame damps the launch like a cut jump or not, it goes far above a jump.
        RunUntil(() => player.transform.position.y > 20f, 120, "the launch");
        AssertNoErrors();
    }
}
