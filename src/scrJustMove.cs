/*
 * Moves the object at a constant speed per second, in parent space when local is set and in world
 * space otherwise.
 */
using UnityEngine;

public class scrJustMove : MonoBehaviour
{
    public Vector3 speed;
    public bool local;

    void Start()
    {
    }

    void Update()
    {
        if (local)
        {
            transform.localPosition += speed * Time.deltaTime;
        }
        else
        {
            transform.position += speed * Time.deltaTime;
        }
    }
}
