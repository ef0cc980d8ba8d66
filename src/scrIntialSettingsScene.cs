/*
 * Opens a menu and sends the train to nextLevel when the menu closes. If none is assigned it looks
 * for a MainMenu, inactive ones included, and if there is still none it sends the train at once.
 */
using KinematicCharacterController.Core;
using UnityEngine;

public class scrIntialSettingsScene : MonoBehaviour
{
    public int nextLevel = 20;
    public Menu menu;
    public scrTrainManager train;
    void Start()
    {
        if (menu == null){
            menu  = FindObjectOfType<MainMenu>(true);
        }
        if (menu == null) {
            OnMenuClosed();
            return;
        }
        MenuHelpers.SetActiveMenu(menu, true);
        menu?.OnMenuClosed.AddListener(OnMenuClosed);
    }

    void OnMenuClosed()
    {
        scrTrainManager.instance.UseTrain(nextLevel, true);
    }
}
