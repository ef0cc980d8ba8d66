/*
 * A catchable butterfly that flies around the nine points of a 3 by 3 grid centred on its spawn
 * point, in shuffled order. It is driven by scrButterflyManager calling ManagedUpdate, and
 * registers in Start and OnEnable and deregisters in OnDisable. It only flies while within 80
 * units of the camera. When the player gets within 1.5 units, its bugsStatus slot, keyed by
 * topTransform's sibling index, is set and saved, the bug UI shows for two seconds, and it shrinks
 * away. A coroutine waits for the world data to load and then destroys butterflies already marked
 * caught.
 */
using UnityEngine;
using System.Collections;
using KinematicCharacterController.Core;
using System.Collections.Generic;

public class scrBugButterfly : MonoBehaviour
{
	scrWorldSaveDataContainer worldData;

	[Header("Values")]
	public float flightSpeed;
	public float flightRage;

	[Header("Area")]
	public Vector3 areaBox = new Vector3(5, 1, 5);
	private bool isAlive = true;
	public float wingFlapSpeed = 24;
    
	[Header("Objects")]
	public Transform topTransform;
	public GameObject wingRight;
	public GameObject wingLeft;
	public GameObject functionality;
	public TriggerChecker trigger;
	public List<AudioClip> audioClipsObtain;
	public GameObject audioOneShot;
	public GameObject particleEffect;
	public float verticalRange = 3;

	float aniTimer;
	Vector3 homePos;
	public GameObject shadow;
	private float homescale;

	/// <summary>
	/// Shared by all butterflies and looked up by tag only once.
	/// </summary>
	static scrUIhider UIbugs;
	private float handleTimer;
	private Transform butterflyTransform;
	/// <summary>
	/// position, rotation and localScale mirror the transform; the movement code works on these
	/// copies and writes them back.
	/// </summary>
	private Vector3 localScale;
	private Vector3 position;
	private Quaternion rotation;
	private Vector3 previousPosition;
	private List<Vector2Int> _randomButterflyPath = new List<Vector2Int>(9);
	int _currentButterflyPathIndex; int _goalButterflyPathIndex;
	Vector3 _goalButterflyPosition;
	PlayerCamera _playerCamera;
	void Start()
	{
		worldData = scrWorldSaveDataContainer.instance;

		_playerCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
		butterflyTransform = transform;
		homePos = butterflyTransform.position;
		for (int i = -1; i < 2; i++)
		{
			for (int j = -1; j < 2; j++)
			{
				_randomButterflyPath.Add(new Vector2Int(i, j));
			}
		}
		int pathCount = _randomButterflyPath.Count;
		// Each index before the last swaps with a random index at or after it, shuffling all nine
		// cells; homePos remains the spawn point and the butterfly starts on the first shuffled
		// cell.
		for (int i = 0, j = pathCount - 1; i < j; i++)
		{
			int r = Random.Range(i, pathCount);
			(_randomButterflyPath[i], _randomButterflyPath[r]) = (_randomButterflyPath[r], _randomButterflyPath[i]);
		}
		_currentButterflyPathIndex = 
            _goalButterflyPathIndex = 0;
		butterflyTransform.position = GetButterflyPathPosition(_randomButterflyPath[0]);
		_goalButterflyPosition = butterflyTransform.position;
		if (topTransform == null)
		{
			topTransform = transform;
		}
		aniTimer = Random.Range(0, 30);

		StartCoroutine("RemoveIfObtained");
		homescale = transform.localScale.x;

		position = previousPosition = butterflyTransform.position;
		rotation = butterflyTransform.rotation;
		localScale = butterflyTransform.localScale;

		if (UIbugs == null)
		{
			UIbugs = GameObject.FindGameObjectWithTag("UIbugs").GetComponent<scrUIhider>();
		}

		if (scrButterflyManager.Instance != null)
		{
			scrButterflyManager.Instance.Register(this);
		}
	}

	public void ManagedUpdate()
	{
		var distanceSqr = (position - (_playerCamera.transform.position + Vector3.up)).sqrMagnitude;
		const float MAX_DIST = 80;
		// 80 is compared as a square (6400) against the squared distance to a point one unit above
		// the camera.
		var shouldFly = distanceSqr < MAX_DIST * MAX_DIST;
		if (isAlive && shouldFly)
		{
			HandleFlightV2();
			float range = 1.5f;
			if ((position - (MyCharacterController.position + Vector3.up)).sqrMagnitude < range * range)
			{
				isAlive = false;
				functionality.SetActive(false);
				worldData.bugAmount++;
				worldData.bugsStatus[topTransform.GetSiblingIndex()] = true;
				worldData.SaveWorld();
				UIbugs.visible = true;
				Invoke("HideUI", 2f);

				trigger.resetTrigger();

				GameObject effect = Instantiate(particleEffect);
				effect.transform.position = position;

				GameObject obj = Instantiate(audioOneShot);
				obj.transform.position = position;
				obj.GetComponent<scrAudioOneShot>().setup(audioClipsObtain, 0.7f, 1f);
			}

			// Growing at one unit per second, the scale then snaps to exactly homescale once it is
			// reached or passed.
			if (localScale.x < homescale)
			{
				localScale += new Vector3(1, 1, 1) * Time.deltaTime;
				butterflyTransform.localScale = localScale;
			}
			else if (localScale.x != homescale)
			{
				localScale = new Vector3(homescale, homescale, homescale);
				butterflyTransform.localScale = localScale;
			}
		}
		else if (isAlive == false)
		{
			if (localScale.x > 0)
			{
				localScale -= new Vector3(1, 1, 1) * Time.deltaTime;
			}
			butterflyTransform.localScale = localScale;
		}
	}

