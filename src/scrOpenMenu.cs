/*
 * Opens the assigned Target menu through MenuHelpers and logs the attempt.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class scrOpenMenu : MonoBehaviour {
    public Menu Target;

    public void Open() {
        Debug.Log($"Trying to open menu: {Target}");
        MenuHelpers.OpenMenu(Target);
    }
}
