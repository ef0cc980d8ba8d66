using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Starts the game headless under the engine stand-in: the boot scene's splash, the Startup
    /// scene, then the saved level, until the level's title has shown.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene("Boot");
            bool shown = EngineHost.RunUntil(TitleShown, 60 * 60);
            var introduction = Object.FindObjectOfType<scrLevelIntroduction>();
            System.Console.WriteLine(shown
                ? "Level " + scrGameSaveManager.instance.gameData.generalGameData.currentLevel + " (" + SceneManager.GetActiveScene().name + "): " + introduction.titleTextMesh.text
                : "The level's title did not show.");
            Application.Quit();
            return shown && EngineHost.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>The level introduction's title screen is fully shown.</summary>
        public static bool TitleShown()
        {
            var introduction = Object.FindObjectOfType<scrLevelIntroduction>();
            return introduction != null && introduction.startGameHider.visible && introduction.GameTitle.color.a >= 1;
        }
    }
}
