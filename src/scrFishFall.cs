/*
 * Drop shows a quad, and Update moves it from fallHeight above its start position down to that
 * position while spinning it, over duration seconds, then hides it.
 */
using UnityEngine;


public class scrFishFall : MonoBehaviour {

    public float fallHeight;

    public float duration;

    public GameObject quad;

    Vector3 homepos;

    float fallTimer = 0;

    public Vector3 spinSpeed;

    // Start is called before the first frame update
    void Start() {
        quad.SetActive(false);
        homepos = quad.transform.position;
    }

    void Update() {
        if (fallTimer > 0f) {
            // fallTimer runs from 1 to 0, e.g. fallHeight 4 with the timer at 0.5 puts the quad 2
            // units above home.
            quad.transform.position = homepos + new Vector3(0f, fallHeight, 0f) * fallTimer;
            fallTimer -= (Time.deltaTime / duration);
            quad.transform.eulerAngles += spinSpeed*Time.deltaTime;
        } else {
            quad.SetActive(false);
        }
    }

    public void Drop() {
        quad.SetActive(true);
        fallTimer = 1f;
    }
}