	void Revive()
	{
		isAlive = true;
		functionality.SetActive(true);
	}

	void HideUI()
	{
		UIbugs.visible = false;
	}

	void HandleFlightV2()
	{
		previousPosition = position;
		aniTimer += (Time.deltaTime * flightSpeed);

		if (_currentButterflyPathIndex == _goalButterflyPathIndex)
		{
			// The modulus is 8, not 9, so goals cycle through indices 0 to 7 and the cell at index
			// 8 is never chosen.
			_goalButterflyPathIndex = (_currentButterflyPathIndex + 1) % (_randomButterflyPath.Count - 1);
			_goalButterflyPosition = GetButterflyPathPosition(_randomButterflyPath[_goalButterflyPathIndex]);
		}

		// Arrival means within one unit; the next call then picks the following goal.
		if ((_goalButterflyPosition - position).sqrMagnitude < 1)
		{
			_currentButterflyPathIndex = _goalButterflyPathIndex;
			return;
		}

		Quaternion toRotation = Quaternion.LookRotation((_goalButterflyPosition - previousPosition).normalized, Vector3.up);
		// The heading turns at twice wingFlapSpeed degrees per second (48 with the default 24),
		// and the body moves forward along it, so it curves toward the goal instead of heading
		// straight there.
		rotation = Quaternion.RotateTowards(rotation, toRotation, wingFlapSpeed * 2 * Time.deltaTime);

		Vector3 dir = (rotation * Vector3.forward);
		position += Time.deltaTime * flightSpeed * 6.66f * dir;

		butterflyTransform.SetPositionAndRotation(position, rotation);
	}

	private Vector3 GetButterflyPathPosition(Vector2Int cell)
	{
		// Cells are flightRage times 11.11 apart, so flightRage 0.9 spaces them about 10 units.
		return homePos + (new Vector3(cell.x, 0, cell.y) * (flightRage * 11.11f));
	}

	void HandleFlight()
	{
		previousPosition = position;

		aniTimer += (Time.deltaTime * flightSpeed);

		position = homePos + FlightFormula(aniTimer) * flightRage;
		Vector3 dir = (position - previousPosition).normalized;
		butterflyTransform.SetPositionAndRotation(position, Quaternion.LookRotation(dir, Vector3.up));
	}

	Vector3 FlightFormula(float time)
	{
		float sin1 = Mathf.Sin(time);
		float sin2 = Mathf.Sin(time * 2.22f);
		float sin3 = Mathf.Sin(time * 4.22f);

		float sin4 = Mathf.Sin(time * 3.53f);
		float sin5 = Mathf.Sin(time * 1.23f);
		float sin6 = Mathf.Sin(time * 0.55f);

		float sin7 = Mathf.Sin(time * 1.51f);
		float sin8 = Mathf.Sin(time * 3.22f);
		float sin9 = Mathf.Sin(time * 4.44f);

		// The product of three sines lies in -1 to 1, so height stays between 0 and twice
		// verticalRange (0 to 6 with the default 3); each horizontal axis stays within 27 times
		// flightRage.
		return new Vector3(sin1 * 5 + sin2 * 4 * sin1 * 5 + sin3 * 2, sin4 * sin5 * sin6 * verticalRange + verticalRange, sin7 * 5 + sin8 * 4 * sin1 * 5 + sin9 * 2);
	}

	void OnDrawGizmosSelected()
	{
		Vector3 start = transform.position;
		float time = 0;

		Color colorHolder = Gizmos.color;
		Gizmos.color = Color.black;

		for (int i = 0; i < 128; i++)
		{
			time += 4 * flightSpeed * 0.166f;
			Vector3 end = transform.position + FlightFormula(time) * flightRage;
			Gizmos.DrawLine(start, end);
			start = end;
		}
		// The cube's side is three cell spacings (3 times 11.11), so it reaches half a cell beyond
		// the outer grid points drawn below.
		Gizmos.DrawWireCube(transform.position, Vector3.one * flightRage * 33.33f);
		for (int i = -1; i < 2; i++)
		{
			for (int j = -1; j < 2; j++)
			{
				Gizmos.DrawSphere(transform.position + new Vector3(i, 0, j) * flightRage * 11.11f, 0.33f);
			}
		}
		Gizmos.color = colorHolder;

	}

	IEnumerator RemoveIfObtained()
	{
		// The check waits a frame at a time until the world data says it has loaded, so bugsStatus
		// is read only after loading.
		while (worldData.worldLoaded == false)
		{
			yield return null;
		}


		if (worldData.bugsStatus[topTransform.GetSiblingIndex()] == true)
		{
			Destroy(gameObject);
		}

	}

	private void OnEnable()
	{
		// Start registers the first time; after a disable, enabling registers again.
		if (butterflyTransform != null && scrButterflyManager.Instance != null)
		{
			scrButterflyManager.Instance.Register(this);
		}
	}

	private void OnDisable()
	{
        // This advances the timer and places the butterfly at the sine-formula point before it
        // leaves the manager.
        HandleFlight();
		if (scrButterflyManager.Instance != null)
		{
			scrButterflyManager.Instance.Deregister(this);
		}
	}
}
