/*
 * Walks the player into the world's gadgets and watches positions, states and sounds frame by
 * frame. Standing starts level 2 with the test's own objects and returns only once the player is
 * on the ground. Most gadgets are placed at z 4 and reached by holding W, then waited on with
 * RunUntil. The glider test also measures that the glider's fall and slowdown scale with
 * Time.timeScale. The last test checks the plain per-frame movers against speeds in units or
 * degrees per second.
 */
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class GadgetTests : GameTest
{
    /// <summary>
    /// Waiting for CheckIfOnGround means no test starts moving while the player is still settling
    /// onto the ground.
    /// </summary>
    static MyCharacterController Standing(System.Action extra)
    {
        var player = StartWorld(2, extra);
        RunUntil(() => player.CheckIfOnGround(), 60, "the player standing");
        return player;
    }

    [Fact]
    public void ACannonFiresThePlayerAlongItsBarrel()
    {
        scrCannon cannon = null;
        // Euler(-45, 0, 0) tilts the barrel's forward to point up and along +z. That direction is
        // why the flight check asks for y above 2 and z above 7.
        var player = Standing(() => cannon = Example.Scenes.Cannon(new Vector3(0f, 0f, 4f), Quaternion.Euler(-45f, 0f, 0f), 20f));

        InputSystemHost.Press("<Keyboard>/w");
        // The shot is detected by the player's state switching to Diving.
        RunUntil(() => player.state == MyCharacterController.States.Diving, 120, "the shot");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(3);

        // Three frames after the shot, the barrel mesh's z scale is below 0.5.
        Assert.True(cannon.mesh.transform.localScale.z < 0.5f, "the barrel squashed by the shot");
        Assert.True(cannon.GetComponent<AudioSource>().isPlaying);
        RunUntil(() => player.transform.position.y > 2f && player.transform.position.z > 7f, 60, "the flight along the barrel");
        Assert.Equal(MyCharacterController.States.Diving, player.state);
        AssertNoErrors();
    }

    [Fact]
    public void ABouncerThrowsThePlayerUp()
    {
        scrBouncer bouncer = null;
        int bounces = 0;
        var player = Standing(() =>
        {
            bouncer = Example.Scenes.Bouncer(new Vector3(0f, 0f, 4f), 20f);
            // The onBounce listener counts bounces, so the test can check that exactly one
            // happened on the way up to y 5.
            bouncer.onBounce.AddListener(() => bounces++);
        });

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => bounces > 0, 120, "the bounce");
        InputSystemHost.Release("<Keyboard>/w");
        RunUntil(() => player.transform.position.y > 5f, 60, "the height");

        Assert.Equal(1, bounces);
        // The bounce has turned objectToAnimate away from a y angle of 0.
        Assert.NotEqual(0f, bouncer.objectToAnimate.transform.localEulerAngles.y);
        AssertNoErrors();
    }

    [Fact]
    public void ADiveIntoATeleporterComesOutAtItsDestination()
    {
        var destination = new Vector3(20f, 0f, 20f);
        scrTeleporter teleporter = null;
        var player = Standing(() =>
        {
            teleporter = Example.Scenes.Teleporter(new Vector3(0f, 0f, 4f), destination);
            // Turning the destination 90 degrees about y points its forward along +x. The check
            // that the x velocity exceeds 5 relies on this.
            teleporter.destination.rotation = Quaternion.Euler(0f, 90f, 0f);
        });

        // walking in is not enough: it takes a dive
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => teleporter.GetComponent<TriggerChecker>().foundPlayer(), 60, "the walk in");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(5);
        // The TriggerChecker finding the player, followed by five frames, shows that standing
        // inside does not teleport.
        Assert.False(teleporter.isTeleporting);

        // Left Shift starts the dive. The player is held by blockMovement while isTeleporting is
        // set, and freed afterwards.
        InputSystemHost.Press("<Keyboard>/leftShift");
        RunUntil(() => teleporter.isTeleporting, 60, "the teleport");
        InputSystemHost.Release("<Keyboard>/leftShift");
        Assert.True(player.blockMovement);
        RunUntil(() => !teleporter.isTeleporting, 300, "the wipe");
        EngineHost.Frames(3);

        Assert.True(Vector3.Distance(destination, player.transform.position) < 2f, "at " + player.transform.position);
        Assert.False(player.blockMovement);
        Assert.Equal(MyCharacterController.States.Diving, player.state);
        Assert.True(player.GetCurrentVelocity().x > 5f, "shot along the destination's forward axis");
        // its one-second sound started once, at the dive in, though the player stayed inside during the wipe
        EngineHost.RunFor(0.5f);
        // Half a second after arrival the teleporter's sound has stopped.
        Assert.False(teleporter.GetComponent<AudioSource>().isPlaying);
        AssertNoErrors();
    }

    [Fact]
    public void TheHangGliderCarriesThePlayerUntilItCrashes()
    {
        scrHangglider glider = null;
        var player = Standing(() =>
        {
            // The glider starts 2 up at z 4, turned 180 degrees to face -z. A 20 by 10 wall at z
            // -4 lies across that path, which is what the crash later hits.
            glider = Example.Scenes.Hangglider(new Vector3(0f, 2f, 4f), Quaternion.Euler(0f, 180f, 0f));
            var wall = new GameObject("Cliff");
            wall.transform.position = new Vector3(0f, 5f, -4f);
            wall.AddComponent<BoxCollider>().size = new Vector3(20f, 10f, 1f);
        });
        // home is kept because the glider is expected back at exactly this position after the
        // crash.
        var home = glider.transform.position;

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => glider.isOn, 120, "the take-off");
        InputSystemHost.Release("<Keyboard>/w");
        InputSystemHost.Press("<Keyboard>/d");
        EngineHost.RunFor(0.5f);
        InputSystemHost.Release("<Keyboard>/d");

        Assert.True(glider.transform.position.z < home.z - 1f, "the glider flew off, at " + glider.transform.position);
        // Starting from a yaw of 180, half a second of D must take it past 200.
        Assert.True(glider.transform.eulerAngles.y > 200f, "D turned the glider right, to " + glider.transform.eulerAngles.y);
        Assert.True(Vector3.Distance(glider.transform.position, player.transform.position) < 0.2f, "the player hangs on");
        Assert.True(player.blockMovementInput);
        Assert.True(glider.NikoImage.activeSelf);
        Assert.False(glider.rope.activeSelf);
        // During flight, NikoImage and the first turnOnDuringFlight object are on, and the rope is
        // off.
        Assert.True(glider.turnOnDuringFlight[0].activeSelf);

        // gravity and drag go by game time: at twice the time scale, in half the frames, the glider
        // falls and slows down as much in half a second
        (float fall, float slowdown) HalfASecond()
        {
            // Each speed is a one-frame displacement divided by that frame's deltaTime. fall is
            // the drop in y over the half second, and slowdown is the end horizontal speed over
            // the start one.
            var p0 = glider.transform.position;
            EngineHost.Frame();
            var v0 = (glider.transform.position - p0) / Time.deltaTime;
            EngineHost.RunFor(0.5f);
            var p1 = glider.transform.position;
            EngineHost.Frame();
            var v1 = (glider.transform.position - p1) / Time.deltaTime;
            return (p0.y - p1.y, new Vector2(v1.x, v1.z).magnitude / new Vector2(v0.x, v0.z).magnitude);
        }
        var normal = HalfASecond();
        Time.timeScale = 2f;
        var fast = HalfASecond();
        // The time scale goes back to 1 before the wait for the crash, so the rest of the test
        // runs at normal speed.
        Time.timeScale = 1f;
        Assert.InRange(fast.fall / normal.fall, 0.9f, 1.1f);
        Assert.InRange(fast.slowdown / normal.slowdown, 0.95f, 1.05f);

        RunUntil(() => !glider.isOn, 300, "the crash");
        EngineHost.Frames(2);
        Assert.False(glider.turnOnDuringFlight[0].activeSelf);
        Assert.Equal(home, glider.transform.position);
        Assert.False(player.blockMovementInput);
        // After the crash the glider is reset to home, the player is freed and thrown upward with
        // y velocity above 5.
        Assert.True(player.GetCurrentVelocity().y > 5f, "thrown up by the crash");
        AssertNoErrors();
    }

    [Fact]
    public void RunningIntoAKickableKicksItAway()
    {
        scrKickable crate = null;
        GameObject resting = null, loose = null;
        var player = Standing(() =>
        {
            crate = Example.Scenes.Kickable(new Vector3(0f, 0.4f, 4f));
            var check = crate.gameObject.AddComponent<scrCheckKinematic>();
            // scrCheckKinematic watches the crate's rigidbody. RestingMark is on and LooseMark is
            // off while the crate is kinematic; after the kick they swap.
            check.rigidbody = crate.GetComponent<Rigidbody>();
            resting = new GameObject("RestingMark");
            loose = new GameObject("LooseMark");
            check.objectsToTurnOn = new System.Collections.Generic.List<GameObject> { resting };
            check.objectsToTurnOff = new System.Collections.Generic.List<GameObject> { loose };
        });
        Assert.True(resting.activeSelf);
        Assert.False(loose.activeSelf);

        InputSystemHost.Press("<Keyboard>/w");
        // The kick shows as the crate's rigidbody leaving kinematic mode.
        RunUntil(() => !crate.GetComponent<Rigidbody>().isKinematic, 120, "the kick");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frames(30);

        // Thirty frames after the kick, the crate is more than 4 units ahead of the player.
        Assert.True(crate.transform.position.z > player.transform.position.z + 4f, "the crate flew off, at " + crate.transform.position);
        Assert.False(resting.activeSelf);
        Assert.True(loose.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void WalkingThroughAFogRoomPastABreakable()
    {
        scrExplodeInParticles breakable = null;
        var player = Standing(() =>
        {
            // White fog with an end distance of 300 is set before the room exists, so the values
            // after leaving can be compared with it.
            RenderSettings.fogColor = Color.white;
            RenderSettings.fogEndDistance = 300f;
            Example.Scenes.FogRoom(new Vector3(0f, 1f, 6f), new Vector3(6f, 4f, 4f), Color.black);
            breakable = Example.Scenes.Breakable(new Vector3(0f, 0f, 6f));
        });

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => RenderSettings.fogColor == Color.black, 120, "the fog inside");
        // Inside the room the fog takes the room's black colour and an end distance of 70.
        Assert.Equal(70f, RenderSettings.fogEndDistance);
        RunUntil(() => !breakable.objectToRemove.activeSelf, 60, "the burst");
        // Breaking swaps objectToRemove for particleEffect.
        Assert.True(breakable.particleEffect.activeSelf);
        RunUntil(() => RenderSettings.fogColor == Color.white, 120, "the fog outside");
        Assert.Equal(300f, RenderSettings.fogEndDistance);
        // Unity's == treats a destroyed object as null, so this waits for the breakable to be
        // destroyed.
        RunUntil(() => breakable == null, 60, "the broken prop gone");
        AssertNoErrors();
    }

    [Fact]
    public void TheMovingWorldObjectsMoveFrameByFrame()
    {
        scrJustMove cloud = null, localCloud = null;
        scrMoveTracks tracks = null;
        scrPropeller propeller = null;
        scrSpin spinner = null;
        scrLockAngles sign = null;
        scrForceHomeY shadow = null;
        var player = StartWorld(2, () =>
        {
            cloud = new GameObject("Cloud").AddComponent<scrJustMove>();
            cloud.speed = new Vector3(6f, 0f, 0f);
            var parent = new GameObject("Turned");
            parent.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            localCloud = new GameObject("LocalCloud").AddComponent<scrJustMove>();
            localCloud.transform.SetParent(parent.transform, false);
            localCloud.speed = new Vector3(6f, 0f, 0f);
            localCloud.local = true;
            tracks = new GameObject("Tracks").AddComponent<scrMoveTracks>();
            tracks.speed = new Vector3(0f, 0f, 3f);
            tracks.resetDistance = 2f;
            propeller = new GameObject("Propeller").AddComponent<scrPropeller>();
            propeller.speed = 2f;
            spinner = new GameObject("Spinner").AddComponent<scrSpin>();
            spinner.speed = 60f;
            sign = new GameObject("Sign").AddComponent<scrLockAngles>();
            sign.transform.SetParent(spinner.transform, false);
            sign.angles = new Vector3(0f, 30f, 0f);
            shadow = new GameObject("Shadow").AddComponent<scrForceHomeY>();
            shadow.transform.position = new Vector3(0f, 0.05f, 0f);
            shadow.followObject = GameObject.FindGameObjectWithTag("CharacterController");
        });
        // One frame passes before the start values are taken, so setup is not counted in the 30
        // measured frames.
        EngineHost.Frame();
        var cloudStart = cloud.transform.position;
        var localStart = localCloud.transform.position;
        float tracksStart = tracks.transform.position.z, propellerStart = propeller.transform.eulerAngles.z, spinnerStart = spinner.transform.eulerAngles.y;

        // The expected values imply 1/60 second frames, so 30 frames are half a second. The cloud
        // moves 6 × 0.5 = 3 along x. The local cloud moves 3 along its turned parent's x, which is
        // world -z. The tracks move 3 × 0.5 = 1.5, and the spinner turns 60 × 0.5 = 30 degrees.
        EngineHost.Frames(30);

        Assert.Equal(cloudStart.x + 3f, cloud.transform.position.x, 2);
        Assert.Equal(localStart.z - 3f, localCloud.transform.position.z, 2);
        Assert.Equal(tracksStart + 1.5f, tracks.transform.position.z, 2);
        Assert.Equal(propellerStart + 50f, propeller.transform.eulerAngles.z, 1);
        Assert.Equal(spinnerStart + 30f, spinner.transform.eulerAngles.y, 1);
        // The sign is a child of the spinner yet stays at a world yaw of 30, because scrLockAngles
        // holds its angles.
        Assert.Equal(30f, sign.transform.eulerAngles.y, 1);

        // Twelve more frames bring the tracks to 3 × 42/60 = 2.1 from the origin. That passes
        // resetDistance 2, so they are back near 0.
        EngineHost.Frames(12);
        Assert.True(tracks.transform.position.z < 0.5f, "the tracks snapped home after resetDistance");

        // the shadow keeps under the player as it walks and jumps, at its own height
        InputSystemHost.Press("<Keyboard>/w");
        InputSystemHost.Press("<Keyboard>/space");
        RunUntil(() => player.transform.position.y > 1f && player.transform.position.z > 1f, 60, "the jump forward");
        // The shadow keeps its own y of 0.05 while following the player's z.
        Assert.Equal(0.05f, shadow.transform.position.y, 3);
        Assert.Equal(player.transform.position.z, shadow.transform.position.z, 3);
        AssertNoErrors();
    }
}
