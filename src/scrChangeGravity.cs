using UnityEngine;

/// <summary>
/// Sets the global physics gravity once at Start; this stays in effect for all later scenes until
/// something else sets it.
/// </summary>
public class scrChangeGravity : MonoBehaviour
{
    public Vector3 gravity = new Vector3(0f, -5f, 0f);
    // Start is called before the first frame update
    void Start()
    {
        Physics.gravity = gravity;
    }
}
