/*
 * Raises the static move-up cue event with true as soon as it starts, then destroys its own game
 * object.
 */
using KinematicCharacterController.Core;
using UnityEngine;

public class scrMoveUpCue : MonoBehaviour
{
	public static Cue_BoolEvent moveUpCueEvent = new Cue_BoolEvent();

	private void Start()
	{
		moveUpCueEvent.Invoke(true);
		Object.Destroy(base.gameObject);
	}

	private void Update()
	{
	}
}
