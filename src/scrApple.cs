/*
 * An apple pickup that, when usesPhysics is set, is launched upward with a random sideways lean,
 * can be collected after half a second, and shrinks away after 20 seconds if nobody picks it up;
 * otherwise it sits kinematic and can be collected at once. Collection comes either from the
 * player's trigger or from Update's distance check against the character position. Either way it
 * adds one to the saved apple count, saves, and raises scrAppleDisplayer's static show flag.
 * Update follows the rigidbody for that distance check, holds the apple at a water surface, and
 * plays a knock sound when the velocity changes sharply.
 */
using KinematicCharacterController;
using KinematicCharacterController.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class scrApple : MonoBehaviour
{
	private static GameObject cam;
	public float maxShootForce;

	private Vector3 _applePosition;
	private Transform _appleCachedTransform;
	public Rigidbody rb;
	public GameObject quad;
	public Collider col;
	public ParticleSystem particles;
	private float spinForce;
	public float spread = 0.5f;
	private float quadAngle;
	public List<Material> materials;
	public Renderer rnd;

	public AudioSource audioSource;
	public AudioSource audioSourceCollision;

	public bool inWater;
	public GameObject waterSurface;
	public bool usesPhysics = true;
	private bool isAlive = true;
	private Vector3 oldVelocity;

	public GameObject blobshadow;
	private float animateOffset;
	public ParticleSystem particleSparkle;
	private float sparkleDelay = 3f;
	private bool canBeCollected;
	private static readonly string[] Variations = new string[]
	{
		"txrAppleRed",
		"txrAppleGreen",
		"txrAppleYellow",
	};

	void Start()
	{
		_appleCachedTransform = transform;
		// Detaching from the spawner makes the 0.7 scale below an absolute size, and leaves the
		// apple's parent null, which the sparkle is later moved to.
		_appleCachedTransform.parent = null;
		_appleCachedTransform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

		

		if (usesPhysics)
		{
			if (cam == null)
			{
				cam = GameObject.FindGameObjectWithTag("MainCamera");
			}

			spinForce = UnityEngine.Random.Range(200, 500);
			if (UnityEngine.Random.Range(0, 4) > 2)
			{
				spinForce = -spinForce;
			}


			// Integer Range(-1, 2) returns -1, 0 or 1, so the sideways push leans either way.
			float randomX = UnityEngine.Random.Range(-1, 2) * spread;
			float randomZ = UnityEngine.Random.Range(-1, 2) * spread;
			// The vertical part is always 1 before normalising, so the push is mostly upward; with
			// spread 0.5 and both sideways picks nonzero, (0.5, 1, -0.5) leans about 35 degrees
			// off vertical.
			Vector3 randomHorizontalForce = new Vector3(randomX, 1, randomZ).normalized * maxShootForce;
			rb.AddForce(randomHorizontalForce);
			Invoke("Die", 20f);

			Invoke("TurnOnSparkle", sparkleDelay);
			// Physics apples cannot be collected for their first half second, because
			// canBeCollected and the collider stay off until this call.
			Invoke("EnableCollider", 0.5f);
		}
		else
		{
			rb.isKinematic = true;
			canBeCollected = true;
		}

		scrSpinningObjectTextureArray spinning = GetComponentInChildren<scrSpinningObjectTextureArray>();
		if (spinning != null)
		{
			spinning.YRotationSpeed = 120f;

			spinning.ZWobbleSpeed = 0f;
			spinning.ZWobbleIntensity = 0f;

			spinning.SetAnimationStrip(Variations[UnityEngine.Random.Range(0, Variations.Length)], false);
		}

		animateOffset = (UnityEngine.Random.Range(0, 30) / 10);
		_appleCachedTransform.eulerAngles += new Vector3(0, UnityEngine.Random.Range(0, 360), 0);


		_applePosition = _appleCachedTransform.position;
	}

    private void OnEnable()
    {
		if(!usesPhysics)
		{
			// Update only plays this source when usesPhysics is set, so apples without physics
			// never need it.
			DestroyImmediate(audioSourceCollision);
		}
    }

    void Update()
	{
		if (isAlive && canBeCollected)
		{
			// The check uses the cached position, which only changes while the rigidbody is awake;
			// 1.91 squared is about 3.65.
			float distSquared = (_applePosition - MyCharacterController.position).sqrMagnitude;
			float thresholdDist = 1.91f;
			if (distSquared < thresholdDist * thresholdDist)
			{
				GetCollected();
			}
		}

		if (usesPhysics)
		{
			if (rb.IsSleeping())
			{				
				// A sleeping body also skips the water hold and the collision sound for this
				// frame.
				return;
			}

			_applePosition = rb.position;
			if (inWater && _applePosition.y <= waterSurface.transform.position.y)
			{
				// Mathf.Max returns the surface height here, because y is already at or below it;
				// the transform is set directly and velocity is damped by 10 percent each frame
				// the apple stays there.
				_applePosition = new Vector3(_applePosition.x, Mathf.Max(waterSurface.transform.position.y, _applePosition.y), _applePosition.z);
				_appleCachedTransform.position = _applePosition;				
				rb.velocity *= 0.9f;
				rb.angularVelocity *= 0.9f;
				scrCullingManager.NumberOfRigidBodyTransformsNeedToBeSynced++;
			}

			// A velocity change of more than 4 units between two frames counts as an impact.
			if(Vector3.Distance(rb.velocity, oldVelocity) > 4f)
			{				
				audioSourceCollision.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
				audioSourceCollision.Play();

			}
			oldVelocity = rb.velocity;

		}

	}

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("CharacterController"))
		{
			GetCollected();
		}
    }

    void TurnOnSparkle()
    {
        if (particleSparkle != null)
		{
			particleSparkle.gameObject.SetActive(true);
		}
    }

	void EnableCollider()
	{
		canBeCollected = true;
		col.enabled = true;
	}
	void DisableCollider()
	{
		canBeCollected = false;
		col.enabled = false;
	}

	void GetCollected()
    {
		scrGameSaveManager.instance.gameData.generalGameData.appleAmount++;
		scrGameSaveManager.instance.SaveGame();

        scrAppleDisplayer.show = true;
        // Clearing isAlive stops Update from collecting again, and disabling the collider stops
        // the trigger path, so the count rises once per apple.
        isAlive = false;
		rb.isKinematic = true;
		Destroy(quad);
		DisableCollider();
		particles.Emit(5);

		audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
		audioSource.Play();
		Invoke("QuickDie", 1f);

		if (particleSparkle != null)
		{
			ParticleSystem.EmissionModule em = particleSparkle.emission;
			em.rateOverTime = 0;
			// Moving the sparkle off the apple keeps it alive after QuickDie destroys the apple
			// one second later; with emission stopped, its last particles fade before it is
			// removed after 5 seconds.
			particleSparkle.transform.parent = transform.parent;
			Destroy(particleSparkle.gameObject, 5);
		}

		if (blobshadow != null)
		{
			Destroy(blobshadow);
		}
	}

	void QuickDie()
	{
		Destroy(gameObject);
	}

	void Die()
	{		
		float deltaTime = Time.deltaTime;
		// Each call takes twice the frame time off every axis and reschedules itself with zero
		// delay, so at one call per frame the 0.7 scale is gone in about 0.35 seconds.
		_appleCachedTransform.localScale -=  new Vector3(deltaTime, deltaTime, deltaTime) * 2;
		if (_appleCachedTransform.localScale.x <= 0)
		{
			Destroy(this.gameObject);
		}
		else
		{
			Invoke("Die", 0f);
		}
	}

}
