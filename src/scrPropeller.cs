/*
 * Spins the object around its Z axis each frame.
 */
using UnityEngine;

public class scrPropeller : MonoBehaviour {
    public float speed = 1f; // Default speed

    void Update() {
        // Rate is 50 times speed degrees per second.
        transform.eulerAngles += new Vector3(0, 0, Time.deltaTime * 50f * speed);
    }
}
