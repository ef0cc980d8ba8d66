/*
 * Tells whether something solid occupies this trigger through _isEmpty: each exit sets it true,
 * and each stay of a non-trigger collider not tagged CharacterController, or of one tagged
 * VehicleDestroyer, sets it false again, so the value reflects the latest physics step.
 */
using UnityEngine;

public class scrHanggliderTrigger : MonoBehaviour
{
    int _count;
    int _countSpecialTriggers;
    bool _isEmpty = true;

    // Start is called before the first frame update
    void Start()
    {
        _count = 0;
    }


    private void OnTriggerEnter(Collider other) {
        if (!other.isTrigger) {
            if (other.CompareTag("CharacterController"))
            {
                _count ++;
            }
        }
        if (other.CompareTag("VehicleDestroyer"))
        {
            _countSpecialTriggers ++;
        }
    }

    private void OnTriggerExit(Collider other) {
        
        // Set on any exit; if qualifying colliders are still inside, their OnTriggerStay in the
        // next physics step clears it again.
        _isEmpty = true; 

        if (!other.isTrigger) {
            if (!other.CompareTag("CharacterController"))
            {
                _count --;
            }
        }
        if (other.CompareTag("VehicleDestroyer"))
        {
            _countSpecialTriggers --;
        }
    }

    private void OnTriggerStay(Collider other) {
        if (!other.isTrigger) {
            if (!other.CompareTag("CharacterController"))
            {
                _isEmpty = false;
            }
        }
        if (other.CompareTag("VehicleDestroyer")) {
            _isEmpty = false;
        }
    }

    /// <summary>
    /// Starts true, so it reports empty until a stay event arrives.
    /// </summary>
    public bool isEmpty(){ return _isEmpty; } 

}
