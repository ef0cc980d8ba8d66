/*
 * Switches two groups of objects on the saved apple count: strictly more than minAppleAmount turns
 * the first group on and the second off, otherwise the reverse. Once the save holds secretMove,
 * both groups are turned off once and secretMovePost is shown, and the periodic recheck stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrAppleSwitch : MonoBehaviour
{
	public List<GameObject> objectsToTurnOn;
	public List<GameObject> objectsToTurnOff;
	public int minAppleAmount = 10;
	public bool constantCheck = true;
	public float checkInterval = 5.0f;    
	public bool secretMoveCheck;
	public GameObject secretMovePost;
	bool secretMoveSet;
	float timer;

    void Start()
    {
		CheckApples();
    }

    void Update()
    {
		// secretMoveSet keeps the group shutdown to one frame; while the flag is false the post is
		// hidden every frame.
		if (scrGameSaveManager.instance.gameData.generalGameData.secretMove == true)
		{
			if (secretMoveSet == false)
			{
				secretMoveSet = true;
				secretMovePost.SetActive(true);
				for (int i = 0; i < objectsToTurnOn.Count; i++)
				{
					objectsToTurnOn[i].SetActive(false);
				}
				for (int i = 0; i < objectsToTurnOff.Count; i++)
				{
					objectsToTurnOff[i].SetActive(false);
				}
			}
		}
		else
		{
			secretMovePost.SetActive(false);
			if (constantCheck)
			{
				timer += Time.deltaTime;
				if (timer > checkInterval)
				{
					CheckApples();
					timer = 0;
				}
			}

		}

	}

	void CheckApples()
	{
		// With the default 10, ten apples still count as too few and eleven switch the groups.
		if (scrGameSaveManager.instance.gameData.generalGameData.appleAmount > minAppleAmount)
		{
			for (int i = 0; i < objectsToTurnOn.Count; i++)
			{
				objectsToTurnOn[i].SetActive(true);
			}
			for (int i = 0; i < objectsToTurnOff.Count; i++)
			{
				objectsToTurnOff[i].SetActive(false);
			}
		}
		else
		{
			for (int i = 0; i < objectsToTurnOn.Count; i++)
			{
				objectsToTurnOn[i].SetActive(false);
			}
			for (int i = 0; i < objectsToTurnOff.Count; i++)
			{
				objectsToTurnOff[i].SetActive(true);
			}
		}
	}
}
