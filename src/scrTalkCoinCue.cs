/*
 * Sets the shared disappear flag at start, then destroys its own object.
 */
using UnityEngine;

public class scrTalkCoinCue : MonoBehaviour {
    private void Start()
    {
        scrTalkCoinDisappear.shouldDisappear = true;
        Destroy(gameObject);
    }
}
