/*
 * Runs a carry quest between two characters. Talking to Stijn swaps Melissa into a carryable form,
 * and carrying her into the trigger finishes the quest. Start shows the pre-quest objects and
 * starts a coroutine that waits for the world data, then restores state from saved flags. Update
 * swaps active objects, records the first talk in miscFlags and saves, and moves the shared
 * waypoint pointer by priority. A saved "main" coin flag skips straight to the finished state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrMelissaStijnQuest : MonoBehaviour
{

    public scrCarrable carrable;
    public TriggerChecker trigger;
    

    public GameObject StijnQuest;
    public scrTextboxTrigger StijnQuestTextbox;
    public scrTextboxTrigger StijnRewardTextbox;
    public GameObject StijnReward;
    public GameObject MelissaPre;
    public GameObject MelissaCarry;
    public GameObject MelissaPost;
    public GameObject SmokeCloud;

    private bool gotQuest = false;
    /// <summary>
    /// Stays false until the load coroutine ends, so Update cannot record or act on the quest talk
    /// before the saved flags are read.
    /// </summary>
    private bool saveCheck;

    private bool questIsComplete = false;

    private scrWorldSaveDataContainer worldData;

    public Transform pointerCurrent;
    public Transform pointerStijn;
    public Transform pointerMelissa;
    public Transform pointerDate;

    private bool loadComplete = false;
   

    // Start is called before the first frame update
    void Start()
    {
        StijnQuest.SetActive(true);
        StijnReward.SetActive(false);
        MelissaPre.SetActive(true);
        MelissaCarry.SetActive(false);
        MelissaPost.SetActive(false);

        worldData = scrWorldSaveDataContainer.instance;

        StartCoroutine("RemoveIfObtained");
    }

    // Update is called once per frame
    void Update()
    {

        // Once Stijn's conversation has ended and the load is done, the carryable Melissa appears;
        // the flag is added and saved only the first time.
        if (StijnQuestTextbox.isNewConversation == false && MelissaCarry.activeSelf == false && !questIsComplete && saveCheck) { 
            if(gotQuest == false)
            {
                gotQuest = true;
                worldData.miscFlags.Add("stijnTalked");
                worldData.SaveWorld();
            }

            MelissaCarry.SetActive(true);
            MelissaPre.SetActive(false);
        }

        // Pointer priority: carrying or completed leads to the date point, then an accepted quest
        // leads to Melissa, then the pepper advice leads to Stijn; each target is set only when it
        // changes.
        if(carrable.isBeingCarried == true)
        {
            if(pointerCurrent != pointerDate)
            {
                scrWaypointSystem.instance.MovePointer(pointerDate.position, 20);
                pointerCurrent = pointerDate;
            }

            if (!questIsComplete) { 
                StijnQuest.SetActive(false);
                StijnReward.SetActive(true);
            }

            // Reaching the date trigger while carrying ends the carry, completes the quest and
            // places a smoke cloud at Melissa's finished-form position.
            if (trigger.foundPlayer() == true)
            {
                carrable.StopCarry(false, false);
                CompleteQuest();
                GameObject cloud = Instantiate(SmokeCloud);
                cloud.transform.position = MelissaPost.transform.position;
            }
        } else if (questIsComplete)
        {
            if (pointerCurrent != pointerDate)
            {
                scrWaypointSystem.instance.MovePointer(pointerDate.position, 20);
                pointerCurrent = pointerDate;
            }
        } else if (gotQuest)
        {
            if (pointerCurrent != pointerMelissa)
            {
                scrWaypointSystem.instance.MovePointer(pointerMelissa.position, 20);
                pointerCurrent = pointerMelissa;
            }
        } else if (scrPepperAdvice.hasTalked)
        {
            if(pointerCurrent != pointerStijn)
            {
                scrWaypointSystem.instance.MovePointer(pointerStijn.position, 20);
                pointerCurrent = pointerStijn;
            }
            
        }

        // Before completion the reward form follows the carry state each frame, so putting Melissa
        // down shows the quest form's partner hidden again.
        if(questIsComplete == false)
        {
            if (carrable.isBeingCarried)
            {
                StijnReward.SetActive(true);
            }
            else
            {
                StijnReward.SetActive(false);
            }
        }

        // loadComplete is set only when the save already held stijnTalked, and from then on the
        // icon is hidden every frame.
        if(loadComplete == true)
        {
            scrWaypointSystem.instance.EnableIcon(false);
        }
    }

    private void CompleteQuest()
    {
        questIsComplete = true;
        StijnQuest.SetActive(false);
        StijnReward.SetActive(true);
        MelissaPre.SetActive(false);
        MelissaPost.SetActive(true);

        scrWaypointSystem.instance.EnableIcon(false);
    }

    /// <summary>
    /// A "main" coin flag completes the quest, and a "stijnTalked" misc flag restores gotQuest;
    /// saveCheck is raised only after both checks.
    /// </summary>
    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded) { yield return null; }

        for (int i = 0; i < worldData.coinFlags.Count; i++)
        {
            if (worldData.coinFlags[i] == "main")
            {
                CompleteQuest();
            }
        }

        for (int i = 0; i < worldData.miscFlags.Count; i++)
        {
            if (worldData.miscFlags[i] == "stijnTalked")
            {
                gotQuest = true;
                loadComplete = true;
            }
        }

        saveCheck = true;
    }
}
