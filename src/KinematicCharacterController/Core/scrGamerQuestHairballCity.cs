/*
 * Runs a challenge to travel without touching the ground, unlocked by talking to the NPC. A run
 * starts in the top trigger. HBC counts it as won when the player drops below the water surface's
 * height; SCF and TBH count it when the player reaches the end trigger. Winning swaps in the
 * reward NPC, plays the attached sound, shows a notification and saves. After the save loads, a
 * coroutine restores the completed and talked states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrGamerQuestHairballCity : MonoBehaviour
    {
        public string myFlag = "gamerQuest";
        public string talkedFlag = "gamerQuestReceived";
        MyCharacterController characterController;
        public enum WinConditions
        {
            HBC,
            SCF,
            TBH
        }
        public WinConditions winCondition;
        public GameObject NPC;
        public GameObject NPCReward;
        public scrTextboxTrigger NPCRewardTrigger;
        public scrTextboxTrigger NPCTrigger;
        public TriggerChecker triggerTop;
        public TriggerChecker triggerEnd;
        public GameObject waterSurface;

        bool questCompleted;
        /// <summary>
        /// True while a run from the top trigger still counts. It is set inside the top trigger and
        /// cleared by a landing that counts as touching the ground.
        /// </summary>
        bool hasNotTouchedGround;

        scrWorldSaveDataContainer worldData;
        scrNotificationDisplayer notificationDisplayer;
        public Notification note;
        bool talked;
        public scrUIhider UIIcon;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            notificationDisplayer = GameObject.FindGameObjectWithTag("NoteDisplayer").GetComponent<scrNotificationDisplayer>();
            NPC.SetActive(true);
            NPCReward.SetActive(false);
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            StartCoroutine("RemoveIfObtained");
        }

        // Update is called once per frame
        void Update()
        {
            if (UIIcon != null)
            {
                // The icon shows only while a run is possible: the quest is not done, the player
                // has talked to the NPC, and either a run is under way or the player is at the
                // top.
                if (!questCompleted && talked && (hasNotTouchedGround || triggerTop.foundPlayer()))
                {
                    UIIcon.visible = true;
                }
                else
                {
                    UIIcon.visible = false;
                }
            }

            // The top check runs before the grounding check. While the player stands on the top in
            // Normal state, the flag is set and cleared in the same frame, so it only survives
            // once the player leaves the ground. In TBH, only snow or water ground clears it.
            if (triggerTop.foundPlayer())
            {
                hasNotTouchedGround = true;
            }

            if (characterController.Motor.GroundingStatus.IsStableOnGround)
            {
                if (characterController.state == MyCharacterController.States.Normal)
                {
                    if (winCondition == WinConditions.TBH)
                    {
                        if (characterController.GetGroundTag() == "groundSnow" || characterController.GetGroundTag() == "water")
                        {
                            hasNotTouchedGround = false;
                        }
                    }
                    else
                    {
                        hasNotTouchedGround = false;
                    }
                }
            }

            // The three win checks share the same requirements and effects and differ only in the
            // goal test. CompleteQuest sets questCompleted, which stops them from firing again.
            if (winCondition == WinConditions.HBC)
                if (hasNotTouchedGround && characterController.gameObject.transform.position.y < waterSurface.transform.position.y && !questCompleted && talked)
                {
                    CompleteQuest();
                    GetComponent<AudioSource>().Play();

                    notificationDisplayer.AddNotification(note);

                    worldData.SaveWorld();
                }
            if (winCondition == WinConditions.SCF)
                if (hasNotTouchedGround && !questCompleted && talked && triggerEnd.foundPlayer())
                {
                    CompleteQuest();
                    GetComponent<AudioSource>().Play();

                    notificationDisplayer.AddNotification(note);

                    worldData.SaveWorld();
                }
            if (winCondition == WinConditions.TBH)
                if (hasNotTouchedGround && !questCompleted && talked && triggerEnd.foundPlayer())
                {
                    CompleteQuest();
                    GetComponent<AudioSource>().Play();

                    notificationDisplayer.AddNotification(note);

                    worldData.SaveWorld();
                }

            // In TBH, swimming also ends the run. This runs after the win checks, so it takes
            // effect from the next frame.
            if (winCondition == WinConditions.TBH && characterController.state == MyCharacterController.States.Swimming)
            {
                hasNotTouchedGround = false;
            }

            if (NPC.activeSelf)
            {
                NPCTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
            }
            // The notification stays up until the reward conversation starts.
            if (NPCRewardTrigger.conversationStarted)
            {
                notificationDisplayer.RemoveNotification(note);
            }

            // Runs only after worldLoaded. Once talked is true, this block stops running, so
            // talkedFlag is added once per session.
            if (!talked && !NPCTrigger.isNewConversation && worldData.worldLoaded)
            {
                talked = true;
                worldData.miscFlags.Add(talkedFlag);
                worldData.SaveWorld();
            }
        }

        void CompleteQuest()
        {
            NPC.SetActive(false);
            NPCReward.SetActive(true);

            questCompleted = true;
        }

        /// <summary>
        /// After the save loads, finding myFlag in coinFlags restores the completed state, which
        /// also blocks the win checks. Finding talkedFlag in miscFlags restores talked.
        /// </summary>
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

            for (int i = 0; i < worldData.miscFlags.Count; i++)
            {
                if (worldData.miscFlags[i] == talkedFlag)
                {
                    talked = true;
                }
            }
        }
    }
}
