using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

/// <summary>
/// The player's camera: the look input orbits it around the player, camera zones take it over
/// while the player is inside, and the field of view follows the option.
/// </summary>
public class CameraTests : GameTest
{
    static PlayerCamera Camera => PlayerCamera.instance;
    static Transform FollowPoint => Object.FindObjectOfType<MyPlayer>().CameraFollowPoint.transform;
    static float Distance => Vector3.Distance(Camera.transform.position, FollowPoint.position);
    static float Pitch => Mathf.DeltaAngle(0f, Camera.transform.eulerAngles.x);

    static MyCharacterController Standing(System.Action extra = null)
    {
        var player = StartWorld(2, extra);
        RunUntil(() => player.CheckIfOnGround(), 60, "the player standing");
        return player;
    }

    static void AssertLooksAtThePlayer()
    {
        var toPlayer = (FollowPoint.position - Camera.transform.position).normalized;
        Assert.True(Vector3.Angle(Camera.transform.forward, toPlayer) < 1f, "the camera looks " + Camera.transform.forward + ", the player is " + toPlayer);
    }

    [Fact]
    public void TheLookStickOrbitsTheCameraAroundThePlayer()
    {
        Standing();
        InputSystemHost.AddGamepad();
        Assert.Equal(0f, Camera.transform.eulerAngles.y, 1);

        InputSystemHost.Set("<Gamepad>/rightStick", new Vector2(1f, 0f));
        EngineHost.Frames(30);

        // One degree a frame for a full stick at sensitivity 1.
        Assert.Equal(30f, Camera.transform.eulerAngles.y, 0);
        Assert.Equal(8f, Distance, 1);
        AssertLooksAtThePlayer();

        ((DecimalOption)GameOptions.GetOption("CameraSensitivity")).Value = 2f;
        EngineHost.Frames(30);

        Assert.Equal(90f, Camera.transform.eulerAngles.y, 0);

        // Tilting up stops at the lowest pitch, and the ground pulls the camera in to just above
        // it: the follow point is 1.8 up, so the ground is 3.6 away at 30 degrees, less 0.2.
        InputSystemHost.Set("<Gamepad>/rightStick", new Vector2(0f, 1f));
        EngineHost.Frames(60);

        Assert.Equal(Camera.MinVerticalAngle, Pitch, 0);
        Assert.Equal(3.4f, Distance, 1);
        Assert.True(Camera.transform.position.y > 0f);
        AssertLooksAtThePlayer();

        // A flick that would take it 250 degrees up in one frame stops at the top limit.
        InputSystemHost.Set("<Gamepad>/rightStick", Vector2.zero);
        InputSystemHost.Set("<Mouse>/delta", new Vector2(0f, -125f));
        EngineHost.RunFor(1f);

        Assert.Equal(Camera.MaxVerticalAngle, Pitch, 0);
        AssertNoErrors();
    }

    [Fact]
    public void CenterCameraTurnsTheCameraBehindThePlayer()
    {
        Standing();
        InputSystemHost.Press("<Keyboard>/d");
        EngineHost.Frames(10);
        InputSystemHost.Release("<Keyboard>/d");
        EngineHost.Frames(10);
        Assert.Equal(0f, Camera.transform.eulerAngles.y, 0);

        InputSystemHost.Press("<Keyboard>/q");
        EngineHost.RunFor(1f);

        Assert.Equal(90f, Camera.transform.eulerAngles.y, 0);
        AssertLooksAtThePlayer();
        AssertNoErrors();
    }

    [Fact]
    public void ACameraAreaHoldsItsAngleAndDistanceWhileThePlayerIsInside()
    {
        var player = Standing(() => Example.Scenes.PassiveCameraArea(new Vector3(0f, 1f, 8f), new Vector3(6f, 4f, 6f), new Vector3(30f, 90f, 0f), 5f));

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => Camera.state == PlayerCamera.States.Passive, 120, "the walk into the area");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.RunFor(2f);

        Assert.Equal(PlayerCamera.States.Passive, Camera.state);
        Assert.Equal(90f, Camera.transform.eulerAngles.y, 0);
        Assert.Equal(30f, Pitch, 0);
        Assert.InRange(Distance, 4.9f, 5.1f);
        AssertLooksAtThePlayer();

        // Looking around inside the area turns the camera only for a moment: it is pulled back.
        InputSystemHost.Set("<Mouse>/delta", new Vector2(40f, 0f));
        EngineHost.Frame();
        Assert.True(Camera.transform.eulerAngles.y > 110f, "yaw " + Camera.transform.eulerAngles.y);
        EngineHost.RunFor(1f);
        Assert.Equal(90f, Camera.transform.eulerAngles.y, 0);

