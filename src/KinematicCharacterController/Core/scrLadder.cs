/*
 * Switches the character controller into climbing this ladder while its trigger sees the player,
 * and asks it to stop once when the player leaves.
 */
using UnityEngine;

namespace KinematicCharacterController.Core
{
    [SelectionBase]
    public class scrLadder : MonoBehaviour
    {
        public TriggerChecker trigger;

        MyCharacterController characterController;

        /// <summary>
        /// Makes the stop request fire only on the frame the player leaves, not on every frame
        /// without the player.
        /// </summary>
        bool playerInMe;

        private void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
        }
        // Update is called once per frame
        void Update()
        {
            if(trigger.foundPlayer())
            {
                // Sent on every frame the player stays inside, not only on entry.
                characterController.requestClimb(this.transform);
                playerInMe = true;
            }
            if(!trigger.foundPlayer() && playerInMe)
            {
                characterController.requestClimbStop(this.transform);
                playerInMe = false;
            }
        }
    }
}
