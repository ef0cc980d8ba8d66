using UnityEngine;

public class scrMoveTracks : MonoBehaviour
{
    private Vector3 homepos;

    public Vector3 speed;
    public float resetDistance = 1f;

    // Start is called before the first frame update
    void Start()
    {
        homepos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Moves at constant speed and snaps back once it has travelled resetDistance, making a
        // seamless loop only if the texture or mesh repeats at that distance.
        transform.position += speed * Time.deltaTime;

        if (Vector3.Distance(homepos, transform.position) >= resetDistance)
        {
            transform.position = homepos;
        }
    }
}
