using UnityEngine;

public class scrColorSetTrigger : MonoBehaviour
{

    public bool isPink = true;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CharacterController")) {
            // This is a static switch, so the last trigger entered wins, and leaving does not
            // restore it.
            scrColorSwitch.colorSwitchIsPink = isPink;
        }
        
    }
}
