using UnityEngine;

namespace KinematicCharacterController
{
    // One of the behaviours that scrCullingManager lists among its cullable types.
    public class scrLineTrack : MonoBehaviour
    {
    }
}
