using UnityEngine;

public class BoneTest : MonoBehaviour
{
    public Transform bone;
    public Matrix4x4 bindPose;
    public Matrix4x4 pose;
    // Start is called before the first frame update
    void Start()
    {
        // Maps this object's space into the bone's space, captured once at Start to compare
        // against pose each frame.
        bindPose = bone.worldToLocalMatrix * transform.localToWorldMatrix;
    }

    // Update is called once per frame
    void Update()
    {
        pose = bone.worldToLocalMatrix * transform.localToWorldMatrix;
    }
}
