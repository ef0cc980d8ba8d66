/*
 * Turns the object about the vertical axis to match the yaw held by scrCullingManager, or the
 * trailer camera's yaw when trailer mode is on and that camera is enabled. Update does this only
 * while ForceLookAt is set.
 */
using UnityEngine;

public class scrQuadLookAtCameraFlat : MonoBehaviour
{
    public bool ForceLookAt;
    
    protected void Update()
    {
        if (ForceLookAt)
        {
            Look();
        }
    }

    public void Look()
    {
        transform.eulerAngles = new Vector3(0,scrCullingManager.CameraEulerAngles.y,0);
        if (scrTrailerTools.trailerModeOn && scrTrailerTools.cam.enabled)
        {
            transform.eulerAngles = new Vector3(0,scrTrailerTools.cam.transform.eulerAngles.y,0);
        }
    }
}
