using UnityEngine;

public class scrLockAngles : MonoBehaviour
{

    public Vector3 angles;
    // Update is called once per frame
    void Update()
    {
       // Reapplied every frame so the world rotation stays fixed whatever the parent does.
       transform.eulerAngles = angles;
    }
}
