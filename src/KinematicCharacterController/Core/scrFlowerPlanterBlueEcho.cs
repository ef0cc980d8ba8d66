using UnityEngine;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// Moves an echo planter one grid step forward each time it plants a pot, at most once per 0.2
    /// seconds.
    /// </summary>
    public class scrFlowerPlanterBlueEcho : MonoBehaviour
    {
        scrFlowerPlanter myPlanter;
        float nextTimer = 0.2f;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            myPlanter = GetComponent<scrFlowerPlanter>();
        }

        // Update is called once per frame
        void Update()
        {
            // Clearing gotPlanted makes each pot hit advance the echo by exactly one step.
            if (myPlanter.gotPlanted && nextTimer < 0)
            {
                myPlanter.gotPlanted = false;
                transform.position += transform.forward * transform.parent.lossyScale.x;
                nextTimer = 0.2f;
            }
            else
            {
                // The timer keeps counting down below zero, so the first hit after a pause moves
                // immediately.
                nextTimer -= Time.deltaTime;
            }
        }
    }
}
