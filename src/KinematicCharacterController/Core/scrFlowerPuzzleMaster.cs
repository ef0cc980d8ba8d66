/*
 * Swaps the quest NPC for the reward NPC once every scrFlowerPuzzle under PuzzleParent reports
 * isComplete. While the quest NPC is active, the quest icon is refreshed every frame. The
 * completion scan runs about twice a second and stops for good after it succeeds.
 */
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrFlowerPuzzleMaster : MonoBehaviour
    {
        public GameObject NPCQuest;
        public GameObject NPCReward;
        public scrTextboxTrigger NPCTrigger;

        public Transform PuzzleParent;

        public bool allComplete;

        float checkTimer;


        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            NPCQuest.SetActive(true);
            NPCReward.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            if (NPCQuest.activeSelf)
            {
                NPCTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
            }

            if (!allComplete)
            {
                if (checkTimer < 1)
                {
                    checkTimer += Time.deltaTime * 2;
                    return;
                }
                else
                {
                    checkTimer = 0;

                    bool sceneComplete = true;

                    // Every child must have a scrFlowerPuzzle, or GetComponent returns null and
                    // the read throws. With no children, sceneComplete stays true and the quest
                    // completes on the first scan.
                    for (int i = 0; i < PuzzleParent.childCount; i++)
                    {
                        if (!PuzzleParent.GetChild(i).GetComponent<scrFlowerPuzzle>().isComplete)
                        {
                            sceneComplete = false;
                        }
                    }

                    if (sceneComplete)
                    {
                        CompleteQuest();

                        allComplete = true;
                    }
                }
            }
        }

        void CompleteQuest()
        {
            NPCQuest.SetActive(false);
            NPCReward.SetActive(true);
        }
    }
}
