/*
 * Component whose OnEnable handler does nothing.
 */
using UnityEngine;

public class scrDisableOnSwitch : MonoBehaviour
{
    void OnEnable()
    {
    }
}
