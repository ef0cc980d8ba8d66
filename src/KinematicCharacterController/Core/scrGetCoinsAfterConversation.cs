/*
 * Advances an NPC through a list of conversations and spawns a coin obtainer after the second to
 * last one ends. Update watches the shared textbox trigger. When a conversation it started has
 * closed, the index moves on and the next conversation is installed. Once the index passes Count -
 * 2, the coin is spawned and CompleteQuest switches to the final conversation. RemoveIfObtained
 * waits for world data to load and calls CompleteQuest directly if the coin's flag is already
 * saved, so a coin already collected is not given again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core 
{
    public class scrGetCoinsAfterConversation : MonoBehaviour
    {
        private scrTextbox textbox;
        private scrWorldSaveDataContainer worldData;
        public GameObject coinObtainer;
        public scrTextboxTrigger textboxTrigger;
        [Tooltip("A coin will be given after the second to last conversation. The last conversation will be active after the coin is obtained.")]
        public List<string> conversations;
        /// <summary>
        /// Index of the conversation the trigger currently holds; CompleteQuest pins it to the last
        /// entry.
        /// </summary>
        private int conversationIndex;
        public bool QuestComplete;
        /// <summary>
        /// Coin flag, compared with the saved coin flags and handed to the spawned coin obtainer.
        /// </summary>
        public string myFlag = "distanttraveler";
        /// <summary>
        /// Set once the conversation at index Count - 2 has ended, which makes the coin due as soon
        /// as the textbox is closed.
        /// </summary>
        private bool gotAllConversations;

        public bool useRewardIcon = true;

        public bool useNotification;
        private scrNotificationDisplayer notificationDisplayer;
        public Notification note;
        private bool addedNotification;
        private bool removedNotification;


        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            StartCoroutine("RemoveIfObtained");
            // If the world is already loaded, the coroutine runs CompleteQuest before its first
            // yield, so this line reads the last index rather than assuming zero.
            textboxTrigger.conversation = conversations[conversationIndex];

            notificationDisplayer = scrNotificationDisplayer.instance;
            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
        }

        void Update()
        {
            if(textbox != null)
            {
                // A conversation counts as finished when the trigger reports it started and the
                // textbox has closed again; clearing conversationStarted keeps each one from being
                // counted twice.
                if (textboxTrigger.conversationStarted && !textbox.isOn)
                {
                    conversationIndex++;
                    textboxTrigger.conversationStarted = false;
                    // Example with four conversations: ending 0 and 1 installs 1 and 2. Ending 2
                    // makes the index 3, which is above Count - 2 = 2, so no further conversation
                    // is installed and the coin is due.
                    if (conversationIndex > conversations.Count - 2) 
                    {
                        gotAllConversations = true;
                    }
                    else
                    {
                        textboxTrigger.conversation = conversations[conversationIndex];
                        textboxTrigger.isNewConversation = true;
                        textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
                    }
                }
            }

            // While the index sits on the second to last conversation, the reward icon is
            // reapplied every frame and the notification is added only once.
            if (conversationIndex == conversations.Count - 2 && useRewardIcon)
            {
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.reward, true);
                if (!addedNotification && useNotification && gameObject.activeSelf)
                {
                    addedNotification = true;
                    notificationDisplayer.AddNotification(note);
                }
            }
            if(textbox != null)
            {
                // Only a note already added is removed, once its talk opens.
                if (addedNotification && !removedNotification && useNotification && textbox.isOn)
                {
                    notificationDisplayer.RemoveNotification(note);
                    removedNotification = true;
                }
            }
            
            if(textbox != null)
            {
                // Waits for the textbox to close and for the trigger to clear isNewConversation;
                // QuestComplete stops a second coin.
                if (!QuestComplete && gotAllConversations && !textbox.isOn && !textboxTrigger.isNewConversation)
                {
                    GameObject coinInstancer = Instantiate(coinObtainer);
                    coinInstancer.GetComponent<scrObtainCoin>().myFlag = myFlag;
                    CompleteQuest();
                }
            }
        }

        private void CompleteQuest()
        {
            // Jumping to the last entry also moves the index off Count - 2, which ends the reward
            // icon branch in Update.
            conversationIndex = conversations.Count - 1;
            textboxTrigger.conversation = conversations[conversationIndex];
            QuestComplete = true;
            textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk, true);

            if (!removedNotification && useNotification && notificationDisplayer != null && note != null)
            {
                notificationDisplayer.RemoveNotification(note);
                removedNotification = true;
            }
        }

        private IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }

            // A matching saved flag jumps straight to the final conversation and marks the quest
            // complete without spawning a coin.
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
