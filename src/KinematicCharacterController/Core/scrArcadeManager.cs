/*
 * Runs an arcade-style challenge: entering the trigger reveals the secret level, and once the coin
 * object is gone the player is teleported out and a set of scene objects is swapped. Start looks
 * up shared components by tag and hides the "turn on" list, while a coroutine waits for the save
 * data and, if this challenge's flag was already earned, applies the swap at once. Update marks
 * completion, then applies the swap only after the teleporter reports it is no longer teleporting.
 * The hasRemoved flag keeps the swap to a single run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace KinematicCharacterController.Core
{
    public class scrArcadeManager : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // These tag lookups must succeed in Start, because Update reads characterController
            // and trans on every frame afterwards.
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            trans = GameObject.FindGameObjectWithTag("TransitionManager").GetComponent<scrTransitionManager>();

            // Hiding the "turn on" objects here makes the reward state invisible until Complete
            // runs.
            for (int i = 0; i < objectsToTurnOn.Count; i++)
            {
                objectsToTurnOn[i].SetActive(false);
            }

            StartCoroutine("RemoveIfObtained");
        }

        // Update is called once per frame
        void Update()
        {
            if(!completed) 
            {
                if (insideTrigger.foundPlayer())
                {
                    // Only activated, never deactivated here, so the secret level stays on once
                    // the player has entered the trigger.
                    SecretLevel.SetActive(true);
                }
                else if (trans.state == scrTransitionManager.States.obscuring)
                {

                }
            }


            if (!completed)
            {
                // If all the objectives are complete
                if (coin == null && characterController.state != MyCharacterController.States.Occupied)
                {
                    if (insideTrigger.foundPlayer())
                    {


                        // Passing true makes the teleporter launch the player as a dive on
                        // arrival.
                        teleporter.Teleport(true);
                        scrAudioMixerMaster.instance.ChangeState(scrAudioMixerMaster.States.normal);
                        

                    }
                    // Set even when the player is outside the trigger, so completion is recorded
                    // without a teleport in that case.
                    completed = true;
                }
            }


            // Waiting for isTeleporting to clear delays the object swap until the teleporter has
            // moved the character.
            if (completed && !hasRemoved && !teleporter.isTeleporting) 
            {
                Complete();
            }

        }

        public GameObject coin;

        public List<GameObject> objectsToTurnOff;
        public List<GameObject> objectsToTurnOn;

        public scrTeleporter teleporter;
        public TriggerChecker insideTrigger;

        public GameObject SecretLevel;

        MyCharacterController characterController;
        scrTransitionManager trans;

        bool completed = false;
        bool hasRemoved = false;

        scrWorldSaveDataContainer worldData;

        /// <summary>
        /// Each call disables every "turn off" object before enabling every "turn on" object, and
        /// then sets hasRemoved so Update will not call it again.
        /// </summary>
        private void Complete()
        {
            for (int i = 0; i < objectsToTurnOff.Count; i++)
            {
                objectsToTurnOff[i].SetActive(false);
            }
            for (int i = 0; i < objectsToTurnOn.Count; i++)
            {
                objectsToTurnOn[i].SetActive(true);
            }
            hasRemoved = true;
        }

        public string myFlag;
        /// <summary>
        /// Polls each frame until the world save is loaded, then checks once for myFlag. Setting
        /// completed as well as hasRemoved (through Complete) stops Update from re-running the
        /// completion and teleport logic.
        /// </summary>
        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }
            if (worldData.coinFlags.Contains(myFlag))
            {
                Complete();
                completed = true;
            }
        }
    }
}
