/*
 * Adds this volume to the shared post-processing stack while enabled, including in edit mode, and
 * removes it on disable.
 */
using Zenvoto;
using UnityEngine;

[ExecuteAlways]
public class ZenvotoPostProcessingVolume : MonoBehaviour
{
    public float Weight = 1f;
    public float Blend = 1f;
    public ZenvotoPostProcessingProfile Profile;
    public Collider Collider;
    public bool IsGlobal;

    public void OnEnable()
    {
        // Re-read on every enable; null if no collider is attached.
        Collider = GetComponent<Collider>();
        ZenvotoPostProcessingStack.Instance.Register(this);
    }

    public void OnDisable()
    {
        ZenvotoPostProcessingStack.Instance.Deregister(this);
    }
}
