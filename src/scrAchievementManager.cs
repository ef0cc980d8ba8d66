/*
 * Keeps seven Steam achievements in step with the save game and unlocks them. Once Steam is
 * initialised, the first Update reads each achievement's unlocked state and copies any unlocked
 * ones into the save's generalFlags. After that, each frame checks save-data thresholds for five
 * achievements, while LostAtSea and EmployeeOfTheMonth are called by other code. Every unlock
 * follows the same order: set it in Steam, store stats, run callbacks, set the local bool, then
 * save the flag and show a popup only if the flag is not already saved. Steam callbacks are also
 * pumped every two seconds, and the Steam API is shut down when this component is destroyed.
 */
using UnityEngine;
using Steamworks;

public class scrAchievementManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several instances wake, the last one is kept.
    /// </summary>
    public static scrAchievementManager instance;

    //HARD CODED ACHIEVEMENT NAMES! COULD BE CHANGED, SO BEWARE
    bool frogFan = false;
    /// <summary>
    /// Local copies of each achievement's unlocked state; once one is true, its check and unlock
    /// code no longer run.
    /// </summary>
    bool lostAtSea = false;
    bool hopelessRomantic = false;
    bool employeeOfTheMonth = false;
    bool bottledUp = false;
    bool volleyDreams = false;
    bool snailFashionShow = false;
    
    /// <summary>
    /// Each object's flag string is the key written to the save's generalFlags; the whole object is
    /// passed to the popup.
    /// </summary>
    public AchievementObject obj_frogFan;
    public AchievementObject obj_lostAtSea;
    public AchievementObject obj_hopelessRomantic;
    public AchievementObject obj_employeeOfTheMonth;
    public AchievementObject obj_bottledUp;
    public AchievementObject obj_volleyDreams;
    public AchievementObject obj_snailFashionShow;

    /// <summary>
    /// Guards the one-time read of Steam's unlock state.
    /// </summary>
    bool hasInited = false; 
    /// <summary>
    /// Collects frame time between the periodic RunCallbacks calls.
    /// </summary>
    float callbackTimer = 0;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Nothing is read, unlocked or saved until Steam reports it is initialised.
        if (SteamManager.Initialized) {
            if (!hasInited) {

                // Each out argument overwrites the local bool with Steam's stored state.
                SteamUserStats.GetAchievement("FROG_FAN", out frogFan);
                SteamUserStats.GetAchievement("LOST_AT_SEA", out lostAtSea);
                SteamUserStats.GetAchievement("HOPELESS_ROMANTIC", out hopelessRomantic);
                SteamUserStats.GetAchievement("EMLOYEE_OF_THE_MONTH", out employeeOfTheMonth);
                SteamUserStats.GetAchievement("BOTTLED_UP", out bottledUp);
                SteamUserStats.GetAchievement("VOLLEY_DREAMS", out volleyDreams);
                SteamUserStats.GetAchievement("SNAIL_FASHION_SHOW", out snailFashionShow);

                // Achievements already unlocked in Steam are added to the save only if missing,
                // which avoids duplicate flags; no popup is shown on this path.
                if (frogFan && !CheckForSavedAchievent(obj_frogFan.flag)) {
                    SaveAchievement(obj_frogFan.flag);
                }
                if (lostAtSea && !CheckForSavedAchievent(obj_lostAtSea.flag)) {
                    SaveAchievement(obj_lostAtSea.flag);
                }
                if (hopelessRomantic && !CheckForSavedAchievent(obj_hopelessRomantic.flag)) {
                    SaveAchievement(obj_hopelessRomantic.flag);
                }
                if (employeeOfTheMonth && !CheckForSavedAchievent(obj_employeeOfTheMonth.flag)) {
                    SaveAchievement(obj_employeeOfTheMonth.flag);
                }
                if (bottledUp && !CheckForSavedAchievent(obj_bottledUp.flag)) {
                    SaveAchievement(obj_bottledUp.flag);
                }
                if (volleyDreams && !CheckForSavedAchievent(obj_volleyDreams.flag)) {
                    SaveAchievement(obj_volleyDreams.flag);
                }
                if (snailFashionShow && !CheckForSavedAchievent(obj_snailFashionShow.flag)) {
                    SaveAchievement(obj_snailFashionShow.flag);
                }
                hasInited = true;
            }

            // Callbacks run about every two seconds; because the timer grows after this check, the
            // first call comes about two seconds after Steam initialises.
            if (callbackTimer >= 2.0f) {
                SteamAPI.RunCallbacks();
                callbackTimer = 0;
            }
            callbackTimer += Time.deltaTime;

            if (!frogFan) {
                // Unlocks once the saved frog bump count reaches 1000.
                if (scrGameSaveManager.instance.gameData.generalGameData.frogBumps >= 1000) {
                    SteamUserStats.SetAchievement("FROG_FAN");
                    SteamUserStats.StoreStats();
                    SteamAPI.RunCallbacks();
                    // Set right after the Steam calls, so later frames skip this block.
                    frogFan = true;

                    // The popup appears only when the flag is newly saved, so an achievement
                    // already recorded in the save does not pop up again.
                    if (!CheckForSavedAchievent(obj_frogFan.flag)) {
                        SaveAchievement(obj_frogFan.flag);
                        if (AchievementPopup.instance != null) {
                            AchievementPopup.instance.PopupAchievement(obj_frogFan);
                        }
                    }
                }
            }

            if (!hopelessRomantic) {
                // Counts the true entries; five are needed, however long the list is.
                int handsomeFrogsFound = 0;
                for (int i = 0; i < scrGameSaveManager.instance.gameData.generalGameData.handsomeFrogs.Count; i++) {
                    if (scrGameSaveManager.instance.gameData.generalGameData.handsomeFrogs[i] == true) {
                        handsomeFrogsFound++;
                    }
                }

                if (handsomeFrogsFound >= 5) {
                    SteamUserStats.SetAchievement("HOPELESS_ROMANTIC");
                    SteamUserStats.StoreStats();
                    SteamAPI.RunCallbacks();
                    hopelessRomantic = true;

                    if (!CheckForSavedAchievent(obj_hopelessRomantic.flag)) {
                        SaveAchievement(obj_hopelessRomantic.flag);
                        if (AchievementPopup.instance != null) {
                            AchievementPopup.instance.PopupAchievement(obj_hopelessRomantic);
                        }
                    }
                }
            }

            if (!bottledUp) {
                // Unlocks once the saved bottle count reaches 12.
                if (scrGameSaveManager.instance.gameData.generalGameData.bottles >= 12) {
                    SteamUserStats.SetAchievement("BOTTLED_UP");
                    SteamUserStats.StoreStats();
                    SteamAPI.RunCallbacks();
                    bottledUp = true;

                    if (!CheckForSavedAchievent(obj_bottledUp.flag)) {
                        SaveAchievement(obj_bottledUp.flag);
                        if (AchievementPopup.instance != null) {
                            AchievementPopup.instance.PopupAchievement(obj_bottledUp);
                        }
                    }
                }
            }

            if (!volleyDreams) {
                int adequatePointsObtained = 0;
                // Counts worlds with a volley high score of at least 10; six such worlds are
                // needed.
                for (int i = 0; i < scrGameSaveManager.instance.gameData.worldsData.Count; i++) {
                    if (scrGameSaveManager.instance.gameData.worldsData[i].volleyHighscore >= 10) {
                        adequatePointsObtained++;
                    }
                }
                if (adequatePointsObtained >= 6) {
                    SteamUserStats.SetAchievement("VOLLEY_DREAMS");
                    SteamUserStats.StoreStats();
                    SteamAPI.RunCallbacks();
                    volleyDreams = true;

                    if (!CheckForSavedAchievent(obj_volleyDreams.flag)) {
                        SaveAchievement(obj_volleyDreams.flag);
                        if (AchievementPopup.instance != null) {
                            AchievementPopup.instance.PopupAchievement(obj_volleyDreams);
                        }
                    }
                }
            }

            if (!snailFashionShow) {
                int purchases = 0;
                // Counts bought clothing entries; 16 are needed.
                for (int i = 0; i < scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes.Count; i++) {
                    if (scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes[i] == true) {
                        purchases++;
                    }
                }
                if (purchases >= 16) {
                    SteamUserStats.SetAchievement("SNAIL_FASHION_SHOW");
                    SteamUserStats.StoreStats();
                    SteamAPI.RunCallbacks();
                    snailFashionShow = true;

                    if (!CheckForSavedAchievent(obj_snailFashionShow.flag)) {
                        SaveAchievement(obj_snailFashionShow.flag);
                        if (AchievementPopup.instance != null) {
                            AchievementPopup.instance.PopupAchievement(obj_snailFashionShow);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by other code when the condition is met; after the first call, further calls do
    /// nothing.
    /// </summary>
    public void LostAtSea() {
        if (!lostAtSea) {
            SteamUserStats.SetAchievement("LOST_AT_SEA");
            SteamUserStats.StoreStats();
            SteamAPI.RunCallbacks();
            lostAtSea = true;

            if (!CheckForSavedAchievent(obj_lostAtSea.flag)) {
                SaveAchievement(obj_lostAtSea.flag);
                if (AchievementPopup.instance != null) {
                    AchievementPopup.instance.PopupAchievement(obj_lostAtSea);
                }
            }
        }
    }

    /// <summary>
    /// Called by other code; uses the same guard and unlock order as LostAtSea.
    /// </summary>
    public void EmployeeOfTheMonth() {
        if (!employeeOfTheMonth) {
            SteamUserStats.SetAchievement("EMLOYEE_OF_THE_MONTH");
            SteamUserStats.StoreStats();
            SteamAPI.RunCallbacks();
            employeeOfTheMonth = true;

            if (!CheckForSavedAchievent(obj_employeeOfTheMonth.flag)) {
                SaveAchievement(obj_employeeOfTheMonth.flag);
                if (AchievementPopup.instance != null) {
                    AchievementPopup.instance.PopupAchievement(obj_employeeOfTheMonth);
                }
            }
        }
    }

    void OnDestroy()
    {
        // Shuts down the Steam API when this component is destroyed.
        SteamAPI.Shutdown();
    }

    /// <summary>
    /// Appends the flag and calls SaveGame right away, so each new achievement triggers its own
    /// save.
    /// </summary>
    void SaveAchievement(string newAchievement) {
        scrGameSaveManager.instance.gameData.generalGameData.generalFlags.Add(newAchievement);
        scrGameSaveManager.instance.SaveGame();
    }

    /// <summary>
    /// Linear search using exact string equality; returns false when the list is empty.
    /// </summary>
    public bool CheckForSavedAchievent(string newAchievement) {
        for (int i = 0; i < scrGameSaveManager.instance.gameData.generalGameData.generalFlags.Count; i++) {
            if (scrGameSaveManager.instance.gameData.generalGameData.generalFlags[i] == newAchievement) {
                return true;
            }
        }
        return false;
    }
}
