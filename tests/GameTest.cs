using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new run of the game: every object gone, every static field of the game and
/// the engine stand-in back to its first value, and an empty persistentDataPath of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        EngineHost.Reset();
        ResetStatics();
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    static void ResetStatics()
    {
        foreach (var asm in new[] { typeof(scrGameSaveManager).Assembly, typeof(Example.Scenes).Assembly })
            foreach (var type in asm.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                type.TypeInitializer?.Invoke(null, null);
            }
    }

    /// <summary>Runs frames until the condition holds, and fails the test if it never does.</summary>
    protected static void RunUntil(Func<bool> condition, int maxFrames = 3000, string what = "the condition")
    {
        Assert.True(EngineHost.RunUntil(condition, maxFrames), what + " did not come about in " + maxFrames + " frames");
    }

    /// <summary>Fails the test on any exception the game threw inside a frame.</summary>
    protected static void AssertNoErrors()
    {
        Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())));
    }
}
