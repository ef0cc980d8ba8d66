using System.IO;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    static scrLevelIntroduction Boot()
    {
        Example.Scenes.RegisterAll();
        SceneManager.LoadScene("Boot");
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
        Assert.Equal(21, saved.generalGameData.currentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void AStartGoesToTheLevelInTheSave()
    {
        var data = new GameData();
        data.generalGameData.currentLevel = 3;
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));

        Boot();

        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        Assert.Equal(2, scrWorldSaveDataContainer.instance.worldIndex);
        AssertNoErrors();
    }
}