        // Back, away from the camera that now faces along x, and out of the area's side.
        InputSystemHost.Press("<Keyboard>/s");
        RunUntil(() => Camera.state == PlayerCamera.States.FreeRoam, 120, "the walk out of the area");
        InputSystemHost.Release("<Keyboard>/s");
        EngineHost.RunFor(2f);

        // Back to the free distance, and the zone's steep pitch eased to at most 25 degrees.
        Assert.InRange(Distance, 7.9f, 8.1f);
        Assert.Equal(25f, Pitch, 0);
        AssertLooksAtThePlayer();
        AssertNoErrors();
    }

    [Fact]
    public void ATimedCameraAreaLetsGoAfterItsDurationEachTimeThePlayerComesIn()
    {
        var player = Standing(() => Example.Scenes.PassiveCameraArea(new Vector3(0f, 1f, 8f), new Vector3(6f, 4f, 6f), new Vector3(30f, 0f, 0f), 5f).duration = 1f);

        for (int visit = 0; visit < 2; visit++)
        {
            InputSystemHost.Press("<Keyboard>/w");
            RunUntil(() => Camera.state == PlayerCamera.States.Passive, 120, "the walk into the area");
            InputSystemHost.Release("<Keyboard>/w");
            EngineHost.RunFor(0.5f);
            Assert.Equal(PlayerCamera.States.Passive, Camera.state);
            RunUntil(() => Camera.state == PlayerCamera.States.FreeRoam, 60, "the timed release");

            InputSystemHost.Press("<Keyboard>/s");
            RunUntil(() => player.transform.position.z < 3f, 120, "the walk out of the area");
            InputSystemHost.Release("<Keyboard>/s");
            EngineHost.Frames(5);
        }
        AssertNoErrors();
    }

    [Fact]
    public void TheWaypointMarksAPointAheadFadesNearItAndHidesBehindTheCamera()
    {
        StartWorld();
        var waypoint = scrWaypointSystem.instance;

        waypoint.MovePointer(new Vector3(0f, 0f, 20f));
        EngineHost.RunFor(1f);

        Assert.True(waypoint.iconImage.activeSelf);
        var screen = Camera.camera.WorldToScreenPoint(new Vector3(0f, 0f, 20f));
        Assert.Equal(new Vector3(screen.x, screen.y, 0f), waypoint.iconImage.transform.position);
        Assert.Equal(1f, waypoint.canvasGroup.alpha);

        // Within about 3.16 of the player (10 squared) the marker does not fade in.
        waypoint.MovePointer(new Vector3(0f, 0f, 3f));
        EngineHost.RunFor(0.5f);
        Assert.Equal(0f, waypoint.canvasGroup.alpha);

        waypoint.MovePointer(new Vector3(0f, 0f, -20f));
        EngineHost.Frame();
        Assert.False(waypoint.iconImage.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void BillboardsTurnToTheCameraAndFlatOnesStayUpright()
    {
        GameObject flat = null, full = null;
        StartWorld(2, () =>
        {
            flat = Example.Scenes.Billboard(new Vector3(3f, 1f, 3f), true);
            full = Example.Scenes.Billboard(new Vector3(-3f, 1f, 3f), false);
        });

        // The mouse turns the camera 30 degrees right and tilts it 10 degrees down.
        InputSystemHost.Set("<Mouse>/delta", new Vector2(30f, -10f));
        EngineHost.Frames(40);

        Assert.Equal(10f, Pitch, 0);
        Assert.Equal(new Vector3(0f, Camera.transform.eulerAngles.y, 0f), flat.transform.eulerAngles);
        var toCamera = (Camera.transform.position - full.transform.position).normalized;
        Assert.True(Vector3.Angle(full.transform.forward, toCamera) < 0.1f);
        AssertNoErrors();
    }

    [Fact]
    public void AfterALevelsIntroductionTheCameraFollowsThePlayerAgain()
    {
        Example.Scenes.RegisterAll();
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level1");
        RunUntil(Example.Program.TitleShown, 600, "the level's title");
        var introduction = Object.FindObjectOfType<scrLevelIntroduction>();

        // Action starts the level, and again skips the camera's tour of it.
        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => !introduction.startGameHider.visible, 60, "the start");
        InputSystemHost.Release("<Keyboard>/e");
        RunUntil(() => introduction.GameTitle.color.a <= 0, 120, "the title's fade");
        EngineHost.RunFor(0.6f);
        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => Camera.scriptIsOn, 240, "the end of the introduction");
        InputSystemHost.Release("<Keyboard>/e");
        EngineHost.RunFor(1f);

        Assert.InRange(Distance, 7.9f, 8.1f);
        AssertLooksAtThePlayer();
        AssertNoErrors();
    }
}
