/*
 * Starts the game from its boot scene or from a bare level, then checks where it lands and what
 * the title and the save hold. Boot registers the example scenes, loads Boot and waits for a
 * level's title, so any save written beforehand decides the level reached. One test removes the
 * transition manager before loading, to check that the introduction ends into play without it.
 */
using System.IO;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    static scrLevelIntroduction Boot()
    {
        Example.Scenes.RegisterAll();
        SceneManager.LoadScene("Boot");
        // The long limit covers the splash and startup scenes that come before the level.
        RunUntil(Example.Program.TitleShown, 3600, "the level's title");
        return Object.FindObjectOfType<scrLevelIntroduction>();
    }

    [Fact]
    public void ANewGameGoesFromTheSplashToLevel21sTitle()
    {
        var introduction = Boot();

        Assert.Equal("Level21", SceneManager.GetActiveScene().name);
        Assert.Equal("Level 21", introduction.titleTextMesh.text);
        var saved = SavedFile();
        // A new game saves 21 as the current level, matching the scene loaded.
        Assert.Equal(21, saved.generalGameData.currentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void AnIntroductionWithoutATransitionManagerEndsIntoPlayAtTheCamerasDistance()
    {
        Example.Scenes.RegisterAll();
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        // Removed before the level loads, so the introduction runs without it from the start.
        Object.DestroyImmediate(Object.FindObjectOfType<scrTransitionManager>().gameObject);
        SceneManager.LoadScene("Level1");
        RunUntil(Example.Program.TitleShown, 600, "the level's title");
        var introduction = Object.FindObjectOfType<scrLevelIntroduction>();
        // A player whose zoom leaves the camera's own distance alone.
        Object.FindObjectOfType<MyPlayer>().cameraDistance = 0f;

        // Action starts the level, and again skips the camera's tour of it.
        InputSystemHost.Press("<Keyboard>/e");
        RunUntil(() => !introduction.startGameHider.visible, 60, "the start");
        InputSystemHost.Release("<Keyboard>/e");
        // The second E comes after the title has faded and a short wait, which is when it skips
        // the tour.
        RunUntil(() => introduction.GameTitle.color.a <= 0, 120, "the title's fade");
        EngineHost.RunFor(0.6f);
        Tap("<Keyboard>/e");

        Assert.True(PlayerCamera.instance.scriptIsOn);
        Assert.False(MyCharacterController.instance.blockMovementInput);
        // With a zoom of 0, the camera keeps its own distance of 8.
        Assert.Equal(8f, PlayerCamera.instance.TargetDistance);
        AssertNoErrors();
    }

    [Fact]
    public void AStartGoesToTheLevelInTheSave()
    {
        var data = new GameData();
        data.generalGameData.currentLevel = 3;
        // A fresh save with only currentLevel set to 3, written where the game reads it.
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));

        Boot();

        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        // Level3 belongs to world index 2.
        Assert.Equal(2, scrWorldSaveDataContainer.instance.worldIndex);
        AssertNoErrors();
    }
}
