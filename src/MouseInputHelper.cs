using UnityEngine;

/// <summary>
/// Has no behaviour; Update is empty.
/// </summary>
public class MouseInputHelper : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
    }
}
