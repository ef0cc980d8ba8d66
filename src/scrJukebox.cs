/*
 * Plays the player's collected cassettes one after another through the AudioSource on this object.
 * A song advances when the clip stops or when the hopper reports a hop, and each change enlarges
 * the matching icon in the cassette UI. While the player stands in the trigger, the cassette and
 * coin panels show the current title and artist. The owned list is rebuilt from allCassettes
 * whenever the world holds more cassette flags than cassettes are owned.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class scrJukebox : MonoBehaviour {

    public int currentSong = 0;

    public List<Cassette> myCassettes;

    public List<Cassette> allCassettes;

    public List<string> flags;

    public TriggerChecker trigger;

    public scrHopOnBump hopper;

    scrCassetteDisplayer cassetteDisplayer;

    scrCoinDisplayer coinDisplayer;

    scrWorldSaveDataContainer worldData;

    AudioSource audioSource;

    bool foundPlayer;

    void Start() {
        cassetteDisplayer = GameObject.FindGameObjectWithTag("UIcassettes").GetComponent<scrCassetteDisplayer>();
        coinDisplayer = GameObject.FindGameObjectWithTag("UIcoins").GetComponent<scrCoinDisplayer>();
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();

        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update() {

        // A stopped source moves to the next song and wraps, e.g. with 3 cassettes index 2 goes to
        // 0; because the index is raised first, the first song played at start is index 1 when
        // more than one is owned.
        if (!audioSource.isPlaying && myCassettes.Count > 0) {

            currentSong += 1;

            if (currentSong > myCassettes.Count - 1) {
                currentSong = 0;
            }

            audioSource.clip = myCassettes[currentSong].clip;
            audioSource.Play();
            ScaleCassettes();

        }

        // Consumes the hop flag by resetting it, so each hop skips exactly one song.
        if (hopper.hasHopped) {

            hopper.hasHopped = false;

            if (myCassettes.Count > 0) {

                currentSong += 1;

                if (currentSong > myCassettes.Count - 1) {
                    currentSong = 0;
                }

                audioSource.clip = myCassettes[currentSong].clip;
                audioSource.Play();
                ScaleCassettes();
            }
        }

        if (trigger.foundPlayer()) {
            cassetteDisplayer.visible = true;
            coinDisplayer.visible = true;
            foundPlayer = true;
            if (myCassettes.Count > 0) {
                cassetteDisplayer.title.text = myCassettes[currentSong].GetTitle();
                cassetteDisplayer.artist.text = myCassettes[currentSong].GetArtist();
            }            
        } else if (foundPlayer) {
            cassetteDisplayer.visible = false;
            coinDisplayer.visible = false;
            foundPlayer = false;
        }

        // Rebuilds whenever the world lists more cassette flags than cassettes are owned.
        if(myCassettes.Count < worldData.cassetteFlags.Count) {
            FindMyCassettes();
        }
    }

    /// <summary>
    /// Only sets the index, to the last position holding this cassette; nothing plays here, and a
    /// cassette that is not owned leaves the index unchanged.
    /// </summary>
    public void PlayCassette(Cassette cassette) {

        for (int i = 0; i < myCassettes.Count; i++) {
            if (myCassettes[i] == cassette) {
                currentSong = i;
            }
        }

    }

    /// <summary>
    /// flags is read in parallel with allCassettes, so flags[i] must be the flag of
    /// allCassettes[i]; the result follows allCassettes order, and a world flag listed twice adds
    /// its cassette twice.
    /// </summary>
    void FindMyCassettes() {
        myCassettes.Clear();

        for (int i = 0; i < allCassettes.Count; i++) {
            for (int j = 0; j < worldData.cassetteFlags.Count; j++) {
                if (flags[i] == worldData.cassetteFlags[j]) {
                    myCassettes.Add(allCassettes[i]);
                }
            }
        }

    }

    /// <summary>
    /// Treats icon i as the icon of myCassettes[i]; the current one is scaled 1.6 times and moved
    /// last among its siblings so it draws on top in the UI.
    /// </summary>
    void ScaleCassettes() {
        for (int i = 0; i < cassetteDisplayer.icons.Count; i++) {
            cassetteDisplayer.icons[i].transform.localScale = new Vector3(1, 1, 1);
            if (i == currentSong) {
                cassetteDisplayer.icons[i].transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
                cassetteDisplayer.icons[i].transform.SetAsLastSibling();
            }
        }
    }

}
