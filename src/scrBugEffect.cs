/*
 * Spawned effect that takes seven bugs from the world count, plays a chomp sound at its own
 * position, keeps the bug UI visible every frame, and after 20 seconds hides that UI and destroys
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrBugEffect : MonoBehaviour {

    scrWorldSaveDataContainer worldData;

    scrUIhider UIbugs;

    public List<AudioClip> audioClipsChomp;

    public GameObject audioOneShot;

    // Start is called before the first frame update
    void Start() {
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
        UIbugs = GameObject.FindGameObjectWithTag("UIbugs").GetComponent<scrUIhider>();
        worldData.bugAmount -= 7;
        // The count is clamped at zero, e.g. 4 bugs become -3 and then 0.
        if(worldData.bugAmount < 0) {
            worldData.bugAmount = 0;
        }

        GameObject audioShot = Instantiate(audioOneShot);
        audioShot.transform.position = transform.position;
        audioShot.GetComponent<scrAudioOneShot>().setup(audioClipsChomp, 0.8f, Random.Range(0.8f, 1.2f));

        Invoke("Die", 20);
    }

    // Update is called once per frame
    void Update() {
        UIbugs.visible = true;
    }

    void Die() {
        UIbugs.visible = false;
        Destroy(this.gameObject);
    }
}
