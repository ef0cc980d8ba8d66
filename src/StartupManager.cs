using KinematicCharacterController.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Startup scene driver that waits for the save and then sends the player by train to the saved
/// level.
/// </summary>
public class StartupManager : MonoBehaviour
{
    public scrGameSaveManager saveManager;
    public scrTrainManager trainManager;

    public scrSnail snail;

    void Start()
    {
        scrTrainManager.snailShouldBeOn = true;
        StartCoroutine("LoadCurrentLevel");
    }

    // Update is called once per frame
    void Update()
    {
        scrTrainManager.snailShouldBeOn = true;
        // A snail that is off or turning off is switched back on.
        if (snail.state == scrSnail.States.off || snail.state == scrSnail.States.turnOff)
        {
            snail.SwitchState(scrSnail.States.turnOn);
        }
    }

    IEnumerator LoadCurrentLevel()
    {
        while (!saveManager.loaded)
        {
            yield return null;
        }

        // Values below 1 are replaced, and the replacement is stored in gameData as well.
        if (saveManager.gameData.generalGameData.currentLevel < 1)
        {
            saveManager.gameData.generalGameData.currentLevel = 21; // 21 is snail outside, prevent unreleased levels
        }

        trainManager.UseTrain(saveManager.gameData.generalGameData.currentLevel, true);
    }
}
