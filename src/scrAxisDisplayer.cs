/*
 * Shows either the keyboard-and-mouse group or the controller group, by setting their alphas from
 * GameInput's active scheme, at enable and on every scheme change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class scrAxisDisplayer : MonoBehaviour {
    public CanvasGroup KeyboardMouse, Controller;
    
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
        // Any scheme other than "KeyboardMouse" shows the controller group.
        bool shouldShowMouse = activeScheme == "KeyboardMouse";
        KeyboardMouse.alpha = (shouldShowMouse ? 1 : 0);
        Controller.alpha = (shouldShowMouse ? 0 : 1);
    }
}
