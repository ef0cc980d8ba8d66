/*
 * Draws a software cursor on a canvas, fading it in while the system cursor is unlocked and out
 * while it is locked. The Visible setter restarts the fade coroutine on each change, and Update
 * moves the image to the mouse position mapped into canvas space.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class scrCursor : MonoBehaviour
{
    private Image _image;
    private Canvas _canvas;
    private bool _visible;
    private Coroutine _fade;

    public bool Visible
    {
        set
        {
            // Same-value writes do nothing, so Update's per-frame assignment only starts a fade on
            // an actual change. Stopping the running fade first keeps two coroutines from fighting
            // over alpha.
            if (_visible == value)
            {
                return;
            }

            _visible = value;
            if (_fade != null)
            {
                StopCoroutine(_fade);
                _fade = null;
            }

            _fade = StartCoroutine(Fade(!_visible));
        }
    }

    private void Awake()
    {
        _image = GetComponent<Image>();
        // Starts transparent, and since _visible starts false, an unlocked cursor fades in from
        // zero at startup.
        _image.color = new Color(1, 1, 1, 0);
        _canvas = GetComponentInParent<Canvas>();
        Visible = Cursor.lockState != CursorLockMode.Locked;
    }

    // Update is called once per frame
    void Update()
    {
        Visible = Cursor.lockState != CursorLockMode.Locked;
        // The pointer only follows the mouse while shown, so it stays put during a fade-out, and
        // without a mouse.
        if (_visible && Mouse.current != null)
        {
            // Screen point becomes a canvas-local point, then a world position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvas.transform as RectTransform, Mouse.current.position.ReadValue(), _canvas.worldCamera, out var anchoredPosition);
            transform.position = _canvas.transform.TransformPoint(anchoredPosition);
        }
    }
    
    /// <summary>
    /// Alpha is timer/length, flipped when reverse; at the default 0.125 s with 0.05 s elapsed,
    /// fading in gives 0.4 and fading out 0.6.
    /// </summary>
    private IEnumerator Fade(bool reverse, float animationLength = 0.125f)
    {
        var timer = 0.0f;
        var fadePercentage = 0.0f;
        while (timer < animationLength)
        {
            fadePercentage = timer / animationLength;
            if (reverse)
            {
                fadePercentage = 1 - fadePercentage;
            }

            _image.color = new Color(1, 1, 1, fadePercentage);
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The loop exits before reaching the end value, so alpha snaps to exactly 0 or 1.
        _image.color = new Color(1, 1, 1, reverse ? 0 : 1);
        _fade = null;
    }
}
