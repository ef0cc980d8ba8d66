/*
 * Spins the object at speed degrees per second, starting from the angles it had at Start.
 */
using UnityEngine;

public class scrSpin : MonoBehaviour {
    public bool NeverCull;
    public float speed = 1;
    public bool localAxis = true;

    Vector3 m_Axis;

    void Start() {
        m_Axis = localAxis ? transform.eulerAngles : transform.localEulerAngles;
    }

    // Update is called once per frame
    void Update() {
            // With localAxis set, the spin turns the world Euler y angle; otherwise it turns the
            // local Euler z angle. Start read the matching property for each case.
            if (localAxis) {
                m_Axis += new Vector3(0, Time.deltaTime * speed, 0);
                transform.eulerAngles = m_Axis;
            }
            else {
                m_Axis += new Vector3(0, 0, Time.deltaTime * speed);
                transform.localEulerAngles = m_Axis;
            }

    }
}
