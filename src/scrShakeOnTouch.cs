using UnityEngine;

// One of the behaviours that scrCullingManager lists among its cullable types.
public class scrShakeOnTouch : MonoBehaviour
{
}
