/*
 * Drives an NPC quest built from a list of conversations. Each time a conversation starts, Update
 * loads the next one into the trigger. After the last one, once functionality is active and the
 * textbox is closed, it spawns a coin obtainer carrying myFlag and completes the quest with
 * effects. Start caches the textbox and world save data, then starts a coroutine that completes
 * the quest without effects if myFlag is already among the saved coin flags. The questIsComplete
 * flag keeps completion from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrRoofCat : MonoBehaviour
    {
        public scrTextboxTrigger textboxTrigger;
        public List<string> conversations;
        public int conversationIndex;
        public bool gotAllConversations = false;
        public GameObject functionality;
        public GameObject npcDown;

        public int particleAmount = 20;
        public ParticleSystem particleSystem;
        public GameObject coinObtainer;

        scrTextbox textbox;
        scrWorldSaveDataContainer worldData;

        public string myFlag = "gunter";

        public GameObject gunterJump;

        bool questIsComplete = false;


        public Transform waypointCurrent;
        public Transform waypointQuest;
        public scrTextboxTrigger pepperText;

        void Start()
        {
            // Requires conversations to hold more than conversationIndex entries, or this indexing
            // throws.
            textboxTrigger.conversation = conversations[conversationIndex];
            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            StartCoroutine("RemoveIfObtained");
        }

        void Update()
        {
            // Moves the pointer once, after the pepper trigger's conversation is no longer new;
            // because waypointCurrent is then set to waypointQuest, later frames skip this block.
            if (waypointCurrent != waypointQuest && pepperText.isNewConversation == false && !questIsComplete)
            {
                scrWaypointSystem.instance.MovePointer(waypointQuest.position, 10f);
                waypointCurrent = waypointQuest;
            }

            if (textboxTrigger != null)
            {
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk, true);
                if (textboxTrigger.conversationStarted == true)
                {
                    // Example with three conversations starting at index 0: the first start loads
                    // conversations[1] and the second loads conversations[2]; the third makes the
                    // index 3, above Count-1=2, so gotAllConversations is set instead.
                    conversationIndex += 1;
                    textboxTrigger.conversationStarted = false;
                    if (conversationIndex > conversations.Count - 1)
                    {
                        gotAllConversations = true;
                    }
                    else
                    {
                        textboxTrigger.conversation = conversations[conversationIndex];
                        textboxTrigger.isNewConversation = true;
                    }
                }
            }
            // CompleteQuest deactivates functionality, so this condition fails on later frames and
            // only one coin obtainer is spawned.
            if (functionality.activeSelf == true && textbox.isOn == false && gotAllConversations == true)
            {
                Instantiate(coinObtainer).GetComponent<scrObtainCoin>().myFlag = myFlag;
                
                CompleteQuest();
            }
        }

        void CompleteQuest()
        {
            scrWaypointSystem.instance.EnableIcon(false);

            if (!questIsComplete)
            {
                npcDown.SetActive(true);
                particleSystem.Emit(particleAmount);
                gunterJump.SetActive(true);
                functionality.SetActive(false);
                questIsComplete = true;
                scrWaypointSystem.instance.EnableIcon(false);
            }
        }

        /// <summary>
        /// Makes the same state changes as CompleteQuest without particles or the jump object, for
        /// a quest already recorded in save data.
        /// </summary>
        void CompleteQuestNoFX()
        {
            if (!questIsComplete)
            {
                npcDown.SetActive(true);
                functionality.SetActive(false);
                questIsComplete = true;
                scrWaypointSystem.instance.EnableIcon(false);
            }
        }

        IEnumerator RemoveIfObtained()
        {
            // Coin flags are checked only after the save data reports the world as loaded.
            while (worldData.worldLoaded == false)
            {
                yield return null;
            }

            for (int item = 0; item < worldData.coinFlags.Count; item++)
            {
                if (worldData.coinFlags[item] == myFlag)
                {
                    CompleteQuestNoFX();
                }
            }
        }
    }
}
