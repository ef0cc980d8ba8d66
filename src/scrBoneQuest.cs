/*
 * Tracks a bone quest by counting the children left under boneParent: the count at Start is the
 * total, and found equals total minus those left. While the player is in the area the UI shows
 * "found / total". When no child remains, it plays the sound, swaps the NPCs, reveals the coin
 * with smoke, and destroys itself so this runs once.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class scrBoneQuest : MonoBehaviour
{
	public GameObject coin;
	public GameObject boneParent;
	public TextMeshProUGUI UItext;
	public scrUIhider UIhider;
	public TriggerChecker areaTrigger;
	public GameObject NPCQuest;
	public GameObject NPCPost;
	public GameObject smoke;
	public GameObject audioOneShot;
	public List<AudioClip> sndBoneGotAll;

	int totalBones;
	bool completed;

	void Start()
	{
		totalBones = boneParent.transform.childCount;
		coin.SetActive(false);
		NPCQuest.SetActive(true);
		NPCPost.SetActive(false);
	}

	void Update()
	{
		if (areaTrigger.foundPlayer())
		{
			UIhider.visible = true;
			// With 5 bones at Start and 2 left, this shows "3 / 5".
			UItext.text = (totalBones - boneParent.transform.childCount).ToString() + " / " + totalBones.ToString();
		}
		else
		{
			UIhider.visible = false;
		}

		if (boneParent.transform.childCount < 1)
		{
			GameObject obj = Instantiate(audioOneShot);
			obj.transform.position = transform.position;
			obj.GetComponent<scrAudioOneShot>().setup(sndBoneGotAll, 0.7f, 1f);

			NPCQuest.SetActive(false);
			NPCPost.SetActive(true);
			UIhider.visible = false;
			coin.SetActive(true);
			Instantiate(smoke).transform.position = coin.transform.position;
			Destroy(gameObject);
		}
	}
}
