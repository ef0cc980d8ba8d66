/*
 * Plays a sequence of fading logos and then starts the boot. LogoRoll shows each CanvasGroup in
 * order, setting its alpha from FadeCurve while slowly enlarging it, and marks the sequence done.
 * Update waits until that flag and SplashScreen.isFinished are both true, then calls StartBoot
 * once. With an empty logo array, the sequence is done right after the initial half-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class scrSplashscreenUnityPro : MonoBehaviour
{
    public float TimePerLogo = 4f;

    public scrBoot BootScript;

    private bool _hasBooted;

    public CanvasGroup[] _logos;
    private bool _doneWithLogos;

    public AnimationCurve FadeCurve;

    public Sprite[] Sprites;

    void Start()
    {
        QualitySettings.vSyncCount = 1;

        Cursor.visible = false;

        StartCoroutine(LogoRoll());
    }

    IEnumerator LogoRoll()
    {
        yield return new WaitForSeconds(0.5f);

        int currentLogo = 0;

        while (currentLogo < _logos.Length)
        {
            var _logoTransform = _logos[currentLogo].GetComponent<Transform>();

            // Growth is scaled by the starting size: a (1,1,1) scale has magnitude ≈1.73, so each
            // axis grows about 0.043 per second, ≈0.17 over the default 4 s.
            float _multiplier = _logoTransform.localScale.magnitude;

            float _timer = 0f;
            while (_timer < TimePerLogo)
            {
                // Time is normalized to 0–1, so FadeCurve must be authored over that range.
                _logos[currentLogo].alpha = FadeCurve.Evaluate(_timer / TimePerLogo);
                //Set to alpha value of curve.

                _logoTransform.localScale += Time.deltaTime * 0.025f * _multiplier * Vector3.one;

                _timer += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            _logos[currentLogo].alpha = 0f;
            _logoTransform.localScale = Vector3.zero;
            _logos[currentLogo].gameObject.SetActive(false);

            currentLogo++;
        }

        _doneWithLogos = true;
    }

    void Update()
    {
        if(SplashScreen.isFinished && !_hasBooted)
        {
            if (_doneWithLogos)
            {
                BootScript?.StartBoot();
                _hasBooted = true;
            }
        }
    }
}
