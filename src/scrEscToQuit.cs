using UnityEngine;

/// <summary>
/// Both methods are empty, so adding this component changes nothing.
/// </summary>
public class scrEscToQuit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
