using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows or hides a set of objects depending on whether a wave flag is set in the save data.
/// </summary>
public class scrWaveCheck : MonoBehaviour
{
    public bool turnsOn = true;
    public enum Waves
    {
        wave1 = 0,
        wave2 = 1,
    }

    public Waves wave;
    public List<GameObject> affectedObjects;

    scrGameSaveManager gameSaveManager;

    /// <summary>
    /// Static and shared by every instance; once set, each instance checks in Update until its wave
    /// flag is true, then switches a single time.
    /// </summary>
    public static bool doCheck = false;

    bool didCheck = false;

    void Start()
    {
        // Objects start in the opposite state and switch to turnsOn only once the wave flag is
        // confirmed true.
        SetObjectsActive(!turnsOn);

        gameSaveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();

        StartCoroutine("RemoveIfObtained");
    }

    // Update is called once per frame
    void Update()
    {
        if (doCheck && !didCheck)
        {
            // didCheck is set only once the flag is true, so a wave set later in the scene is
            // still picked up.
            if (wave == Waves.wave1)
            {
                if (gameSaveManager.gameData.generalGameData.wave1)
                {
                    SetObjectsActive(turnsOn);
                    didCheck = true;
                }
            }
            else if (wave == Waves.wave2)
            {
                if (gameSaveManager.gameData.generalGameData.wave2)
                {
                    SetObjectsActive(turnsOn);
                    didCheck = true;
                }
            }
        }
    }

    IEnumerator RemoveIfObtained()
    {
        // Waits for the save to load, because reading gameData earlier would see default values.
        while (!gameSaveManager.loaded)
        {
            yield return null;
        }

        if (wave == Waves.wave1)
        {
            if (gameSaveManager.gameData.generalGameData.wave1)
            {
                SetObjectsActive(turnsOn);
            }
        }
        else if (wave == Waves.wave2)
        {
            if (gameSaveManager.gameData.generalGameData.wave2)
            {
                SetObjectsActive(turnsOn);
            }
        }
    }

    public void SetObjectsActive(bool on)
    {
        for (int i = 0; i < affectedObjects.Count; i++)
        {
            affectedObjects[i].SetActive(on);
        }
    }
}
