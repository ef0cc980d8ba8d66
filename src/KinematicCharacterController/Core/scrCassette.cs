/*
 * Places a collectible cassette, keyed by its GameObject name, that hands that key to a spawned
 * obtainer and removes itself when the player touches it. A coroutine waits until the world save
 * data reports loaded, then deletes the cassette if its key is already among the saved cassette
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
    public class scrCassette : MonoBehaviour
    {
        public TriggerChecker trigger;

        public GameObject quads;
        public GameObject cassetteObtainer;
        scrWorldSaveDataContainer worldData;
        string flag;
        void Start()
        {
            // The GameObject name doubles as the save key, so two cassettes with the same name
            // share one saved state.
            flag = name;
            worldData = scrWorldSaveDataContainer.instance;
            StartCoroutine("RemoveIfObtained");
        }

        void Update()
        {
            if (trigger.foundPlayer())
            {
                GameObject obtainer = Instantiate(cassetteObtainer);
                obtainer.GetComponent<scrObtainCassette>().flag = flag;
                Destroy(gameObject);
            }
        }
        IEnumerator RemoveIfObtained()
        {
            while(!worldData.worldLoaded)
            {
                yield return null;
            }
            for (int i = 0; i < worldData.cassetteFlags.Count; i++)
            {
                if (worldData.cassetteFlags[i] == flag)
                {
                    Destroy(gameObject);
                }
            }
        }

    }
}
