using UnityEngine;

/// <summary>
/// Shows and hides a UI element with a timed fade. The timer runs from 0 (hidden) to 1 (shown)
/// and is written to the CanvasGroup's alpha when the element has one.
/// </summary>
public class scrUIhider : MonoBehaviour
{
    public bool visible;

    /// <summary>
    /// At 4 a fade takes a quarter of a second.
    /// </summary>
    public float fadeSpeed = 4f;

    public float timer;

    /// <summary>
    /// Seconds left of a Show; the element hides when it runs out.
    /// </summary>
    private float showTimer;

    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        SetAlpha();
    }

    void Update()
    {
        if (showTimer > 0)
        {
            showTimer -= Time.deltaTime;
            if (showTimer <= 0)
            {
                visible = false;
            }
        }

        timer = Mathf.MoveTowards(timer, visible ? 1 : 0, Time.deltaTime * fadeSpeed);
        SetAlpha();
    }

    /// <summary>
    /// Shows the element for the given seconds, then fades it out again.
    /// </summary>
    public void Show(float seconds)
    {
        visible = true;
        showTimer = seconds;
    }

    /// <summary>
    /// Shows or hides at once, without the fade.
    /// </summary>
    public void QuickSet(bool value)
    {
        visible = value;
        showTimer = 0;
        timer = value ? 1 : 0;
        SetAlpha();
    }

    void SetAlpha()
    {
        if (canvasGroup != null)
        {
            canvasGroup.alpha = timer;
        }
    }
}
