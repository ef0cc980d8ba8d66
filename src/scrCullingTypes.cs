using UnityEngine;

// Behaviours that scrCullingManager lists among its cullable types.

public class scrColorBlock : MonoBehaviour
{
}

public class scrShakeOnTouch : MonoBehaviour
{
}

public class scrWaterBob : MonoBehaviour
{
}

namespace KinematicCharacterController
{
    public class scrLineTrack : MonoBehaviour
    {
    }
}
