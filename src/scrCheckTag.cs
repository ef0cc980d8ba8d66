/*
 * Shows or hides objects by whether a flag is saved for a world. At Start the "on" list is hidden
 * and the "off" list shown. A coroutine then waits for the save manager to load and swaps the two
 * lists if tagToCheck is in the chosen world's coin, cassette or misc flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scrCheckTag : MonoBehaviour
{
    public enum Flagtypes
    {
        coin,
        cassette,
        misc
    }

    public int worldIndex;
    public Flagtypes flagType;
    public string tagToCheck;
    public List<GameObject> objectsToTurnOn;
    public List<GameObject> objectsToTurnOff;
    private scrGameSaveManager saveManager;

    // Start is called before the first frame update
    void Start()
    {
        // Requires an object tagged SystemMaster that carries scrGameSaveManager.
        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        for (int i = 0; i < objectsToTurnOn.Count; i++)
        {
            objectsToTurnOn[i].SetActive(false);
        }
        for (int i = 0; i < objectsToTurnOff.Count; i++)
        {
            objectsToTurnOff[i].SetActive(true);
        }
        // The coroutine is started by its name string, so that string must match the method name
        // exactly.
        StartCoroutine("RemoveIfObtained");
    }

    void SetObjects()
    {

        for (int i = 0; i < objectsToTurnOn.Count; i++)
        {
            objectsToTurnOn[i].SetActive(true);
        }
        for (int i = 0; i < objectsToTurnOff.Count; i++)
        {
            objectsToTurnOff[i].SetActive(false);
        }
    }

    IEnumerator RemoveIfObtained()
    {
        // Yields one frame at a time until loaded is set, so the flag lists are read only after
        // loading.
        while (!saveManager.loaded)
        {
            yield return null;
        }

        if (flagType == Flagtypes.coin)
        {
            // This is a linear scan, and worldIndex must be a valid index into worldsData. A
            // duplicate matching entry calls SetObjects again, which repeats the same SetActive
            // calls.
            for (int i = 0; i < saveManager.gameData.worldsData[worldIndex].coinFlags.Count; i++)
            {
                if (saveManager.gameData.worldsData[worldIndex].coinFlags[i] == tagToCheck)
                {
                    SetObjects();
                }
             
            }
            
        }
        else if (flagType == Flagtypes.cassette)
        {
            for (int i = 0; i < saveManager.gameData.worldsData[worldIndex].cassetteFlags.Count; i++)
            {
                if (saveManager.gameData.worldsData[worldIndex].cassetteFlags[i] == tagToCheck)
                {
                    SetObjects();
                }
            }
        }
        else if (flagType == Flagtypes.misc)
        {
            for (int i = 0; i < saveManager.gameData.worldsData[worldIndex].miscFlags.Count; i++)
            {
                if (saveManager.gameData.worldsData[worldIndex].miscFlags[i] == tagToCheck)
                {
                    SetObjects();
                }
            }
        }
    }
}
