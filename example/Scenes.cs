using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part: builds the objects that the game's scenes hold, with the fields a scene would
    /// set, and registers the content of the scenes the game loads by name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The object kept across loads that holds the save manager and the other managers.</summary>
        public static GameObject SystemMaster()
        {
            var go = new GameObject("SystemMaster") { tag = "SystemMaster" };
            go.AddComponent<SystemMaster>();
            go.AddComponent<scrGameSaveManager>();
            return go;
        }
    }
}
