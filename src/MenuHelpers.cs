/*
 * Holds one static stack of menus and a global mouse-input flag shared by every caller.
 * SetActiveMenu pushes a menu and either closes or disables the one below it. The Close methods
 * pop menus off the top and run each menu's close path. OpenMenu and CloseMenu change only the
 * menu's own state, never the stack, and CloseMenu locks the cursor once the stack is empty.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class MouseInputToggleEvent : UnityEvent<bool> { }

public class MenuHelpers
{
    public static bool IsMouseActive = false;
    public static UnityEvent OnButtonClick = new UnityEvent();
    public static MouseInputToggleEvent OnMouseInputToggled = new MouseInputToggleEvent();

    /// <summary>
    /// True unlocks the cursor and false locks it; listeners get the value after the lock state is
    /// already set.
    /// </summary>
    public static void SetMouseInputEnabled(bool _isMouseInputActive)
    {
        IsMouseActive = _isMouseInputActive;

        Cursor.lockState = _isMouseInputActive ? CursorLockMode.None : CursorLockMode.Locked;

        // Fire off an event here
        OnMouseInputToggled?.Invoke(_isMouseInputActive);
    }

    public static bool GetMouseInputEnabled()
    {
        return IsMouseActive;
    }

    public static Stack<Menu> Menus = new Stack<Menu>();

    /// <summary>
    /// A menu already on top is only re-enabled, not pushed twice. Otherwise the previous menu is
    /// either disabled or closed, stays on the stack under the new one, and is reopened when
    /// CloseActiveMenu pops the new one.
    /// </summary>
    public static void SetActiveMenu(Menu menu, bool disablePreviousMenu)
    {
        Menu previousMenu = GetActiveMenu();

        if (previousMenu == menu)
        {
            // Force enable the menu
            if (previousMenu.IsDisabled)
            {
                previousMenu.IsDisabled = false;
            }

            return;
        }

        // Open the new menu
        if (previousMenu != null)
        {
            if (!disablePreviousMenu)
            {
                CloseMenu(previousMenu);
            }
            else
            {
                previousMenu.IsDisabled = true;
            }
        }

        Menus.Push(menu);
        OpenMenu(menu, previousMenu);
    }

    public static void OpenMenu(Menu menu, Menu previousMenu = null)
    {
        if (menu == null)
        {
            return;
        }

        if (menu.IsDisabled)
        {
            menu.IsDisabled = false;
        }

        // Make sure we show our menu
        menu.CanvasGroup.alpha = 1;
        menu.CanvasGroup.interactable = true;
        menu.gameObject.SetActive(true);

        // Let the menu know that it's opening
        menu.OnOpen(previousMenu);
        // IsOpen becomes true only after OnOpen has run, so OnOpen still sees the menu as not
        // open.
        menu.IsOpen = true;
        menu.OnFocus(true);
    }

    /// <summary>
    /// Focus is always removed, but a CannotClose menu skips OnClose and keeps IsOpen. The count
    /// check sees the stack after any pop by the caller.
    /// </summary>
    public static void CloseMenu(Menu menu, Menu nextMenu = null)
    {
        if (menu == null)
        {
            return;
        }

        menu.OnFocus(false);

        if (!menu.CannotClose)
        {
            // Let the menu know that it's closing
            menu.OnClose(nextMenu);
            menu.IsOpen = false;
            menu.IsDisabled = true;
        }

        if (Menus.Count == 0)
        {
            SetMouseInputEnabled(false);
        }
    }

    public static int GetActiveMenuCount()
    {
        return Menus.Count;
    }

    /// <summary>
    /// Needs a non-empty stack, because Pop throws on an empty one. If nothing remains, OpenMenu
    /// gets null and returns at once.
    /// </summary>
    public static void CloseActiveMenu()
    {
        CloseMenu(Menus.Pop());
        OpenMenu(GetActiveMenu());
    }

    public static void CloseAllMenus()
    {
        while (Menus.Count > 0)
        {
            // hard disable the topmost element
            CloseMenu(Menus.Pop());
        }
    }

    /// <summary>
    /// targetMenu stays open on the stack; if it isn't on the stack, every menu is closed.
    /// </summary>
    public static void CloseAllMenusUntil(Menu targetMenu)
    {
        while (Menus.Count > 0)
        {
            // The menu that we're in has been reached, so stop closing menus
            if (Menus.Peek() == targetMenu)
            {
                break;
            }

            // hard disable the topmost element
            CloseMenu(Menus.Pop());
        }
    }

    /// <summary>
    /// Counting starts at targetMenu and stops when it equals parent. For example, parent 1 keeps
    /// targetMenu open, 2 closes it too, and 3 also closes the menu below it.
    /// </summary>
    public static void CloseAllMenusUntil(Menu targetMenu, int parent)
    {
        int reached = 0;

        while (Menus.Count > 0)
        {
            // The menu that we're in has been reached, so stop closing menus
            if (Menus.Peek() == targetMenu || reached > 0)
            {
                reached++;
            }

            if (reached == parent)
            {
                break;
            }

            // hard disable the topmost element
            CloseMenu(Menus.Pop());
        }

        // Locks the cursor directly, so IsMouseActive is not changed and OnMouseInputToggled does
        // not fire.
        Cursor.lockState = CursorLockMode.Locked;
    }

    public static Menu GetActiveMenu()
    {
        if (Menus.Count == 0)
        {
            return null;
        }

        return Menus.Peek();
    }

    public static bool IsInMenu()
    {
        return Menus.Count > 0;
    }

    public static void SetActiveSelection(Selectable selectable)
    {
        // Forcefully select a button
        if (selectable == null)
        {
            return;
        }

        selectable.Select();
        selectable.OnSelect(null);
    }
}
