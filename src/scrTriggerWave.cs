/*
 * At start, marks one wave as reached in the save data and flags that wave's level icons as new:
 * indices 1 to 3 for the first wave, 1 to 5 for the second. It then saves, raises the wave check
 * flag and destroys itself.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrTriggerWave : MonoBehaviour {

    public enum Waves
    {
        wave1,
        wave2
    }
    public Waves wave;
    private scrGameSaveManager saveManager;


    private void Start()
    {
        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();

        if (wave == Waves.wave1)
        {
            saveManager.gameData.generalGameData.wave1 = true;
            // newIconLevels must have at least four entries for the first wave and six for the
            // second.
            saveManager.gameData.generalGameData.newIconLevels[1] = true;
            saveManager.gameData.generalGameData.newIconLevels[2] = true;
            saveManager.gameData.generalGameData.newIconLevels[3] = true;
        }

        if (wave == Waves.wave2)
        {
            saveManager.gameData.generalGameData.wave2 = true;
            saveManager.gameData.generalGameData.newIconLevels[1] = true;
            saveManager.gameData.generalGameData.newIconLevels[2] = true;
            saveManager.gameData.generalGameData.newIconLevels[3] = true;
            saveManager.gameData.generalGameData.newIconLevels[4] = true;
            saveManager.gameData.generalGameData.newIconLevels[5] = true;
        }

        saveManager.SaveGame();
        scrWaveCheck.doCheck = true;
        Destroy(gameObject);
    }
}
