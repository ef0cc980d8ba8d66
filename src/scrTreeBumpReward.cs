/*
 * At Start, randomly decides whether this tree keeps its rewards, and whether it keeps only the
 * first one; otherwise it destroys itself. Hitting its trigger while diving hurts the player,
 * shakes the view, rumbles, plays a sound, and turns on the kept rewards, once.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrTreeBumpReward : MonoBehaviour
{
	public List<GameObject> rewards;
	public float percentageChance = 50;
	public float percentageChanceOneReward = 70;
	bool rewardGiven;

	public scrFXzoom zoom;
	public AudioSource audioSource;
	public scrExecuteRumble rumble;

	void Start()
	{
		// Integer Range gives 0 to 99, so with the defaults 50 and 70: 35 percent of trees keep
		// one reward, 15 percent keep the full list, and half are removed.
		if (Random.Range(0, 100) < percentageChance)
		{
			if (Random.Range(0, 100) < percentageChanceOneReward)
			{
				// The list must hold at least one reward here.
				GameObject reward = rewards[0];
				rewards.Clear();
				rewards.Add(reward);
			}

		}
		else
		{
			Destroy(gameObject);
		}
	}


	private void OnTriggerEnter(Collider other)
	{
		if (rewardGiven == false)
		{
			if (other.CompareTag("CharacterController"))
			{
				if (KinematicCharacterController.Core.MyCharacterController.instance.state == KinematicCharacterController.Core.MyCharacterController.States.Diving)
				{
					KinematicCharacterController.Core.MyCharacterController.instance.Hurt();
					zoom.Shake();
					rewardGiven = true;
					rumble.enabled = true;
					audioSource.Play();
					for (int i = 0; i < rewards.Count; i++)
					{
						rewards[i].SetActive(true);
					}
				}
			}
		}

	}
}
