/*
 * While any non-trigger collider stays inside this trigger, the shared character's motor is moved
 * by offset once per such collider each physics step.
 */
using KinematicCharacterController.Core;
using UnityEngine;

public class MovePlayerTrigger : MonoBehaviour
{
	private MyCharacterController characterController;
	public Vector3 offset;

	private void Start()
	{
		characterController = MyCharacterController.instance;
	}

	private void OnTriggerStay(Collider other)
	{
		if (!other.isTrigger)
		{
			characterController.Motor.MoveCharacter(offset);
		}
	}
}
