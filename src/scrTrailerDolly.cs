using KinematicCharacterController.Core;
using UnityEngine;

public class scrTrailerDolly : MonoBehaviour
{
    public bool GO; //activate the tour
    public float duration = 5f; //how long the entire animation takes in seconds
    public float delay = 2f; //how long to delay the animation before it starts, giving you some time to set up your shot
    public bool turnOffMainCam = true; //whether or not to disable the main camera at the beginning of the animation
    public AnimationCurve velocityCurve; //the progress of the camera along the path, Ease In and Out is recommended.
    public GameObject goCam; //the camera to use for the animation

    //pointer to main camera
    private GameObject goMainCam;
    public Camera myCamera;

    //path points
    public Transform start;
    public Transform end;
    public Transform pull;

    //timer
    public float timer = 0;


    // Use this for initialization
    void Start()
    {
        // Sending the main UI canvas to another display keeps it out of the shot without disabling
        // it.
        GameObject.FindGameObjectWithTag("MainUI").GetComponent<Canvas>().targetDisplay = 2;

        if (turnOffMainCam)
        {
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().enabled = false;
        }

        goCam.transform.position = start.position;
        goCam.transform.eulerAngles = start.eulerAngles;

        goMainCam = GameObject.FindGameObjectWithTag("MainCamera");

        // Stops the player camera script so it does not fight this script over the main camera's
        // transform.
        PlayerCamera.instance.enabled = false;

        // Only sets the current camera, not which camera renders.
        Camera.SetupCurrent(myCamera); //Unity really wants to use the MainCamera, this overrides that

    }

    void Update()
    {
        if (GO)
        {
            // The delay counts down only while GO is set, and the clamp keeps it from going below
            // zero.
            delay -= Time.deltaTime;
            delay = System.Math.Clamp(delay, 0f, 100f);

            if (delay <= 0)
            {
                // Timer is normalized progress from 0 to 1; with duration 5 and 60 fps each frame
                // adds about 0.0033. A duration of zero gives infinity, which the clamp turns into
                // an instant jump to the end.
                timer += Time.deltaTime / duration;
                timer = System.Math.Clamp(timer, 0f, 1f);

                float t = velocityCurve.Evaluate(timer);

                Vector3 p0 = start.position;
                Vector3 p3 = end.position;

                Vector3 p4 = pull.position;

                //Quadratic
                goCam.transform.position = Vector3.MoveTowards(goCam.transform.position,
                                                               (1f - t) * ((1f - t) * p0 + t * p4) + t * ((1f - t) * p4 + t * p3), 1000);

                // Rotation uses the same eased t as position, so turning and travel stay in step.
                goCam.transform.rotation = Quaternion.Lerp(start.rotation, end.rotation, velocityCurve.Evaluate(timer));
            }
        }

        // Copying the dolly pose onto the main camera every frame, even before GO, keeps systems
        // that read the main camera's position in step with the shot.
        goMainCam.transform.position = goCam.transform.position;
        goMainCam.transform.rotation = goCam.transform.rotation;

    }

    //Shows gizmos, so you can see what you've got going on
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;

        Vector3 p0 = start.position;
        Vector3 p2 = end.position;
        Vector3 p3 = pull.position;

        // 24 segments drawn from t = 0 to t = 1; the cube marks the start of each segment, so none
        // is drawn at the end point.
        int steps = 24;

        for (int i = 0; i < steps; i++)
        {
            float t = (float)i / (float)steps;

            Vector3 a = (1f - t) * ((1f - t) * p0 + t * p3) + t * ((1f - t) * p3 + t * p2);

            t = (i + 1f) / steps;
            Vector3 d = (1f - t) * ((1f - t) * p0 + t * p3) + t * ((1f - t) * p3 + t * p2);

            Gizmos.DrawLine(a, d);
            Gizmos.DrawCube(a, new Vector3(0.2f, 0.2f, 0.2f));
        }

    }
}
