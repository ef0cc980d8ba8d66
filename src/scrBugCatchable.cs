/*
 * A collectible bug: when its trigger reports the player, it hides its functionality object, adds
 * one to the world's bug count, marks its save slot, saves, shows the bug UI for two seconds and
 * spawns a particle effect and a sound. At start, a coroutine waits until world data has loaded
 * and destroys the bug if its slot is already marked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scrBugCatchable : MonoBehaviour
{
    scrWorldSaveDataContainer worldData;
	[Header("Objects")]
    public GameObject functionality;
    public TriggerChecker trigger;
    bool isAlive = true;
    public List<AudioClip> audioClipsObtain;
    public GameObject audioOneShot;
    public GameObject particleEffect;
    public Transform topTransform;
    scrUIhider UIbugs;
    float aniTimer;
    Vector3 homePos;
    public AudioSource noise;

    void Start()
    {
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
        UIbugs = GameObject.FindGameObjectWithTag("UIbugs").GetComponent<scrUIhider>();
        homePos = transform.position;
        if (topTransform == null)
		{
            topTransform = transform;
        }
        aniTimer = Random.Range(0, 30);
        StartCoroutine("RemoveIfObtained");

        // The integer range gives -100 to 99, so pitch falls between 0.75 and about 1.25.
        noise.pitch = 1 + Random.Range(-100, 100) / 400f;
    }

    void Update()
    {
        if (isAlive && trigger.foundPlayer())
        {
            // Cleared first so a trigger that keeps reporting the player counts only one catch.
            isAlive = false;
            functionality.SetActive(false);
            worldData.bugAmount += 1;
            // The sibling index of topTransform is this bug's save slot, so bugs must keep their
            // order among siblings.
            worldData.bugsStatus[topTransform.GetSiblingIndex()] = true;
            worldData.SaveWorld();
            UIbugs.visible = true;
            Invoke("HideUI", 2);
            trigger.resetTrigger();
            Instantiate(particleEffect).transform.position = transform.position;
            GameObject snd = Instantiate(audioOneShot);
            snd.transform.position = transform.position;
            snd.GetComponent<scrAudioOneShot>().setup(audioClipsObtain, 0.7f, 1);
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

    IEnumerator RemoveIfObtained()
    {
        while (!worldData.worldLoaded)
        {
            yield return null;
        }
        // Needs the same sibling index used when catching, inside bugsStatus's bounds.
        if (worldData.bugsStatus[topTransform.GetSiblingIndex()])
        {
            Destroy(gameObject);
        }
    }
}
