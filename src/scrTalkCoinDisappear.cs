/*
 * Once the static flag is set, every instance spins and rises faster each frame.
 */
using UnityEngine;

public class scrTalkCoinDisappear : MonoBehaviour {
    public static bool shouldDisappear;
    private float rotationSpeed;
    private float upwardSpeed;
    private float timer;
	void Start () {
		
	}
	
	void Update () {
        if (shouldDisappear)
        {
            timer += Time.deltaTime;

            // Spin speed grows by 1440 degrees per second every second; the climb adds upwardSpeed
            // each frame, so after one second it rises about one unit per frame.
            rotationSpeed += Time.deltaTime * 360 * 4;
            transform.eulerAngles += new Vector3(0, Time.deltaTime * rotationSpeed, 0);

            upwardSpeed += Time.deltaTime;
            transform.position += new Vector3(0, upwardSpeed, 0);
        }
	}
}
