using UnityEngine;

public class WaterPositionWave : MonoBehaviour
{
	public float waveHeight = 0.2f;
	public float waveSpeed = 1f;
	private Vector3 homePosition;

	// Start is called before the first frame update
	void Start()
	{
		homePosition = transform.position;
	}

	// Update is called once per frame
	void Update()
	{
		transform.position = new Vector3(
			homePosition.x,
			homePosition.y + ((Mathf.Sin(Time.time * waveSpeed) - 1) * (waveHeight / 2)),
			homePosition.z
			);
	}
}
