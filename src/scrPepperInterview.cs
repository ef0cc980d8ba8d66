/*
 * Shows the interview objects at start and switches to the post-interview objects once the save
 * data has loaded and holds this flag. When useWaypoint is set, the waypoint pointer moves to
 * waypointPepper at start, and its icon is hidden when the flag is found.
 */
using System.Collections;
using UnityEngine;

public class scrPepperInterview : MonoBehaviour
{
	public string flag = "pepperInterview";
	public GameObject interview;
	public GameObject postInterview;
	public GameObject postInterview2;
	private scrGameSaveManager saveManager;
	public Transform waypointCurrent;
	public Transform waypointPepper;
	public bool useWaypoint = true;

	private void Start()
	{
		interview.SetActive(true);
		postInterview.SetActive(false);
		if (postInterview2 != null)
		{
			postInterview2.SetActive(false);
		}
		// Comparing with waypointCurrent keeps the pointer from being moved again when it already
		// targets waypointPepper.
		if (useWaypoint && waypointCurrent != waypointPepper)
		{
			scrWaypointSystem.instance.MovePointer(waypointPepper.position, 25f);
			waypointCurrent = waypointPepper;
		}
		saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
		StartCoroutine("RemoveIfObtained");
	}

	private IEnumerator RemoveIfObtained()
	{
		while (!saveManager.loaded)
		{
			yield return null;
		}
		for (int i = 0; i < saveManager.gameData.generalGameData.generalFlags.Count; i++)
		{
			if (saveManager.gameData.generalGameData.generalFlags[i] == flag)
			{
				interview.SetActive(false);
				postInterview.SetActive(true);
				if (postInterview2 != null)
				{
					postInterview2.SetActive(true);
				}
				if (useWaypoint)
				{
					scrWaypointSystem.instance.EnableIcon(false);
				}
			}
		}
	}
}
