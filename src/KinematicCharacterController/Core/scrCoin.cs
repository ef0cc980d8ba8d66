/*
 * Places a collectible coin that, when the player enters its trigger, spawns a coin obtainer
 * carrying this coin's flag and destroys itself. Once the world save data reports loaded, a
 * coroutine removes the coin if its flag is already in the saved coin flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;
using System.Linq;

namespace KinematicCharacterController.Core
{
    public class scrCoin : MonoBehaviour
    {
        /// <summary>
        /// Save key for this coin; this default text is the key unless the Inspector overrides it.
        /// </summary>
        public string myFlag = "miss placed data, from scrCoin";
        public TriggerChecker trigger;

        public GameObject quads;
        public GameObject coinObtainer;
        scrWorldSaveDataContainer worldData;
        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            StartCoroutine("RemoveIfObtained");
        }

        void Update()
        {
            if (trigger.foundPlayer())
            {
                GameObject obtainer = Instantiate(coinObtainer);
                obtainer.GetComponent<scrObtainCoin>().myFlag = myFlag;
                Destroy(gameObject);
            }
        }
        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }
            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == myFlag)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
