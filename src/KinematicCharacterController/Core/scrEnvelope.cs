/*
 * Lets the player collect a letter envelope and keeps already collected ones out of the world.
 * Start takes the save-data and letter-display components from the object tagged WorldMaster, then
 * a coroutine waits for the world save to load and destroys the envelope if its letter key is
 * already recorded. Each frame, when the trigger reports the player, the key is saved and
 * displayed, an optional cassette object and a sound are spawned, the envelope is destroyed and a
 * game-wide counter rises.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// This script checks if an envelope is picked up. When the player collides with it,
    /// it adds it to the world save data.
    /// </summary>
    public class scrEnvelope : MonoBehaviour
    {
        public Letter myLetter;
        public TriggerChecker trigger;
        public GameObject quads;

        public GameObject cassetteObtainer;
        public GameObject audioOneshot;
        public List<AudioClip> sndNewletter;

        /// <summary>
        /// Both are filled in Start; Update and RemoveIfObtained dereference them with no null
        /// check.
        /// </summary>
        scrWorldSaveDataContainer worldData;
        scrLetterDisplayer letterDisplayer;

        public bool EngageCamera;
        public scrPassiveCameraArea cameraArea;
        // Start is called before the first frame update
        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            letterDisplayer = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrLetterDisplayer>();
            // The coroutine reads worldData, so it must start after the lookups above have run.
            StartCoroutine("RemoveIfObtained");
        }

        // Update is called once per frame
        void Update()
        {
            if (trigger.foundPlayer())
            {
                if(EngageCamera)
                {
                    cameraArea.Engage();
                }
                // The key is added before SaveWorld so the saved state already includes it, and
                // RemoveIfObtained will remove this envelope on later loads.
                worldData.letterFlags.Add(myLetter.key);
                worldData.SaveWorld();
                letterDisplayer.letterLastPickedUp = myLetter.key;
                letterDisplayer.ShowLetters();
                if (myLetter.hasCassetteGift)
                {
                    Instantiate(cassetteObtainer);
                }

                GameObject oneshot = Instantiate(audioOneshot);
                oneshot.GetComponent<scrAudioOneShot>().setup(sndNewletter, 0.2f, 1);
                // Destroy takes effect at the end of the frame, so the counter increment below
                // still runs.
                Destroy(this.gameObject);
                scrGameSaveManager.instance.gameData.generalGameData.bottles++;
            }
        }

        IEnumerator RemoveIfObtained()
        {
            // Yields one frame at a time; reading letterFlags before loading finishes could miss a
            // key that was already collected.
            while(!worldData.worldLoaded)
            {
                yield return null;
            }
            for(int i = 0; i < worldData.letterFlags.Count; i++)
            {
                if(worldData.letterFlags[i] == myLetter.key)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
