/*
 * Short-lived marker carrying a seed, a pot state and flags; it destroys itself two seconds after
 * Start unless shouldKillSelf has been cleared first.
 */
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
    public class scrFlowerPlanter : MonoBehaviour
    {
        public scrFlowerSeed mySeed;
        public scrPot.States state = scrPot.States.red;
        public bool gotPlanted;
        public bool shouldKillSelf = true;
        public bool isEcho;
        void Start()
        {
            Invoke("Die", 2);
        }
        void Die()
        {
            if (shouldKillSelf)
            {
                Destroy(gameObject);
            }
        }


    }
}
