/*
 * Marks the first meeting with a character in the general save data. Once the save manager reports
 * loaded, the coroutine looks for a "Dustan" general flag; if it is absent, it switches the reward
 * script's first conversation and its textbox conversation to the first-time variant and arms
 * firstTime. Update then waits for the reward quest to complete, adds the flag a single time and
 * saves the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrDustanCheck : MonoBehaviour {

    scrGameSaveManager saveManager;

    public scrGetCoinsAfterConversation rewardScript;

    bool firstTime;


    // Start is called before the first frame update
    void Start() {
        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        StartCoroutine("RemoveIfObtained");

    }

    // Update is called once per frame
    void Update() {
        if(firstTime && rewardScript.QuestComplete) {
            // Cleared before saving so the flag is added and saved only once, even though
            // QuestComplete stays true.
            firstTime = false;
            saveManager.gameData.generalGameData.generalFlags.Add("Dustan");
            saveManager.SaveGame();
            Debug.Log("Set dustan to met first time");
        }
    }

    IEnumerator RemoveIfObtained() {
        while (!saveManager.loaded) {
            yield return null;
        }

        bool hasBeenMet = false;

        for (int i = 0; i < saveManager.gameData.generalGameData.generalFlags.Count; i++) {
            if (saveManager.gameData.generalGameData.generalFlags[i] == "Dustan") {
                hasBeenMet = true;
            }
        }

        // If the flag is already present, the conversations keep their configured values and
        // Update never saves.
        if (!hasBeenMet) {
            rewardScript.conversations[0] = "DustanFirstTime";
            rewardScript.textboxTrigger.conversation = "DustanFirstTime";
            firstTime = true;
        }

    }
}
