/*
 * Sets the textbox's portrait index to this component's value at start, then destroys its own
 * object.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrSpecialNikoExpression : MonoBehaviour {
    public int index = 10;
    private void Start()
    {
        GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>().nikoImageIndex = index;
        Destroy(gameObject);
    }
}
