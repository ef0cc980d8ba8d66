using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the world between its two colours: the pink objects are on while colorSwitchIsPink is
/// set, the other objects while it is not. scrColorSetTrigger sets the flag.
/// </summary>
public class scrColorSwitch : MonoBehaviour
{
    public static bool colorSwitchIsPink = true;

    public List<GameObject> pinkObjects = new List<GameObject>();
    public List<GameObject> otherObjects = new List<GameObject>();

    void Update()
    {
        for (int i = 0; i < pinkObjects.Count; i++)
        {
            pinkObjects[i].SetActive(colorSwitchIsPink);
        }
        for (int i = 0; i < otherObjects.Count; i++)
        {
            otherObjects[i].SetActive(!colorSwitchIsPink);
        }
    }
}
