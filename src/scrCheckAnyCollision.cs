/*
 * Sets a collision flag when a solid collider with a different tag from this object's own stays
 * inside this object's trigger. FixedUpdate clears the flag about 0.8 seconds later, and
 * IsColliding reports it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class scrCheckAnyCollision : MonoBehaviour
{

    int _count = 0;
    private bool triggeredByPlayer;
    private Collider _collider;
    private float resetTimer;
    private bool isColliding;
    public bool hamsterball;

    void Start()
    {
        _collider = GetComponent<Collider>();
    }

    private void FixedUpdate()
    {
        if (isColliding)
        {
            if (resetTimer <= 0)
            {
                isColliding = false;
            }
            else
            {
                resetTimer -= Time.deltaTime;
            }
        }
    }

    public void OnTriggerStay(Collider collision)
    {
        // While the flag is set, further contacts are ignored, so the countdown is not restarted
        // and the flag clears 0.8 seconds after the first hit even during constant contact.
        if (isColliding) return;
        if (collision.isTrigger) return;

        if (collision.gameObject.CompareTag (tag) == false) {
            isColliding = true;
            resetTimer = .8f;
        }
    }


    public bool IsColliding()
    {
        return isColliding;
    }
}
