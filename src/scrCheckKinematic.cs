/*
 * Mirrors a rigidbody's kinematic state onto two object lists: while it is kinematic the first
 * list is active and the second inactive, and the reverse otherwise. isOn records the state last
 * applied, so objects are toggled once per change rather than every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrCheckKinematic : MonoBehaviour
{
    public Rigidbody rigidbody;
    public List<GameObject> objectsToTurnOn;
    public List<GameObject> objectsToTurnOff;
    private bool isOn;

    // Update is called once per frame
    void Update()
    {
        if (!isOn && rigidbody.isKinematic) {
            for (int i = 0; i < objectsToTurnOn.Count; i++)
            {
                objectsToTurnOn[i].SetActive(true);
            }
            for (int i = 0; i < objectsToTurnOff.Count; i++)
            {
                objectsToTurnOff[i].SetActive(false);
            }
            isOn = true;
        }
        if (isOn && !rigidbody.isKinematic)
        {
            for (int i = 0; i < objectsToTurnOn.Count; i++)
            {
                objectsToTurnOn[i].SetActive(false);
            }
            for (int i = 0; i < objectsToTurnOff.Count; i++)
            {
                objectsToTurnOff[i].SetActive(true);
            }
            isOn = false;
        }
    }
}
