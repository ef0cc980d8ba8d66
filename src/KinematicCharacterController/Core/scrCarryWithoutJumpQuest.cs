/*
 * Runs a quest in which the player must carry the carrable object to a destination trigger without
 * jumping more than maxJumpValue times. Start hooks OnJump to the character controller's jump
 * event and shows the "lost" and "searching" characters. Update completes the quest when the
 * player reaches the destination while carrying, and keeps a jump counter floating above the
 * player's back during the carry. RemoveIfObtained switches to the completed state once world data
 * has loaded, if myFlag is already stored.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrCarryWithoutJumpQuest : MonoBehaviour
    {
        public GameObject LouistLost;
        public GameObject LouistHappy;
        public GameObject SerschelSearch;
        public GameObject SerschelHappy;
        public scrCarrable carrable;
        public TriggerChecker triggerDestination;
        public int maxJumpValue = 3;
        public string myFlag = "carrynojump";
        /// <summary>
        /// Jumps remaining. With maxJumpValue 3, the fourth jump takes it to -1 and forces a drop.
        /// </summary>
        private int jumpCount = 0;

        public GameObject objJumpCounter;
        public TextMeshPro txtJumpCounter;
        MyCharacterController characterController;

        private bool iconIsSetUp = false;
        scrWorldSaveDataContainer worldData;

        public scrTextboxTrigger startTextboxTrigger;

        public GameObject audioOneshot;
        public List<AudioClip> sndVictory;

        public SpriteRenderer counterSprite;
        public MeshRenderer counterMesh;

        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            characterController.eventJump.AddListener(OnJump);

            LouistLost.SetActive(true);
            LouistHappy.SetActive(false);
            SerschelSearch.SetActive(true);
            SerschelHappy.SetActive(false);
            objJumpCounter.SetActive(false);
            StartCoroutine("RemoveIfObtained");
        }
        void Update()
        {
            if (triggerDestination.foundPlayer() && carrable.isBeingCarried)
            {
                // Neither returns the object to its world spot nor spawns a discard quad, because
                // the object has been delivered.
                carrable.StopCarry(false, false);
                CompleteQuest();
                GameObject smoke = Instantiate(carrable.SmokeParticle);
                smoke.transform.position = LouistHappy.transform.position;
                GameObject soundTemp = Instantiate(audioOneshot); soundTemp.GetComponent<scrAudioOneShot>().setup(sndVictory, 1f, 1f); soundTemp.transform.position = LouistHappy.transform.position;
            }

            if (carrable.isBeingCarried)
            {
                objJumpCounter.SetActive(true);
                if (counterMesh != null)
                {
                    counterMesh.enabled = true;
                }
                if (counterSprite != null)
                {
                    counterSprite.enabled = true;
                }
                txtJumpCounter.text = jumpCount.ToString();
                // Follows the back mesh every frame, 1.2 units above it.
                objJumpCounter.transform.position = characterController.playerAnimationManager.meshRendererBack.transform.position + new Vector3(0, 1.2f, 0);
            }
            else
            {
                objJumpCounter.SetActive(false);
                // Refilled on every frame without a carry, so each new pickup starts with the full
                // count.
                jumpCount = maxJumpValue;
            }

            if (startTextboxTrigger.conversationStarted)
            {
                startTextboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
                // Cleared right after the icon change, so the change happens once for each started
                // conversation.
                startTextboxTrigger.conversationStarted = false; 
            }

        }

        void OnJump()
        {
            if (carrable.isBeingCarried)
            {
                jumpCount--;
                if (jumpCount < 0)
                {
                    // Forces a drop with the discard animation and returns the object to its world
                    // spot after a second.
                    carrable.StopCarry(true, true);
                }
            }
        }

        private void CompleteQuest()
        {
            LouistLost.SetActive(false);
            LouistHappy.SetActive(true);
            SerschelSearch.SetActive(false);
            SerschelHappy.SetActive(true);
        }

        IEnumerator RemoveIfObtained()
        {
            // Polls once per frame until worldLoaded, since coinFlags cannot be relied on before
            // that.
            while (!worldData.worldLoaded) { yield return null; }
            if (worldData.coinFlags.Contains(myFlag))
            {
                CompleteQuest();
            }
        }
    }
}
