using UnityEngine;
using UnityEngine.Events;

public class scrEventTimer : MonoBehaviour
{
    public float waitfor;
    public UnityEvent onEvent = new UnityEvent();

    // Start is called before the first frame update
    void Start()
    {
        // Fires onEvent once, waitfor seconds after Start, in scaled game time.
        Invoke("DoEvent", waitfor);
    }


    void DoEvent()
    {
        onEvent.Invoke();
    }

   
}
