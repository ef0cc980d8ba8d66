/*
 * Asset type that pairs an audio clip with a flag string and English title and artist text, which
 * the two getters return unchanged.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "casNew", menuName = "Collectable/Cassette")]
public class Cassette : ScriptableObject {

    public string flag;

    public string titleEn;

    public string artistEn;

    public AudioClip clip;

    public string GetTitle() {
        return titleEn;
    }

    public string GetArtist() {
        return artistEn;
    }
}
