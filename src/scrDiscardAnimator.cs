/*
 * Throws the object in a random, mostly upward direction with a random spin, applies its own
 * simple gravity each physics step, and destroys it after duration seconds.
 */
using System;
using UnityEngine;

public class scrDiscardAnimator : MonoBehaviour
{

    public float magForce = 30;
    public float magTorque = 50;
    private Vector3 force;
    private Vector3 torque;
    public float gravity = 1;
    public float duration = 5;




    // Start is called before the first frame update
    void Start()
    {
        force = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0, 8), UnityEngine.Random.Range(-1f, 1f)).normalized * magForce;
        torque = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * magTorque;
        Invoke("DestroySelf", duration);

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        force += new Vector3(0, -gravity, 0);
        // force acts as a velocity applied at 1/100 per step. A straight-up throw with magForce 30
        // and gravity 1 moves 0.29 units on the first step and stops rising after 30 steps.
        transform.position += force/100;
        transform.Rotate(torque);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
