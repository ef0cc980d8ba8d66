using UnityEngine;

/// <summary>
/// Rolls the credits upwards. They loop until StopLoop is called; after that the roll ends at its
/// last line and ended is set.
/// </summary>
public class scrCredits : MonoBehaviour
{
    /// <summary>
    /// Units per second.
    /// </summary>
    public float speed = 50f;

    /// <summary>
    /// How far the credits move before the roll ends or starts over.
    /// </summary>
    public float rollLength = 3000f;

    public bool loop = true;
    public bool ended;

    private Vector3 homePosition;
    private float rollPosition;

    void Start()
    {
        homePosition = transform.localPosition;
    }

    void Update()
    {
        if (ended)
        {
            return;
        }

        rollPosition += speed * Time.deltaTime;
        if (rollPosition >= rollLength)
        {
            if (loop)
            {
                rollPosition = 0;
            }
            else
            {
                rollPosition = rollLength;
                ended = true;
            }
        }

        transform.localPosition = homePosition + Vector3.up * rollPosition;
    }

    public void StopLoop()
    {
        loop = false;
    }
}
