/*
 * Counts the non-trigger colliders inside this trigger, except those tagged Hamsterball, and
 * reports colliding while the count exceeds baseCount.
 */
using UnityEngine;

public class scrHamsterJumpCheck : MonoBehaviour
{
    public bool isColliding = false;
    public int colliderCount = 0;
    /// <summary>
    /// Lets a fixed number of colliders that are always present be ignored.
    /// </summary>
    public int baseCount = 0;

    private void Update(){
        if (colliderCount > baseCount) {
            isColliding = true;
        }
        else {
            isColliding = false;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (!other.isTrigger) {
            if (!other.CompareTag("Hamsterball"))
            {
                colliderCount ++;
            }
        }
    }

    void OnTriggerExit(Collider other) {
        if (!other.isTrigger) {
            if (!other.CompareTag("Hamsterball"))
            {
                colliderCount --;
            }
        }
    }

    public bool IsColliding(){
        return isColliding;
    }

    /// <summary>
    /// Reset on disable so that colliders that leave while it is off cannot keep the count raised.
    /// </summary>
    private void OnDisable() {
        colliderCount = 0;
    }

}
