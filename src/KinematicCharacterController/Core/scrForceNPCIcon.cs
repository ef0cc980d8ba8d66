/*
 * Reapplies the chosen icon type to the textbox trigger on the same object every frame, overriding
 * any other icon change.
 */
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrForceNPCIcon : MonoBehaviour
    {
        scrTextboxTrigger NPCTrigger;
        public scrTextboxTrigger.IconType type;

        void Start()
        {
            NPCTrigger = GetComponent<scrTextboxTrigger>();
        }

        void Update()
        {
            NPCTrigger.ChangeIcon(type, true);
        }
    }
}
