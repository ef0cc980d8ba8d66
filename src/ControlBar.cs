/*
 * Shows one of two canvas groups by alpha based on the active input scheme, applying the current
 * scheme on enable and following scheme-change events while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class ControlBar : MonoBehaviour
{
    public CanvasGroup KeyboardMouseBar;
    public CanvasGroup ControllerBar;

    void OnEnable()
    {
        ForceUpdateVisibility(GameInput.ActiveScheme);
        GameInput.OnActiveSchemeChanged.AddListener(ForceUpdateVisibility);
    } 

    void OnDisable()
    {
        GameInput.OnActiveSchemeChanged.RemoveListener(ForceUpdateVisibility);
    } 

    void ForceUpdateVisibility(string activeScheme)
    {
        bool km = activeScheme == "KeyboardMouse";
        KeyboardMouseBar.alpha = km ? 1 : 0;
        ControllerBar.alpha = km ? 0 : 1;
    }
}
