/*
 * Runs a quest as a chain of object swaps driven by textbox state. After the first quest textbox
 * is read and the box is closed, paulPre gives way to paulQuest. Finishing paulQuest's textbox
 * swaps gashadokuro for gashadokuroWithKid and shows paulPanic, and finishing that textbox
 * switches every group to its post-quest object and sets isComplete. Update also moves the
 * waypoint marker by stage, records which torii triggers the player has touched, and slides the
 * gashadokuro parent between its home and offset positions. A coroutine applies the finished state
 * directly when the saved world flags hold "main".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrPoppyQuestMaster : MonoBehaviour {
    public GameObject poppyQuest;
    public scrTextboxTrigger poppyQuestTextbox;
    public GameObject poppyPost;

    public GameObject pennyQuest;
    public GameObject pennyPost;

    public GameObject paulPre;
    public GameObject paulQuest;
    public GameObject paulPanic;
    public scrTextboxTrigger paulQuestTextbox;
    public GameObject paulReward;

    public GameObject tippyQuest;
    public GameObject tippyPost;

    public GameObject skippy;

    public GameObject gashadokuroParent;
    private Vector3 gashadokuroParentHomePos;
    public GameObject gashadokuro;
    public Vector3 gashadokuroParentOffset = new Vector3(0,-40,0);

    public GameObject gashadokuroWithKid;
    public scrTextboxTrigger gashadokuroWithKidTextbox;

    public GameObject spiritrealm;
    public TriggerChecker spiritrealmTrigger;
    public List<TriggerChecker> toriiTriggers = new List<TriggerChecker>();
    /// <summary>
    /// One entry per torii trigger, filled with false in Start in the same order, so the two lists
    /// share indices.
    /// </summary>
    private List<bool> triggeredTorii = new List<bool>();


    private scrWorldSaveDataContainer worldData;
    private scrTextbox textbox;
    /// <summary>
    /// Once true it stays true: the torii loop stops running and the spirit realm is shown each
    /// frame.
    /// </summary>
    private bool allToriiTriggered;


    public Transform waypointCurrent;
    public Transform initWaypoint;
    public Transform paulWaypoint;
    public Transform toriiWaypoint;

    public scrTextboxTrigger tippyTrigger;
    public scrTextboxTrigger pepperTrigger;
    public scrTextboxTrigger rewardTrigger;

    private bool isComplete;
    private bool alreadyComplete;

    private void Start()
    {
        poppyQuest.SetActive(true);
        poppyPost.SetActive(false);

        pennyQuest.SetActive(true);
        pennyPost.SetActive(false);

        paulPre.SetActive(true);
        paulQuest.SetActive(false);
        paulPanic.SetActive(false);
        paulReward.SetActive(false);


        gashadokuro.SetActive(true);
        gashadokuroWithKid.SetActive(false);

        spiritrealm.SetActive(false);

        tippyPost.SetActive(false);
        tippyQuest.SetActive(true);

        skippy.SetActive(false);

        gashadokuroParentHomePos = gashadokuroParent.transform.position;
        // The parent starts lowered by the offset, (0, -40, 0) by default, and Update raises it
        // only while its conditions hold.
        gashadokuroParent.transform.position += gashadokuroParentOffset;

        textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();

        StartCoroutine("RemoveIfObtained");

        for(int i = 0; i < toriiTriggers.Count; i++)
        {
            triggeredTorii.Add(false);
        }
    }

    private void Update()
    {
        // The pointer goes to the initial spot when the pepper textbox has been read, paulQuest
        // and paulPanic are both off, tippy's conversation is still new, and the pointer is not
        // already there; the waypointCurrent check keeps MovePointer from being called every
        // frame.
        if (!pepperTrigger.isNewConversation && !paulQuest.activeSelf && !paulPanic.activeSelf && tippyTrigger.isNewConversation && waypointCurrent != initWaypoint)
        {
            scrWaypointSystem.instance.MovePointer(initWaypoint.position, 20);
            waypointCurrent = initWaypoint;
        }

        if (paulQuest.activeSelf && !paulPanic.activeSelf && waypointCurrent != paulWaypoint)
        {
            scrWaypointSystem.instance.MovePointer(paulWaypoint.position, 20);
            waypointCurrent = paulWaypoint;
        }

        // Once tippy's conversation has been read during the panic stage, the pointer moves to the
        // torii until the quest completes.
        if (!tippyTrigger.isNewConversation && paulPanic.activeSelf && !isComplete && waypointCurrent != toriiWaypoint)
        {
            scrWaypointSystem.instance.MovePointer(toriiWaypoint.position, 40);
            waypointCurrent = toriiWaypoint;
        }

        if (!alreadyComplete && rewardTrigger.isNewConversation && isComplete && waypointCurrent != paulWaypoint)
        {
            scrWaypointSystem.instance.MovePointer(paulWaypoint.position, 10);
            waypointCurrent = paulWaypoint;
        }

        // Hides the marker after the reward conversation has been read, or at once for a quest
        // already finished in the save.
        if(!rewardTrigger.isNewConversation || alreadyComplete)
        {
            scrWaypointSystem.instance.EnableIcon(false);
        }





        if (!allToriiTriggered)
        {
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                if (toriiTriggers[i].foundPlayer())
                {
                    triggeredTorii[i] = true;
                }
            }

            // Assumes all are touched, then clears the flag if any entry is still false; with an
            // empty trigger list this becomes true on the first frame.
            allToriiTriggered = true;
            for (int i = 0; i < toriiTriggers.Count; i++)
            {
                if (!triggeredTorii[i])
                {
                    allToriiTriggered = false;
                }
            }
        } else
        {
            spiritrealm.SetActive(true);
        }

        if(spiritrealmTrigger.foundPlayer() && allToriiTriggered)
        {
            // MoveTowards caps each step at 20 units per second, so at 60 fps the parent moves
            // about 0.33 units per frame and covers the default 40-unit offset in 2 seconds.
            gashadokuroParent.transform.position = Vector3.MoveTowards(gashadokuroParent.transform.position, gashadokuroParentHomePos, Time.deltaTime * 20);
        } else
        {
            gashadokuroParent.transform.position = Vector3.MoveTowards(gashadokuroParent.transform.position, gashadokuroParentHomePos + gashadokuroParentOffset, Time.deltaTime * 20);
        }


        // Each stage check also requires the textbox to be off, so the swap waits until the box is
        // no longer shown.
        if (paulPre.activeSelf && !poppyQuestTextbox.isNewConversation && !textbox.isOn)
        {
            paulPre.SetActive(false);
            paulQuest.SetActive(true);
            paulPanic.SetActive(false);
        }

        if (gashadokuro.activeSelf && !paulQuestTextbox.isNewConversation && !textbox.isOn)
        {
            gashadokuro.SetActive(false);
            gashadokuroWithKid.SetActive(true);

            paulPanic.SetActive(true);
            paulQuest.SetActive(false);
        }

        // This final stage is reached live. It sets the same post-quest objects as CompleteQuest
        // but leaves alreadyComplete false, so the pointer block above can lead back to
        // paulWaypoint for the reward.
        if (gashadokuroWithKid.activeSelf && !gashadokuroWithKidTextbox.isNewConversation && !textbox.isOn)
        {
            gashadokuro.SetActive(true);
            gashadokuroWithKid.SetActive(false);

            paulQuest.SetActive(false);
            paulPanic.SetActive(false);
            paulReward.SetActive(true);

            poppyQuest.SetActive(false);
            poppyPost.SetActive(true);

            pennyQuest.SetActive(false);
            pennyPost.SetActive(true);

            tippyPost.SetActive(true);
            tippyQuest.SetActive(false);

            skippy.SetActive(true);

            isComplete = true;
        }
    }

    /// <summary>
    /// Puts every group in its post-quest state at once; it is called only by the coroutine, for a
    /// save that already has the flag.
    /// </summary>
    private void CompleteQuest()
    {
        poppyQuest.SetActive(false);
        poppyPost.SetActive(true);

        pennyQuest.SetActive(false);
        pennyPost.SetActive(true);

        paulPre.SetActive(false);
        paulQuest.SetActive(false);
        paulReward.SetActive(true);

        gashadokuro.SetActive(true);
        gashadokuroWithKid.SetActive(false);

        tippyPost.SetActive(true);
        tippyQuest.SetActive(false);

        skippy.SetActive(true);

        isComplete = true;
    }

    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded)
        {
            yield return null;
        }
        for (int i = 0; i < worldData.coinFlags.Count; i++)
        {
            if (worldData.coinFlags[i] == "main")
            {
                alreadyComplete = true;

                CompleteQuest();
            }
        }
    }
}
