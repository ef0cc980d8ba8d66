/*
 * Makes a fish leap out of the water at random intervals while JumpFreely is true. Update counts
 * down timerToNextJump only while no jump is playing, then starts a coroutine that sets the fish's
 * height above the water along jumpCurve times a random jump height, rotates and scales the quad,
 * and spawns splashes from the object tagged instancesSplashesSmall at take-off and landing.
 * HalfJump can shift a jump that is already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController.Core;

public class scrFishInPond : MonoBehaviour {

    public float jumpFreqShort = 3f;
    public float jumpFreqLong = 9f;
    float jumpTimer = 1f;
    float timerToNextJump = 0f;

    public float maxJumpHeight = 5f;

    public GameObject quad;
    private Vector3 homePos;
    public AnimationCurve jumpCurve;
    private float jumpHeight = 0f;
    public float jumpDuration;
    public GameObject water;

    private bool _isPlayingJumpAnimation = false;
    bool _jumpFreely = false;

    MeshRenderer _renderer;
    scrInstantiable splash;

    /// <summary>
    /// The setter also shows or hides the first child MeshRenderer, fetched lazily so it works
    /// before Start; if none exists, only the flag is stored.
    /// </summary>
    public bool JumpFreely {
        get { return _jumpFreely; }
        set { 
            if(_renderer == null){
                _renderer = GetComponentInChildren<MeshRenderer>();
            }
            _jumpFreely = value;
            if(_renderer == null) {
                return;
            }
            _renderer.enabled = _jumpFreely;
        }
    }


    private void Start() {
        homePos = transform.position;
        // Integer overload of Random.Range, so the first jump waits a whole 5 to 15 seconds.
        timerToNextJump = UnityEngine.Random.Range(5, 16);
        splash = GameObject.FindGameObjectWithTag("instancesSplashesSmall").GetComponent<scrInstantiable>();
    }

    void Update() {
        if(!JumpFreely) {
            return;
        }
        if (!_isPlayingJumpAnimation){
            timerToNextJump -= Time.deltaTime;
        }
        if (timerToNextJump <= 0f && !_isPlayingJumpAnimation) {
            StartCoroutine(FishJumpAnimation());
        }
    }


    IEnumerator FishJumpAnimation() {

        _isPlayingJumpAnimation = true;
        Jump();

        // jumpTimer counts up from the zero set by Jump, so percent runs from 0 to just past 1;
        // e.g. duration 2 with the timer at 1 gives percent 0.5, a quad angle of 0 and a scale of
        // jumpCurve at 0.5.
        while (jumpTimer <= jumpDuration) {
            jumpTimer += Time.deltaTime;
            float percent = jumpTimer / jumpDuration;
            quad.SetActive(true);

            float jumpY = jumpCurve.Evaluate(percent);

            // Height is measured from the water object's current y, not from homePos.y, so the
            // fish follows a moving surface.
            transform.position = new Vector3(homePos.x, water.transform.position.y+((jumpHeight*jumpY)), homePos.z);
            quad.transform.localEulerAngles = new Vector3(0f, 0f, (180f * percent)-90);
            quad.transform.localScale = new Vector3(1f, 1f, 1f)*jumpY;
            yield return new WaitForEndOfFrame();
        }

        // The landing splash needs the quad shown, which the loop ensures whenever it ran at least
        // once.
        if (quad.activeSelf) {
            GameObject _oldSplash = splash.Instantiate();
            _oldSplash.transform.position = new Vector3(homePos.x, water.transform.position.y, homePos.z);
            _oldSplash.GetComponent<scrSplashAnimator>().Activate();
        }
        quad.SetActive(false);
        _isPlayingJumpAnimation = false;

        // Uses the float overload, so the wait is any value between jumpFreqShort and
        // jumpFreqLong.
        timerToNextJump = UnityEngine.Random.Range(jumpFreqShort, jumpFreqLong);

    }

    public void Jump() {
        jumpTimer = 0f;
        GameObject _newSplash = splash.Instantiate();
        _newSplash.transform.position = new Vector3(homePos.x, water.transform.position.y, homePos.z);
        _newSplash.GetComponent<scrSplashAnimator>().Activate();
        // Random height between half and all of maxJumpHeight, e.g. 2.5 to 5 with the default.
        jumpHeight = Random.Range(maxJumpHeight / 2, maxJumpHeight);
    }

    /// <summary>
    /// Does not start the coroutine; during a running jump it moves the animation to 0.5 seconds in
    /// with a new height, and it always restarts the wait before the next jump.
    /// </summary>
    public void HalfJump() {
        timerToNextJump = UnityEngine.Random.Range(jumpFreqShort, jumpFreqLong);
        jumpTimer = 0.5f;
        GameObject _newSplash = splash.Instantiate();
        _newSplash.transform.position = new Vector3(homePos.x, water.transform.position.y, homePos.z);
        _newSplash.GetComponent<scrSplashAnimator>().Activate();
        jumpHeight = Random.Range(maxJumpHeight / 2, maxJumpHeight);
    }
}
