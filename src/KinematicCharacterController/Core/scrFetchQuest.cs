/*
 * Runs a delivery quest: when the player carries the required item into the NPC's trigger, the
 * item is dropped and the NPC's quest object is swapped for its reward object. The same completion
 * is applied at load when the world save data's coin flags already contain this quest's flag. The
 * quest object starts active and the reward hidden until one of these two paths calls
 * CompleteQuest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
    public class scrFetchQuest : MonoBehaviour
    {
        public scrCarrable item;
        public GameObject NPCsQuest;
        public GameObject NPCsReward;
        public TriggerChecker Trigger;
        public string myFlag;
        scrWorldSaveDataContainer worldData;
        /// <summary>
        /// Once set, Update stops checking for a delivery.
        /// </summary>
        bool complete;
        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            NPCsQuest.SetActive(true);
            NPCsReward.SetActive(false);
            StartCoroutine("RemoveIfObtained");
        }

        void Update()
        {
            if (!complete)
            {
                if (item.isBeingCarried)
                {

                    if (Trigger.foundPlayer())
                    {
                        item.StopCarry(false, false);
                        CompleteQuest();
                    }
                }
            }
        }

        void CompleteQuest()
        {
            NPCsQuest.SetActive(false);
            NPCsReward.SetActive(true);
            Destroy(item.gameObject, 0.1f);
            complete = true;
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
                    CompleteQuest();
                }
            }
        }
    }
}
