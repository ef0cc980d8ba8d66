using UnityEngine;

public class scrLookAtCameraFull : MonoBehaviour
{
    GameObject camera;
    
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        Look();
    }

    public void Look()
    {
        // The camera is looked up lazily and cached; if no object has the tag the next line fails.
        if (camera == null)
        {
            camera = GameObject.FindGameObjectWithTag("MainCamera");
        }
        
        transform.LookAt(camera.transform.position);
        // When trailer mode has its own active camera it overrides the facing set just above.
        if (scrTrailerTools.trailerModeOn && scrTrailerTools.cam.enabled)
        {
            transform.LookAt(scrTrailerTools.cam.transform.position);
        }
    }
}
