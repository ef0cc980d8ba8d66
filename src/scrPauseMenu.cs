/*
 * Hides every child Menu at Awake, plays a click sound with varied pitch on each MenuHelpers
 * button click, and handles the Pause input. Pause in game input opens MainMenu only when no menu
 * is active, and Pause in menu input closes the active menu.
 */
using UnityEngine;

public class scrPauseMenu : MonoBehaviour {
    /// <summary>
    /// Static, so any code can stop Pause from opening or closing menus.
    /// </summary>
    public static bool CanOpen = true;

    public AudioSource ButtonClickSfx;

    private void Awake() {
        Menu[] list = GetComponentsInChildren<Menu>();
        foreach(Menu menu in list) {
            menu.IsDisabled = true;
            menu.gameObject.SetActive(false);
        }
    }

    private void OnEnable() {
        MenuHelpers.OnButtonClick.AddListener(OnButtonClick);
    }

    private void OnDisable() {
        MenuHelpers.OnButtonClick.RemoveListener(OnButtonClick);
    }

    private void OnButtonClick() {
        // Stopping first restarts the sound on rapid clicks, each time with a new pitch between
        // 1.8 and 2.2.
        ButtonClickSfx.Stop();
        ButtonClickSfx.pitch = Random.Range(1.8f, 2.2f);
        ButtonClickSfx.Play();
    }

    private void Update() {
        if (!CanOpen)
            return;

        if (GameInput.GetButtonDown("Pause", GameInputFilter.GAME))
        {
            if (MenuHelpers.GetActiveMenu() == null)
                MenuHelpers.SetActiveMenu(MainMenu.Instance, false);
        } 
        else if (GameInput.GetButtonDown("Pause", GameInputFilter.MENU)) 
        {
            MenuHelpers.CloseActiveMenu();
        }
    }
}
