using UnityEngine;

namespace Example
{
    /// <summary>Starts the game headless under the engine stand-in and runs its frames.</summary>
    public static class Program
    {
        public static int Main()
        {
            EngineHost.Build(() => Scenes.SystemMaster());
            EngineHost.Frames(10);
            return EngineHost.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
