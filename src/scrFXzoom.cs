/*
 * Plays a field-of-view pulse on the main camera. Over duration seconds the FOV is set to the
 * option value plus the curve value times intencity, and is then restored. The pulse starts in
 * Start when autoTrigger is set, or when Shake is called; it can loop, and it can destroy its
 * object at the end. Die switches to a blend from the current FOV back to the option value.
 */
using UnityEngine;

public class scrFXzoom : MonoBehaviour
{
    private Camera cam;
    public float duration = 1;
    public float intencity = -30;
    public AnimationCurve curve;
    private float timer;
    public bool die = true;
    public bool loop;
    public bool autoTrigger = true;
    private bool isDead;
    private float lastFOV;

    void Start()
    {
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        if (autoTrigger)
            shake = true;
    }

    private bool shake;
    // Update is called once per frame
    void Update()
    {
        if (shake)
        {
            // The timer is normalized, so 1 means one full duration; with duration 0.5 it advances
            // twice as fast.
            timer += Time.deltaTime / duration;
            if (!isDead)
            {
                cam.fieldOfView = GameOptions.CameraFOV + curve.Evaluate(timer) * intencity;
                if (timer >= 1)
                {
                    if (loop)
                    {
                        timer = 0;
                        return;
                    }
                    cam.fieldOfView = GameOptions.CameraFOV;
                    shake = false;
                    if (die)
                        GameObject.Destroy(gameObject);
                }
            }
            else
            {
                cam.fieldOfView = Mathf.Lerp(lastFOV, GameOptions.CameraFOV, Mathf.Min(1, timer));
            }   
        }
    }

    void OnDestroy()
    {
        if(cam != null &&  cam.isActiveAndEnabled)
            cam.fieldOfView = GameOptions.CameraFOV;      
    }

    public void Die()
    {
        timer = 0;
        lastFOV = cam.fieldOfView;
        isDead = true;
    }

    public void Shake(){shake = true; timer = 0;}
}
