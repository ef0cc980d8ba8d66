/*
 * Starts the object offset vertically by verticalDistance and eases it back to its start position
 * over popupDuration seconds, following the curve.
 */
using UnityEngine;

public class scrPopup : MonoBehaviour
{
    public float popupDuration = 0.5f;
    public float verticalDistance = -100;
    public AnimationCurve curve;
    private float timer;
    private Vector3 homepos;
    void Start()
    {
        homepos = transform.position;
        transform.position += new Vector3(0, verticalDistance, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if(timer < 1)
            this.timer += Time.deltaTime / popupDuration;

        // When the curve value reaches 1, the two distance terms cancel and leave the start
        // height.
        transform.position = new Vector3(homepos.x, homepos.y + verticalDistance - verticalDistance * curve.Evaluate(timer), homepos.z);
    }
}
