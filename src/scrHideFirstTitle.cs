/*
 * Waits for the save manager on SystemMaster to finish loading, then hides the title image if the
 * save says the first title has not been shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class scrHideFirstTitle : MonoBehaviour
{
    public Image titleImage;
    private scrGameSaveManager gameSaveManager;
    void Start()
    {
        gameSaveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        StartCoroutine("RemoveIfObtained");
    }
    IEnumerator RemoveIfObtained()
    {
        while (!gameSaveManager.loaded)
        {
            yield return null;
        }

        if (gameSaveManager.gameData.generalGameData.firstTitleShown == false)
        {
            titleImage.enabled = false;
        }
    }
}
