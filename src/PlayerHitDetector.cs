/*
 * On trigger entry, a Daisy-tagged collider becomes the shared character's currentDaisy, and a
 * Pain-tagged one calls BackToDaisy on that character.
 */
using KinematicCharacterController.Core;
using UnityEngine;

public class PlayerHitDetector : MonoBehaviour
{
	private MyCharacterController _characterController;

	private void Start()
	{
		_characterController = MyCharacterController.instance;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Daisy"))
		{
			_characterController.currentDaisy = other.gameObject;
		}
		else if (other.CompareTag("Pain"))
		{
			_characterController.BackToDaisy();
		}
	}
}
