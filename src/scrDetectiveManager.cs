/*
 * Runs a detective quest by polling textbox triggers and a crime-scene trigger every frame. Start
 * shows the culprit and the quest giver in their initial forms and starts a coroutine that waits
 * for the world save data to load. Update moves the shared waypoint pointer between the crime
 * scene and the start point, switches the quest giver to its reward form once the quest
 * conversation has ended and the player reaches the crime scene, and swaps the culprit once the
 * reward conversation has ended. A saved "main" coin flag puts everything straight into the
 * finished state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrDetectiveManager : MonoBehaviour
{
    public GameObject FrogtectiveQuest;
    public GameObject FrogtectiveReward;
    public scrTextboxTrigger FrogtectiveQuestText;
    public scrTextboxTrigger FrogtectiveRewardText;
    public GameObject Culprit;
    public GameObject CulpritPost;
    public TriggerChecker CrimesceneTrigger;
    public GameObject inspect;
    private scrWorldSaveDataContainer worldData;
    public scrTextboxTrigger pepperText;
    public scrTextboxTrigger rewardTrigger;
    

    /// <summary>
    /// Set when the crime scene is reached after the quest talk, or on load from the saved flag.
    /// </summary>
    public bool isComplete = false;
    /// <summary>
    /// True only when completion came from save data; it stops the pointer from being sent back to
    /// the start point and keeps the icon hidden.
    /// </summary>
    public bool alreadyIsComplete = false;


    public Transform waypointCurrent;
    public Transform waypointInit;
    public Transform waypointCrime;


    // Start is called before the first frame update
    void Start()
    {
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
        Culprit.SetActive(true);
        CulpritPost.SetActive(false);

        FrogtectiveQuest.SetActive(true);
        FrogtectiveReward.SetActive(false);
        inspect.SetActive(false);

        StartCoroutine("RemoveIfObtained");
    }

    // Update is called once per frame
    void Update()
    {
        if (FrogtectiveQuestText.isNewConversation == false) {
            inspect.SetActive(true);

            // Comparing with waypointCurrent makes MovePointer run once per change of target
            // instead of every frame.
            if(waypointCurrent != waypointCrime && !isComplete)
            {
                scrWaypointSystem.instance.MovePointer(waypointCrime.position, 10);
                waypointCurrent = waypointCrime;
            }
        }

        // While the quest talk has not happened but the pepper conversation has ended, the pointer
        // leads to the quest giver's start point.
        if(FrogtectiveQuestText.isNewConversation == true && pepperText.isNewConversation == false && isComplete == false)
        {
            if (waypointCurrent != waypointInit)
            {
                scrWaypointSystem.instance.MovePointer(waypointInit.position, 10);
                waypointCurrent = waypointInit;
            }
        }

        if(isComplete == true && alreadyIsComplete == false)
        {
            // After completion the pointer returns to the start point until the reward
            // conversation has ended.
            if(rewardTrigger.isNewConversation == true){

                if (waypointCurrent != waypointInit)
                {
                    scrWaypointSystem.instance.MovePointer(waypointInit.position, 10);
                    waypointCurrent = waypointInit;
                }
            }
        }

        // This runs every frame while true, so the icon stays hidden once the reward conversation
        // has ended or the quest was already finished at load.
        if(rewardTrigger.isNewConversation == false || alreadyIsComplete == true)
        {
            scrWaypointSystem.instance.EnableIcon(false);
        }

        // Reaching the crime scene counts only after the quest conversation; it swaps the quest
        // giver to the reward form.
        if (FrogtectiveQuestText.isNewConversation == false && CrimesceneTrigger.foundPlayer() == true) {
            FrogtectiveQuest.SetActive(false);
            FrogtectiveReward.SetActive(true);
            isComplete = true;

        }

        if (FrogtectiveRewardText.isNewConversation == false) {
            Culprit.SetActive(false);
            CulpritPost.SetActive(true);
        }
    }


    /// <summary>
    /// Waits for worldLoaded before reading coinFlags; any entry equal to "main" applies the
    /// finished state, and a duplicate entry just applies it again.
    /// </summary>
    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded){ yield return null; }

        for(int i = 0; i < worldData.coinFlags.Count; i++)
        {
            if(worldData.coinFlags[i] == "main")
            {
                Culprit.SetActive(false);
                CulpritPost.SetActive(true);

                FrogtectiveQuest.SetActive(false);
                FrogtectiveReward.SetActive(true);

                inspect.SetActive(false);

                isComplete = true;
                alreadyIsComplete = true;
            }

        }
    }
}
