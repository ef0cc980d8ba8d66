/*
 * Plays a TransformAnimation's curves as offsets added to the local position, scale and Euler
 * angles captured in Start. A normalized timer advances each frame and is either wrapped or, past
 * the end, used to destroy the object.
 */
using UnityEngine;

public class scrTransformAnimator : MonoBehaviour
{
    public bool animate = true;
    public bool loop = false;

    public TransformAnimation animation;
    public float duration = 1f;
    public float timer;

    public bool destroyAfterAnimation;

    Vector3 homePos;
    Vector3 homeScale;
    Vector3 homeAngle;

    void Start()
    {
        homePos = transform.localPosition;
        homeScale = transform.localScale;
        homeAngle = transform.localEulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            // Dividing by duration makes one pass of the 0 to 1 timer take duration seconds; a
            // duration of 2 and a 0.5 s frame give 0.25.
            timer += (Time.deltaTime) / duration;
            if (loop)
            {
                if (timer > 1)
                {
                    timer -= 1;
                }
                if(timer < 0)
                {
                    timer += 1;
                }
            }
            // With loop set, the wrap above runs first, so this fires only if one frame pushes
            // timer past 2.
            if (destroyAfterAnimation)
            {
                if (timer > 1)
                {
                    Destroy(this.gameObject);
                }
            }

            transform.localPosition = homePos + (new Vector3(animation.XPositionCurve.Evaluate(timer), animation.YPositionCurve.Evaluate(timer), animation.ZPositionCurve.Evaluate(timer)) * animation.positionScale);
            transform.localScale = homeScale + (new Vector3(animation.XScaleCurve.Evaluate(timer), animation.YScaleCurve.Evaluate(timer), animation.ZScaleCurve.Evaluate(timer)) * animation.scaleScale);
            transform.localEulerAngles = homeAngle + (new Vector3(animation.XangleCurve.Evaluate(timer), animation.YangleCurve.Evaluate(timer), animation.ZangleCurve.Evaluate(timer)) * animation.angleScale); ;
        }
    }
}
