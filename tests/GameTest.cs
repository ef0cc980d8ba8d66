using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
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
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        NewRun();
    }

    /// <summary>
    /// A new run of the game on this test's persistentDataPath: every object gone, every static as a
    /// fresh process has it, and the options read from the run's folder.
    /// </summary>
    protected void NewRun()
    {
        ResetStatics();
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
        typeof(GameOptions).GetMethod("SetSavePath", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        GameOptions.Load();
    }

    public void Dispose()
    {
        // A write still running would land in the next test's save.
        if (scrGameSaveManager.instance != null) scrGameSaveManager.instance.SaveGameTask?.Wait(10000);
        EngineHost.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    static List<(FieldInfo field, object value)> snapshot;

    /// <summary>
    /// The engine keeps no statics between runs, but one test process holds many runs: so the first
    /// values of every static field of the game, the stand-ins and the host (after their static
    /// constructors ran) are kept, and each test starts from a deep copy of them.
    /// </summary>
    static void ResetStatics()
    {
        if (snapshot == null)
        {
            var empty = Path.Combine(Path.GetTempPath(), "game-tests", "first-run");
            Directory.CreateDirectory(empty);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", empty);
            // The input stand-in starts again through its own reset, in EngineHost.Reset.
            var fields = GameTypes().Where(t => t.Namespace == null || !t.Namespace.StartsWith("UnityEngine.InputSystem")).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToList();
            foreach (var t in GameTypes()) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            snapshot = fields.Select(f => (f, Copy(f.GetValue(null), map))).ToList();
        }
        var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        foreach (var (field, value) in snapshot) field.SetValue(null, Copy(value, copies));
    }

    static IEnumerable<Type> GameTypes() => new[] { typeof(scrGameSaveManager).Assembly, typeof(Example.Scenes).Assembly }
        .SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters);

    static bool Mine(Type t) => t.Assembly == typeof(scrGameSaveManager).Assembly || t.Assembly == typeof(Example.Scenes).Assembly;

    /// <summary>A deep copy of the game's own objects and of the collections and delegates that hold them.</summary>
    static object Copy(object v, Dictionary<object, object> map)
    {
        if (v == null || v is string || v is UnityEngine.Object) return v;
        var t = v.GetType();
        if (t.IsPrimitive || t.IsEnum) return v;
        if (map.TryGetValue(v, out var done)) return done;
        if (v is Delegate d)
        {
            Delegate copy = null;
            foreach (var part in d.GetInvocationList())
            {
                var target = part.Target == null || part.Target.GetType().Name == "<>c" ? part.Target : Copy(part.Target, map);
                copy = Delegate.Combine(copy, target == null ? Delegate.CreateDelegate(t, part.Method) : Delegate.CreateDelegate(t, target, part.Method));
            }
            return map[v] = copy;
        }
        if (v is Array a)
        {
            var na = Array.CreateInstance(t.GetElementType(), a.Length);
            map[v] = na;
            for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
            return na;
        }
        if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
        {
            var items = ((IEnumerable)v).Cast<object>().ToList();
            if (v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd.Add(Copy(e.Key, map), Copy(e.Value, map));
                return nd;
            }
            if (t.GetGenericTypeDefinition() == typeof(Stack<>)) items.Reverse();
            var add = t.GetMethod("Add") ?? t.GetMethod("Push") ?? t.GetMethod("Enqueue");
            var nc = Activator.CreateInstance(t);
            map[v] = nc;
            foreach (var item in items) add.Invoke(nc, new[] { Copy(item, map) });
            return nc;
        }
        if (!Mine(t) && !t.Name.StartsWith("<")) return v;
        var n = RuntimeHelpers.GetUninitializedObject(t);
        map[v] = n;
        for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(n, Copy(f.GetValue(v), map));
        return n;
    }

    /// <summary>
    /// Starts a game in a level's world without its introduction: the SystemMaster, then a scene
    /// with the example's World(level) and what extra builds, run until the save has loaded and the
    /// player takes input. Returns the player.
    /// </summary>
    protected static MyCharacterController StartWorld(int level = 2, Action extra = null)
    {
        Example.Scenes.RegisterAll();
        EngineHost.RegisterScene("TestWorld", () => { Example.Scenes.World(level); extra?.Invoke(); });
        EngineHost.Build(() => Example.Scenes.SystemMaster());
        SceneManager.LoadScene("TestWorld");
        RunUntil(() => scrWorldSaveDataContainer.instance != null && scrGameSaveManager.instance.loaded, 60, "the world");
        EngineHost.Frames(2);
        // No introduction runs here, so the game is as it is once one has ended.
        scrLevelIntroduction.isOn = false;
        MenuHelpers.SetMouseInputEnabled(false);
        return MyCharacterController.instance;
    }

    protected string SavePath => Path.Combine(DataPath, scrGameSaveManager.saveName + ".json");

    /// <summary>Writes a save of sixteen worlds, as an earlier game left it, changed as given.</summary>
    protected void WriteSave(Action<GameData> change)
    {
        var data = new GameData();
        for (int i = 0; i < 16; i++)
        {
            data.worldsData.Add(new WorldData());
            data.generalGameData.unlockedLevels.Add(i < 2);
            data.generalGameData.newIconLevels.Add(false);
        }
        for (int i = 0; i < 32; i++) data.generalGameData.snailBoughtClothes.Add(false);
        change(data);
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Runs frames until the check loop has taken the last change and its write, which runs on a
    /// worker thread in real time rather than in frames, has finished.
    /// </summary>
    protected static void WaitForSave()
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (scrGameSaveManager.IsDirty || !(scrGameSaveManager.instance.SaveGameTask?.IsCompleted ?? true))
        {
            Assert.True(clock.Elapsed.TotalSeconds < 20, "the save was not written");
            EngineHost.Frame();
            scrGameSaveManager.instance.SaveGameTask?.Wait(5);
        }
    }

    /// <summary>The save file, once the game has written its last change.</summary>
    protected GameData SavedFile()
    {
        WaitForSave();
        return JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
    }

    /// <summary>Presses a key for a few frames, so a physics step sees it too, and lets it go.</summary>
    protected static void Tap(string control)
    {
        UnityEngine.InputSystem.InputSystemHost.Press(control);
        EngineHost.Frames(2);
        UnityEngine.InputSystem.InputSystemHost.Release(control);
        EngineHost.Frames(2);
    }

    /// <summary>Walks forward until the prompt offers to talk, talks, and reads the conversation to its end.</summary>
    protected static void TalkTo(string conversation, bool alreadyTalking = false)
    {
        if (!alreadyTalking)
        {
            UnityEngine.InputSystem.InputSystemHost.Press("<Keyboard>/w");
            RunUntil(() => scrActionButtonPromt.instance.textMesh.text == "Talk", 240, "the talk prompt");
            UnityEngine.InputSystem.InputSystemHost.Release("<Keyboard>/w");
            EngineHost.Frames(2);
            Tap("<Keyboard>/e");
        }
        Assert.Equal(conversation, scrTextbox.instance.conversation);
        while (scrTextbox.instance != null && scrTextbox.instance.isOn && !scrTextbox.instance.isDying)
        {
            RunUntil(() => scrTextbox.instance == null || scrTextbox.instance.imgNextboxIcon.gameObject.activeSelf || scrTextbox.instance.isDying, 300, "the box typed");
            if (scrTextbox.instance != null && !scrTextbox.instance.isDying) Tap("<Keyboard>/e");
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
