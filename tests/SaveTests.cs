using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests : GameTest
{
    string SavePath => Path.Combine(DataPath, scrGameSaveManager.saveName + ".json");

    [Fact]
    public void NewGameWritesTheSaveFile()
    {
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        RunUntil(() => scrGameSaveManager.instance.loaded, 10, "the save loaded");

        Assert.True(File.Exists(SavePath));
        var written = JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        Assert.Equal(16, written.worldsData.Count);
        Assert.Equal(16, written.generalGameData.unlockedLevels.Count);
        AssertNoErrors();
    }
}
