/*
 * Keeps the player's progress in memory, loads it from a JSON file once per run and writes it back
 * in the background. The first enabled instance becomes the shared instance and runs Startup,
 * which builds default data sized for every world and list. LoadGame then merges the file into
 * those defaults and rewrites the file. Callers only raise the static IsDirty flag through
 * SaveGame. After each scene load a coroutine polls that flag every two seconds, takes a snapshot
 * and writes it on a worker thread. On quit it waits for any running write and flushes a pending
 * change on the main thread.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class scrGameSaveManager : MonoBehaviour
{
    /// <summary>
    /// Base name of the save file; a different value makes the game read and write a different file
    /// in the persistent data folder.
    /// </summary>
    public static string saveName = "NikoSaveData2021Release";

    public static scrGameSaveManager instance = null;
    /// <summary>
    /// Full path of the save file, set once in Startup and empty until then.
    /// </summary>
    public static string dataPath = string.Empty;
    
    public bool loaded;
    /// <summary>
    /// Number of WorldData entries created before loading; FillGameData writes into these entries
    /// by index, so this must be at least the number of worlds in the save file.
    /// </summary>
    public int worldAmount = 16;

    /// <summary>
    /// Static so any code can mark the data as changed; the check loop and the quit handler clear
    /// it at the moment they take a snapshot.
    /// </summary>
    public static bool IsDirty;
    
    public GameData gameData = new GameData();
    /// <summary>
    /// The snapshot that gets written to disk; the worker thread reads this copy, so the main
    /// thread can keep changing gameData during a write.
    /// </summary>
    public GameData copiedGameData = new GameData();

    /// <summary>
    /// The latest background write; it is checked before a new write starts and waited on at quit.
    /// </summary>
    public Task SaveGameTask;
    TaskFactory saveGameTaskFactory;
    /// <summary>
    /// Static, so loading happens once per run even if this component is enabled again or a new
    /// instance is created.
    /// </summary>
    static bool _hasPerformedStartup = false;

    void Startup()
    {
        if (_hasPerformedStartup)
        {
            return;
        }
        _hasPerformedStartup = true;
        // Example: with a persistent data folder P, the path becomes
        // P/NikoSaveData2021Release.json.
        dataPath = Path.Combine(Application.persistentDataPath, saveName + ".json");
        // The defaults must exist before LoadGame, since FillGameData copies into the lists built
        // here.
        SetupWorldAndGameData();
        LoadGame();
    }

    void SetupWorldAndGameData()
    {
        gameData.worldsData = new List<WorldData>();
        for (int i = 0; i < worldAmount; i++)
        {
            gameData.worldsData.Add(new WorldData());
        }
        // The sizes 12, 16 and 32 are fixed here, separately from worldAmount.
        while (gameData.generalGameData.handsomeFrogs.Count < 12)
        {
            gameData.generalGameData.handsomeFrogs.Add(false);
        }
        while (gameData.generalGameData.unlockedLevels.Count < 16)
        {
            gameData.generalGameData.unlockedLevels.Add(false);
        }
        while (gameData.generalGameData.newIconLevels.Count < 16)
        {
            gameData.generalGameData.newIconLevels.Add(false);
        }
        while (gameData.generalGameData.snailBoughtClothes.Count < 32)
        {
            gameData.generalGameData.snailBoughtClothes.Add(false);
        }
    }

    public void ClearSaveData()
    {
        // Replacing the object drops all progress; the setup that follows restores the default
        // sizes, and IsDirty lets the check loop overwrite the file.
        gameData = new GameData();
        SetupWorldAndGameData();
        IsDirty = true;
    }

    void OnApplicationQuit()
    {
        if (SaveGameTask != null)
        {
            Debug.Log("Here Comes Niko :: Waiting for game to finish saving...");
            // Blocks the quit until a background write that is in progress has finished, so the
            // file is not cut off halfway. A write that failed is reported and the quit goes on.
            try
            {
                Task.WaitAll(new[] { SaveGameTask });
            }
            catch (AggregateException ex)
            {
                Debug.Log(ex);
            }
            Debug.Log("Here Comes Niko :: Finished saving game, aborting...");
        }
        // A change the check loop has not taken yet is written now, before the game closes.
        if (IsDirty && instance == this)
        {
            IsDirty = false;
            copiedGameData = gameData.Copy();
            // Runs on the main thread here, so the write finishes before the process exits.
            SaveGameTaskFunction();
        }
    }
    
    void OnEnable()
    {
        // Only the first instance runs Startup; a later one leaves the shared data alone and
        // registers no scene handler.
        if (instance == null)
        {
            instance = this;
            Startup();
        }
        if (instance == this)
        {
            // Paired with the removal in OnDisable, so enabling the component again does not add
            // the handler twice.
            SceneManager.sceneLoaded += StartListeningForSaveGameChanges;
        }
    }

    void OnDisable()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= StartListeningForSaveGameChanges;
        }
    }
    
    void StartListeningForSaveGameChanges(Scene scene, LoadSceneMode mode)
    {
        // Stopping first keeps a single check loop running after each scene load; the loop is
        // started only here, so saves requested before the first scene load wait until then.
        StopAllCoroutines();
        StartCoroutine(SaveGameCheckLoop());
    }

    void SaveGameTaskFunction()
    {
        // Serializes the snapshot rather than gameData and replaces the whole file.
        string json = JsonUtility.ToJson(copiedGameData);
        File.WriteAllText(dataPath, json);
        Debug.Log("Save Data saved to: " + dataPath);
    }

    IEnumerator SaveGameCheckLoop()
    {
        while (true)
        {
            if (IsDirty)
            {
                // If a write is still running, or still waiting for its thread, the dirty flag stays
                // set and the save is retried two seconds later, so saves are merged rather than
                // lost and an older snapshot never lands after a newer one. Clearing the flag
                // before taking the copy means a change made after the copy marks the data dirty
                // again.
                if ((SaveGameTask == null || SaveGameTask.IsCompleted) == true)
                {
                    IsDirty = false;
                    copiedGameData = gameData.Copy();
                    // Task.Run queues the write on the thread pool; an exception stays inside the
                    // task and comes out as an AggregateException when it is waited on at quit.
                    SaveGameTask = Task.Run(SaveGameTaskFunction);
                }
            }
            // With no earlier write still running, two seconds is the longest wait between
            // SaveGame and the start of the write.
            yield return new WaitForSeconds(2f);
        }
    }

    public void SaveGame()
    {
        // Only marks the data; the write happens in the check loop or at quit, so several calls
        // within one two-second wait lead to a single write.
        IsDirty = true;
    }

    public void LoadGame()
    {
        string dataAsJson = "";
        GameData loadedData = new GameData();

        if (File.Exists(dataPath))
        {
            dataAsJson = File.ReadAllText(dataPath);

            bool errorReading = false;
            try
            {
                // If parsing fails, loadedData keeps its defaults and the read is marked as
                // failed.
                loadedData = JsonUtility.FromJson<GameData>(dataAsJson);
            } catch(Exception ex)
            {
                Debug.LogError(ex);
                errorReading = true;
                // The unreadable file is kept beside the new one, so the progress in it is not lost.
                File.Copy(dataPath, dataPath + ".bak", true);
            }

            // An empty file counts as a failed read, so the defaults built in Startup are kept.
            if (dataAsJson == "")
            {
                errorReading = true;
            }

            if (!errorReading)
            {
                FillGameData(loadedData);
                Debug.Log("Save Data loaded from: " + dataPath);
                loaded = true;
            }

            // Empty File
            File.CreateText(dataPath).Close();

            // Overwrite file.
            string json = JsonUtility.ToJson(gameData);
            // The file is rewritten in every case, with the merged data after a good read or the
            // defaults after a failed one, which is why the copy to .bak above has to come first.
            File.WriteAllText(dataPath, json);

            // loaded becomes true even after a failed read; it marks that loading ran, not that a
            // save was found.
            loaded = true;
        }
        else
        {
            // Generate File
            File.CreateText(dataPath).Close();

            string json = JsonUtility.ToJson(gameData);
            // With no file present, the defaults are written at once, so later loads find a file.
            File.WriteAllText(dataPath, json);

            loaded = true;
        }

        return;
    }

    // Fills the gameData with the loaded values from the saved game and pads the level lists up to their expected sizes.
    void FillGameData(GameData loadedData)
    {
        // Walks the loaded world count and writes into gameData.worldsData by index; each list is
        // cleared and refilled element by element rather than replaced.
        for (int w = 0; w < loadedData.worldsData.Count; w++)
        {
            gameData.worldsData[w].coinFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].coinFlags.Count; i++)
            {
                gameData.worldsData[w].coinFlags.Add(loadedData.worldsData[w].coinFlags[i]);
            }

            gameData.worldsData[w].cassetteFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].cassetteFlags.Count; i++)
            {
                gameData.worldsData[w].cassetteFlags.Add(loadedData.worldsData[w].cassetteFlags[i]);
            }

            gameData.worldsData[w].fishFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].fishFlags.Count; i++)
            {
                gameData.worldsData[w].fishFlags.Add(loadedData.worldsData[w].fishFlags[i]);
            }

            gameData.worldsData[w].letterFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].letterFlags.Count; i++)
            {
                gameData.worldsData[w].letterFlags.Add(loadedData.worldsData[w].letterFlags[i]);
            }

            gameData.worldsData[w].conversationFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].conversationFlags.Count; i++)
            {
                gameData.worldsData[w].conversationFlags.Add(loadedData.worldsData[w].conversationFlags[i]);
            }

            gameData.worldsData[w].miscFlags.Clear();
            for (int i = 0; i < loadedData.worldsData[w].miscFlags.Count; i++)
            {
                gameData.worldsData[w].miscFlags.Add(loadedData.worldsData[w].miscFlags[i]);
            }

            gameData.worldsData[w].graffitiPaints.Clear();
            for (int i = 0; i < loadedData.worldsData[w].graffitiPaints.Count; i++)
            {
                // Each paint is rebuilt through its constructor; being a struct, it would be
                // copied by value anyway.
                gameData.worldsData[w].graffitiPaints.Add(new graffitiPaint(loadedData.worldsData[w].graffitiPaints[i].position, loadedData.worldsData[w].graffitiPaints[i].angle, loadedData.worldsData[w].graffitiPaints[i].sprayIndex, loadedData.worldsData[w].graffitiPaints[i].color, loadedData.worldsData[w].graffitiPaints[i].size));
            }

            gameData.worldsData[w].volleyHighscore = loadedData.worldsData[w].volleyHighscore;
            gameData.worldsData[w].bugAmount = loadedData.worldsData[w].bugAmount;
            gameData.worldsData[w].keyAmount = loadedData.worldsData[w].keyAmount;

            gameData.worldsData[w].bugsStatus.Clear();
            for (int i = 0; i < loadedData.worldsData[w].bugsStatus.Count; i++)
            {
                gameData.worldsData[w].bugsStatus.Add(loadedData.worldsData[w].bugsStatus[i]);
            }

            gameData.worldsData[w].talkStatus.Clear();
            for (int i = 0; i < loadedData.worldsData[w].talkStatus.Count; i++)
            {
                gameData.worldsData[w].talkStatus.Add(loadedData.worldsData[w].talkStatus[i]);
            }
        }

        gameData.generalGameData.currentLevel = loadedData.generalGameData.currentLevel;
        gameData.generalGameData.coinAmount = loadedData.generalGameData.coinAmount;
        gameData.generalGameData.coinAmountTotal = loadedData.generalGameData.coinAmountTotal;
        gameData.generalGameData.cassetteAmount = loadedData.generalGameData.cassetteAmount;
        gameData.generalGameData.firstTitleShown = loadedData.generalGameData.firstTitleShown;
        gameData.generalGameData.secretMove = loadedData.generalGameData.secretMove;
        gameData.generalGameData.keyAmount = loadedData.generalGameData.keyAmount;
        gameData.generalGameData.frogBumps = loadedData.generalGameData.frogBumps;
        gameData.generalGameData.bottles = loadedData.generalGameData.bottles;
        gameData.generalGameData.appleAmount = loadedData.generalGameData.appleAmount;
        gameData.generalGameData.wave1 = loadedData.generalGameData.wave1;
        gameData.generalGameData.wave2 = loadedData.generalGameData.wave2;

        gameData.generalGameData.handsomeFrogs.Clear();
        for (int i = 0; i < loadedData.generalGameData.handsomeFrogs.Count; i++)
        {
            gameData.generalGameData.handsomeFrogs.Add(loadedData.generalGameData.handsomeFrogs[i]);
        }
        // Pads to 12 entries, so looking up a frog flag by index also works for saves written with
        // fewer entries.
        while (gameData.generalGameData.handsomeFrogs.Count < 12)
        {
            gameData.generalGameData.handsomeFrogs.Add(false);
        }

        gameData.generalGameData.snailFood = loadedData.generalGameData.snailFood;
        gameData.generalGameData.snailHappyPoints = loadedData.generalGameData.snailHappyPoints;
        gameData.generalGameData.snailHappyTimer = loadedData.generalGameData.snailHappyTimer;
        gameData.generalGameData.snailHungerTimer = loadedData.generalGameData.snailHungerTimer;
        gameData.generalGameData.snailHungry = loadedData.generalGameData.snailHungry;
        gameData.generalGameData.snailLevel = loadedData.generalGameData.snailLevel;
        gameData.generalGameData.snailPoopCount = loadedData.generalGameData.snailPoopCount;
        gameData.generalGameData.snailPoopTimer = loadedData.generalGameData.snailPoopTimer;
        gameData.generalGameData.snailSport = loadedData.generalGameData.snailSport;
        gameData.generalGameData.snailSteps = loadedData.generalGameData.snailSteps;
        // This list is assigned, not copied, so it takes the saved length and the 32-entry padding
        // from setup no longer applies.
        gameData.generalGameData.snailBoughtClothes = loadedData.generalGameData.snailBoughtClothes;
        gameData.generalGameData.snailCurrentClothes = loadedData.generalGameData.snailCurrentClothes;

        gameData.generalGameData.unlockedLevels.Clear();
        for (int i = 0; i < loadedData.generalGameData.unlockedLevels.Count; i++)
        {
            gameData.generalGameData.unlockedLevels.Add(loadedData.generalGameData.unlockedLevels[i]);
        }

        gameData.generalGameData.newIconLevels.Clear();
        for (int i = 0; i < loadedData.generalGameData.newIconLevels.Count; i++)
        {
            gameData.generalGameData.newIconLevels.Add(loadedData.generalGameData.newIconLevels[i]);
        }

        gameData.generalGameData.generalFlags.Clear();
        for (int i = 0; i < loadedData.generalGameData.generalFlags.Count; i++)
        {
            gameData.generalGameData.generalFlags.Add(loadedData.generalGameData.generalFlags[i]);
        }

        // When the saved list is short, the first entry added is true and the rest are false: a
        // save with 10 levels gets index 10 unlocked and indexes 11 to 15 locked.
        while (gameData.generalGameData.unlockedLevels.Count < 16)
        {
            if (gameData.generalGameData.unlockedLevels.Count < 16)
            {
                gameData.generalGameData.unlockedLevels.Add(true);
            }
            while (gameData.generalGameData.unlockedLevels.Count < 16)
            {
                gameData.generalGameData.unlockedLevels.Add(false);
            }
        }
        // Pads to 17 entries, one more than setup creates.
        while (gameData.generalGameData.newIconLevels.Count < 17)
        {
            gameData.generalGameData.newIconLevels.Add(false);
        }
    }
    
    void OnDestroy()
    {
        
    }
}

// WORLD DATA \\

[Serializable]
public class WorldData
{
    public List<string> coinFlags = new List<string>();
    public List<string> cassetteFlags = new List<string>();
    public List<string> fishFlags = new List<string>();
    public List<string> letterFlags = new List<string>();
    public List<string> conversationFlags = new List<string>();
    public List<string> miscFlags = new List<string>();
    public List<graffitiPaint> graffitiPaints = new List<graffitiPaint>();

    public int volleyHighscore = 0;
    public int bugAmount = 0;
    public int keyAmount = 0;

    public List<bool> bugsStatus = new List<bool>();
    public List<bool> talkStatus = new List<bool>();

    /// <summary>
    /// Gives the copy its own lists, so later edits to this world's lists do not reach a snapshot;
    /// graffitiPaint is a struct, so its entries are copied by value.
    /// </summary>
    public WorldData Copy()
    {
        return new WorldData
        {
            coinFlags = coinFlags.ToList(),
            cassetteFlags = cassetteFlags.ToList(),
            fishFlags = fishFlags.ToList(),
            letterFlags = letterFlags.ToList(),
            conversationFlags = conversationFlags.ToList(),
            miscFlags = miscFlags.ToList(),
            graffitiPaints = graffitiPaints.ToList(),
            volleyHighscore = volleyHighscore,
            bugAmount = bugAmount,
            keyAmount = keyAmount,
            bugsStatus = bugsStatus.ToList(),
            talkStatus = talkStatus.ToList()
        };
    }
}

[Serializable]
public struct graffitiPaint
{
    public Vector3 position;
    public float angle;
    public int sprayIndex;
    public float color;
    public float size;

    public graffitiPaint(Vector3 _position, float _angle, int _sprayIndex, float _color, float _size)
    {
        position = _position;
        angle = _angle;
        sprayIndex = _sprayIndex;
        color = _color;
        size = _size;
    }
}
