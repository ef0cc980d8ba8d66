using System.Collections.Generic;

/// <summary>
/// Per-level tables, indexed by level number. Level 21 is the snail outside, where a new game
/// starts, and level 25 is the train map scene. Past it come the train rides to the levels that
/// kiosks sell, one a level.
/// </summary>
public static class levelData
{
    /// <summary>
    /// The scene that each level loads.
    /// </summary>
    public static List<string> sceneNames = new List<string>
    {
        "Level0", "Level1", "Level2", "Level3", "Level4", "Level5", "Level6", "Level7",
        "Level8", "Level9", "Level10", "Level11", "Level12", "Level13", "Level14", "Level15",
        "Level16", "Level17", "Level18", "Level19", "Level20", "Level21", "Level22", "Level23",
        "Level24", "Level25", "InsideTrain2", "InsideTrain3", "InsideTrain4", "InsideTrain5",
        "InsideTrain6", "InsideTrain7", "InsideTrain8", "InsideTrain9", "InsideTrain10", "InsideTrain11",
        "InsideTrain12", "InsideTrain13", "InsideTrain14", "InsideTrain15"
    };

    /// <summary>
    /// Coins that a kiosk asks for each level.
    /// </summary>
    public static List<int> levelPrices = new List<int>
    {
        0, 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140
    };

    /// <summary>
    /// The train scene that a kiosk sends the player to, by the kiosk's insideTrainScene: the ride to
    /// that level. Levels 0 and 1 are not sold and keep the map's ride.
    /// </summary>
    public static List<int> trainSceneIndexes = new List<int>
    {
        25, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39
    };

    // Collectibles of each world, before and after the waves add more.
    public static List<int> coinsPerLevel = new List<int>
    {
        10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10
    };

    public static List<int> coinsPerLevelWave1 = new List<int>
    {
        15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15
    };

    public static List<int> coinsPerLevelWave2 = new List<int>
    {
        20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20
    };

    public static List<int> cassettesPerLevel = new List<int>
    {
        5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5
    };

    public static List<int> lettersPerLevel = new List<int>
    {
        2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2
    };

    public static List<int> keysPerLevel = new List<int>
    {
        3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3
    };
}
