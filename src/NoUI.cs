using KinematicCharacterController.Core;
using UnityEngine;

public class NoUI : MonoBehaviour
{
    //Hide NPC textbox and action prompter
    void Start()
    {
        // Scaling to zero hides the textbox and prompt while leaving their objects active, so code
        // that still drives them keeps running.
        scrTextbox.instance.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
        scrActionButtonPromt.instance.transform.localScale = new Vector3(0f, 0f, 0f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
