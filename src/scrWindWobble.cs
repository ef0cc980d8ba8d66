/*
 * Sways the object around its starting local angles using the wind curve from scrWindWobbleCurve,
 * set to loop in both directions. A random time offset per object keeps neighbouring objects out
 * of step. Update does nothing unless ForceEnableOnWindows is set. By default the curve turns the
 * object about its local y axis; with allAnglesOn each axis reads the curve at its own phase,
 * clamped to -1..1. useScale also stretches x.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

public class scrWindWobble : MonoBehaviour {
    public float angleSize = 20f;
    public float speed = 3f;
    public Vector3 angleOffset = new Vector3(0, 0, 0);

    public bool allAnglesOn = false;
    private Transform windWobbleTransform;
    public bool useScale;

    public Vector3 angleHome;

    public float addedTime;

    public AnimationCurve aniCurve;

    public float pAX;

    public bool ForceEnableOnWindows;
    
    void Start() {
        windWobbleTransform = transform;
        angleHome = this.windWobbleTransform.localEulerAngles;
        // The offset is one of 1000 integer steps divided by 5.5, so it ranges from 0 to about
        // 181.6.
        addedTime = Random.Range(0, 1000) / 5.5f;

        aniCurve = scrWindWobbleCurve.windWobbleCurve;
        aniCurve.preWrapMode = WrapMode.Loop;
        aniCurve.postWrapMode = WrapMode.Loop;
    }

    void Update() {
        if (!ForceEnableOnWindows) return;
        
        // With speed 3, curve time advances 0.075 per second.
        var time = (Time.time + addedTime) * (speed/40);

        float scale;
        if (useScale) {
            scale = aniCurve.Evaluate(time);
            // Stretches x by the curve; y and z keep a scale of 1.
            this.windWobbleTransform.localScale = new Vector3(Mathf.Abs(scale * angleSize) + 0.01f, 1f, 1f);
        }

        float xRot;
        float yRot;
        float zRot;
        if (allAnglesOn) {
            // The offsets of 0.1, 0.3 and 0.7 in curve time put the three axes out of phase; pAX
            // exposes the x value.
            xRot = Mathf.Clamp(aniCurve.Evaluate(time + 0.1f), -1, 1);
            yRot = Mathf.Clamp(aniCurve.Evaluate(time + 0.3f), -1, 1);
            zRot = Mathf.Clamp(aniCurve.Evaluate(time + 0.7f), -1, 1);

            pAX = xRot;
            this.windWobbleTransform.localEulerAngles = angleHome + new Vector3(xRot, yRot, zRot) * angleSize + angleOffset;
        }
        else {
            // Despite its name, this value rotates the object about the y axis.
            zRot = aniCurve.Evaluate(time);
            this.windWobbleTransform.localEulerAngles = angleHome + new Vector3(0, zRot, 0) * angleSize + angleOffset;
        }
    }
}
