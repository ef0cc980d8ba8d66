/*
 * A ring that releases its apples the first time the player is inside its trigger while in the
 * required character state (Diving by default), or in any state when anyState is set. After that
 * it spins and shrinks, and it destroys itself one second later.
 */
using KinematicCharacterController;
using KinematicCharacterController.Core;
using UnityEngine;

public class scrAppleRing : MonoBehaviour
{
	public MyCharacterController.States state = MyCharacterController.States.Diving;
	public bool anyState;

	public GameObject quad;
	public Projector projector;
	public TriggerChecker trigger;
	public GameObject apples;

	float animateOffset;
	float torque = 1600;

	private MyCharacterController characterController;
	bool collected;
	public AudioSource audioSource;

	public ParticleSystem particle;

	void Start()
	{
		// Integer division gives an offset of 0, 1 or 2.
		animateOffset = (UnityEngine.Random.Range(0, 30) / 10);

	}

	void Update()
	{
		if (collected)
		{
			quad.transform.localEulerAngles += new Vector3(0, 0, torque) * Time.deltaTime;
			// Dividing by 1 + 8 times the frame time each frame shrinks the quad exponentially: at
			// 60 fps, one second leaves about 1/1800 of the size.
			quad.transform.localScale /= 1 + (Time.deltaTime) * 8;
		}
		else
		{
			quad.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin((Time.time * 7) + animateOffset) * 10);
		}

		if (characterController != null)
		{
			if (trigger.foundPlayer())
			{
				if (characterController.state == state || anyState)
				{
					if (!collected)
					{
						apples.SetActive(true);
						audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
						audioSource.Play();
						collected = true;

						particle.Emit(15);

						Invoke("Die", 1f);
					}

				}

			}
		}
		else
		{
			// The controller is looked up lazily, so the trigger is not tested until a frame after
			// the instance exists.
			characterController = MyCharacterController.instance;
		}
	}

	void Die()
	{
		Destroy(gameObject);
	}
}
