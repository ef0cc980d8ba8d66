/*
 * Drives a bug-collecting quest NPC that is swapped for a reward NPC once enough bugs are held or
 * the quest's flag is already saved. Start shows the quest NPC and hides the reward NPC, then a
 * coroutine waits for the world save and applies the swap if myFlag is stored. While the quest NPC
 * is active, Update shows the bug counter UI only while its conversation's textbox is open, and
 * does the swap when worldData.bugAmount reaches bugRequestedAmount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace KinematicCharacterController.Core
{
    public class scrBugCatchingMaster : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            UIbugs = GameObject.FindGameObjectWithTag("UIbugs").GetComponent<scrUIhider>();
            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();

            NPCQuest.SetActive(true);
            NPCReward.SetActive(false);

            StartCoroutine("RemoveIfObtained");
        }

        // Update is called once per frame
        void Update()
        {
            // Everything below stops once the quest NPC is hidden, so the icon and the UI toggling
            // end after the swap.
            if(NPCQuest.activeSelf)
            {
                NPCQuestTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
                if (NPCQuestTrigger.conversationStarted)
                {
                    if (textbox.isOn)
                    {
                        UIbugs.visible = true;
                    }
                    else
                    {
                        // Clearing conversationStarted when the textbox closes stops the UI from
                        // reappearing until a new conversation sets it again.
                        NPCQuestTrigger.conversationStarted = false;
                        UIbugs.visible = false;
                    }
                }
                // A comparison with >=, so with bugRequestedAmount at 10 the swap happens at the
                // first frame with 10 or more bugs; with the default of 0 it fires as soon as
                // bugAmount is 0 or more.
                if(worldData.bugAmount >= bugRequestedAmount)
                {
                    NPCQuest.SetActive(false);
                    NPCReward.SetActive(true);
                }
            }
            
        }

        public string myFlag = "bug";

        public int bugRequestedAmount = 0; 

        public GameObject NPCQuest;
        public GameObject NPCReward;
        public scrTextboxTrigger NPCQuestTrigger;

        scrWorldSaveDataContainer worldData;
        scrUIhider UIbugs;
        scrTextbox textbox;

        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }
            // Scans every stored flag, and any exact match with myFlag applies the swap.
            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == myFlag)
                {
                    NPCQuest.SetActive(false);
                    NPCReward.SetActive(true);
                }
            }
        }
    }
}
