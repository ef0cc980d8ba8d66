/*
 * Serializable save state: GameData holds a list of per-world records plus one GeneralGameData of
 * counters, flags and snail stats. Copy on each class builds a duplicate, with GameData delegating
 * to GeneralGameData.Copy and to each WorldData's own Copy.
 */
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class GameData
{
    /// <summary>
    /// Starts empty rather than null, because Copy enumerates it directly.
    /// </summary>
    public List<WorldData> worldsData = new List<WorldData>();
    public GeneralGameData generalGameData = new GeneralGameData();

    /// <summary>
    /// Builds a new object graph so edits to the copy do not touch this instance.
    /// </summary>
    public GameData Copy()
    {
        GameData gameData = new GameData();

        gameData.generalGameData = this.generalGameData.Copy();

        gameData.worldsData = new List<WorldData>();
        foreach (WorldData worldData in this.worldsData)
        {
            // Entries go through WorldData.Copy in source order, so list positions per world stay
            // aligned with this instance.
            gameData.worldsData.Add(worldData.Copy());
        }

        return gameData;
    }
}

[Serializable]
public class GeneralGameData
{
    /// <summary>
    /// StartupManager treats values below 1 as unset and replaces them before loading a level.
    /// </summary>
    public int currentLevel;
    public int coinAmount;
    public int coinAmountTotal; // the amount of coins that could be total "visible" to the player

    public int keyAmount;
    public int frogBumps;
    public int bottles;
    /// <summary>
    /// Lists default to empty so ToList in Copy does not receive null on a freshly constructed
    /// instance.
    /// </summary>
    public List<bool> handsomeFrogs = new List<bool>();

    public int appleAmount;

    public int cassetteAmount;

    public bool firstTitleShown;
    public bool secretMove;

    /// <summary>
    /// Indexed by level number; scrKioskManager reads it at its shifted buyableLevel index.
    /// </summary>
    public List<bool> unlockedLevels = new List<bool>();
    public List<bool> newIconLevels = new List<bool>();

    public List<string> generalFlags = new List<string>();

    public bool wave1;
    public bool wave2;

    /// <summary>
    /// Defaults to 1 while the other counters start at 0.
    /// </summary>
    public int snailLevel = 1;

    public int snailPoopCount;
    public int snailPoopTimer;

    public bool snailFood;
    public int snailHungerTimer;
    public bool snailHungry;

    public int snailHappyPoints;
    public int snailHappyTimer;

    public int snailSteps;
    public int snailSport;
    public List<bool> snailBoughtClothes = new List<bool>();
    public int snailCurrentClothes;

    /// <summary>
    /// Copies every field by value and every list into a new list, so the copy shares nothing
    /// with this instance.
    /// </summary>
    public GeneralGameData Copy()
    {
        GeneralGameData gameData = new GeneralGameData();

        gameData.currentLevel = this.currentLevel;
        gameData.coinAmount = this.coinAmount;
        gameData.coinAmountTotal = this.coinAmountTotal;
        gameData.keyAmount = this.keyAmount;
        gameData.frogBumps = this.frogBumps;
        gameData.bottles = this.bottles;
        // ToList allocates a separate list, so adding to or changing the copy's bools leaves the
        // source unchanged.
        gameData.handsomeFrogs = this.handsomeFrogs.ToList();

        gameData.appleAmount = this.appleAmount;

        gameData.cassetteAmount = this.cassetteAmount;

        gameData.firstTitleShown = this.firstTitleShown;
        gameData.secretMove = this.secretMove;

        gameData.unlockedLevels = this.unlockedLevels.ToList();
        gameData.newIconLevels = this.newIconLevels.ToList();

        // Strings are immutable, so a new list holding the same string references is enough to
        // keep the two lists apart.
        gameData.generalFlags = this.generalFlags.ToList();

        gameData.wave1 = this.wave1;
        gameData.wave2 = this.wave2;

        gameData.snailLevel = this.snailLevel;

        gameData.snailPoopCount = this.snailPoopCount;
        gameData.snailPoopTimer = this.snailPoopTimer;

        gameData.snailFood = this.snailFood;
        gameData.snailHungerTimer = this.snailHungerTimer;
        gameData.snailHungry = this.snailHungry;

        gameData.snailHappyPoints = this.snailHappyPoints;
        gameData.snailHappyTimer = this.snailHappyTimer;

        gameData.snailSteps = this.snailSteps;
        gameData.snailSport = this.snailSport;
        gameData.snailBoughtClothes = this.snailBoughtClothes.ToList();
        gameData.snailCurrentClothes = this.snailCurrentClothes;

        return gameData;
    }
}
