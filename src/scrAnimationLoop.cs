/*
 * Loops the object's local position, and optionally its world Euler angles, around the values it
 * had at Start. Each channel reads its own curve, sampled on a timer that repeats from 0 to 1.
 * Position curves are multiplied by range and rotation curves by rotatoinRange; tOffset starts the
 * timer part way through the cycle.
 */
using UnityEngine;

public class scrAnimationLoop : MonoBehaviour
{
    public float duration = 1.0f;
    public float range = 1.0f;

    Vector3 startpos;

    public bool useRotation;

    public AnimationCurve curveX = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve curveY = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve curveZ = AnimationCurve.Linear(0, 0, 1, 0);
    public float rotatoinRange = 180;
    public AnimationCurve rotCurveX = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve rotCurveY = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve rotCurveZ = AnimationCurve.Linear(0, 0, 1, 0);

    private float timer = 0;
    public float tOffset;



    private Vector3 homeAngle;


    // Start is called before the first frame update
    void Start()
    {
        timer = tOffset;
        startpos = transform.localPosition;
        homeAngle = transform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer gains 1/duration per second and wraps at 1. With duration 2 and a 0.016 s
        // frame it moves 0.008, so one loop takes 2 seconds.
        timer += (1/duration) * Time.deltaTime;
        timer %= 1;
        transform.localPosition = startpos + new Vector3(curveX.Evaluate(timer) * range, curveY.Evaluate(timer) * range, curveZ.Evaluate(timer) * range);

        if (useRotation){
            // Rotation is written through world eulerAngles, matching homeAngle, which Start read
            // from the same property.
            transform.eulerAngles = homeAngle + new Vector3(rotCurveX.Evaluate(timer) * rotatoinRange, rotCurveY.Evaluate(timer) * rotatoinRange, rotCurveZ.Evaluate(timer) * rotatoinRange);
        }
    }
}
