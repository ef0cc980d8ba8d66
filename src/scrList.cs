/*
 * A pickup tied to one wave. Touching it starts its textbox, spawns a particle effect at its spot
 * and removes the object. Once save data has loaded, it also removes itself if that wave is
 * already flagged in the save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrList : MonoBehaviour
{
    public enum Waves {
        wave1,
        wave2
    }
    public Waves wave;
    public TriggerChecker trigger;
    private scrGameSaveManager saveManager;
    public GameObject quads;
    public scrTextboxTrigger textbox;
    public GameObject particleEffect;

    // Start is called before the first frame update
    void Start()
    {
        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        StartCoroutine("RemoveIfObtained");
    }

    // Update is called once per frame
    void Update()
    {
        if (trigger.foundPlayer())
        {
            textbox.Initiate();
            GameObject particles = Instantiate(particleEffect);
            particles.transform.position = transform.position;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Polls each frame until the save manager reports loaded, because the wave flags read below
    /// are not valid before that.
    /// </summary>
    IEnumerator RemoveIfObtained()
    {
        while (!saveManager.loaded)
        {
            yield return null;
        }
        if (saveManager.gameData.generalGameData.wave1)
        {
            if(wave == Waves.wave1)
            Destroy(gameObject);
        }
        if (saveManager.gameData.generalGameData.wave2)
        {
            if (wave == Waves.wave2)
                Destroy(gameObject);
        }
    }


}
