/*
 * Connects the options screen's category buttons to their tab menus and guards leaving with a
 * confirmation popup. Awake builds wrap-around up/down navigation over the CustomButton children,
 * and a category click stacks its tab over the current menu, which is disabled rather than closed.
 * Back with unsaved changes asks OK or Cancel. OK applies and saves, and a changed resolution gets
 * a second, timed popup that restores the old one unless confirmed. Cancel reverts. OnClose
 * applies and saves as well.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.AddressableAssets;

public class OptionsMenu : Menu
{
    [Header("Menu buttons")]
    public CustomButton BackButton;

    [Header("Header")]
    public CustomButton GameplayButton;
    public OptionsTabMenu GameplayMenu;
    public CustomButton GraphicsButton;
    public OptionsTabMenu GraphicsMenu;
    public CustomButton SavegameButton;
    public OptionsTabMenu SavegameMenu;
    public CustomButton AudioButton;
    public OptionsTabMenu AudioMenu;
    public CustomButton KBMButton;
    public OptionsTabMenu KBMMenu;
    public CustomButton ControllerButton;
    public OptionsTabMenu ControllerMenu;
    public Scrollbar NavigationScrollbar;

    [Header("Popup menu")]
    public PopupMenu Popup;

    [Header("Animation")]
    public AnimationCurve OpenScaleCurve;
    public Image[] BackgroundImages;

    protected override void Awake()
    {
        base.Awake();

        // Disables the scrollbar interactable aspect
        // Helpful for multiple widths
        try
        {
            // Setting the disabled color to the normal color makes a non-interactable scrollbar
            // look unchanged. Any exception, such as from an unassigned scrollbar, is swallowed so
            // Awake continues.
            var scrollbarColors = NavigationScrollbar.colors;
            scrollbarColors.disabledColor = NavigationScrollbar.colors.normalColor;
            NavigationScrollbar.colors = scrollbarColors;
        }
        catch { }

        // Every active CustomButton below this object joins the cycle, not only the six category
        // buttons.
        List<CustomButton> _categoryButtons = GetComponentsInChildren<CustomButton>().ToList();

        System.Action<int> setConditionalNavigation = (int index) =>
        {
            var button = _categoryButtons.ElementAt(index);

            var navigation = new Navigation();
            navigation.mode = Navigation.Mode.Explicit;
            // With 6 buttons, index 0 goes up to 5 and index 5 goes down to 0.
            navigation.selectOnUp = _categoryButtons.ElementAt(index - 1 < 0 ? _categoryButtons.Count - 1 : index - 1);
            navigation.selectOnDown = _categoryButtons.ElementAt((index + 1) % _categoryButtons.Count);

            button.navigation = navigation;
        };

        for (int i = 0; i < _categoryButtons.Count; i++)
        {
            setConditionalNavigation(i);
        }

        if (BackButton != null)
        {
            BackButton.onClick.AddListener(OnBackButtonPressed);
        }

        GameplayButton.OnClickFinished.AddListener(() => { OnCategoryChanged(GameplayMenu); });
        AudioButton.OnClickFinished.AddListener(() => { OnCategoryChanged(AudioMenu); });
        SavegameButton.OnClickFinished.AddListener(() => { OnCategoryChanged(SavegameMenu); });
        GraphicsButton.OnClickFinished.AddListener(() => { OnCategoryChanged(GraphicsMenu); });
        KBMButton.OnClickFinished.AddListener(() => { OnCategoryChanged(KBMMenu); });
        ControllerButton.OnClickFinished.AddListener(() => { OnCategoryChanged(ControllerMenu); });
    }

    private void OnDestroy()
    {
        if (BackButton != null)
        {
            BackButton.onClick.RemoveListener(OnBackButtonPressed);
        }
    }

    public override void OnOpen(Menu previousMenu)
    {
        base.OnOpen(previousMenu);
    }

    public override void OnClose(Menu nextMenu)
    {
        base.OnClose(nextMenu);
        GameOptions.ApplyAllChanges();
        GameOptions.Save();
    }

    /// <summary>
    /// Reset clears the old callbacks and stops any running countdown. The popup is opened without
    /// being pushed, so the active menu on the stack stays the same.
    /// </summary>
    public void OpenPopup(string message, System.Action okAction, System.Action cancelAction, IEnumerator coroutine = null)
    {
        Popup.Reset();
        Popup.Text.text = message;
        Popup.OnOKButtonPressed = okAction;
        Popup.OnCancelButtonPressed = cancelAction;
        Popup.Coroutine = coroutine;

        MenuHelpers.OpenMenu(Popup);
    }

    /// <summary>
    /// With timer 11 the text shows 10 down to 0 over eleven one-second waits, then fires Cancel's
    /// onClick. It runs on the popup, so the popup's Reset stops it.
    /// </summary>
    private IEnumerator ResolutionCheck()
    {
        // The time delay
        int timer = 11;
        
        // Clearly the seconds count
        for (int i = 0; i < timer; i++)
        {
            Popup.Text.text = "Keep resolution? Resolution will be automatically be switched back in " + (timer - (i + 1)) +" second(s).";
            yield return new WaitForSeconds(1.0f);
        }
        
        // Invoke the cancel
        Popup.CancelButton.onClick.Invoke();
    }

    public void OnBackButtonPressed()
    {
        Debug.Log("Going back!");

        if (GameOptions.HasDirtyOption())
        {
            OpenPopup("Apply current settings?", () =>
            {
                // Just in case this options actually changed the resolution, apply it
                bool resolutionWasChangedByOptions = GameOptions.IsOptionDirty(GameOptions.ResolutionOptionName);
                // Both values are captured before ApplyAllChanges, so Cancel on the second popup
                // restores the resolution in effect before this apply.
                Option<System.ValueTuple<int, int>> resolutionOption = (Option<System.ValueTuple<int, int>>)GameOptions.GetOption(GameOptions.ResolutionOptionName);
                System.ValueTuple<int, int> previousResolution = resolutionOption.PreviousValue;

                // The options menu requires lazy apply.
                if (GameOptions.HasDirtyOption())
                {
                    GameOptions.ApplyAllChanges();
                    GameOptions.Save();
                }

                // No change to resolution, so we're done and we can close the menu
                if (!resolutionWasChangedByOptions)
                {
                    CloseAllSubmenus();
                    return;
                }

                // Give the player a chance to resolve things once the new resolution shoots in
                OpenPopup("Keep resolution?", () =>
                {
                    CloseAllSubmenus();
                }, () =>
                {
                    // Cancel, or the countdown, restores and applies the old resolution and leaves
                    // the options menu open.
                    resolutionOption.Value = previousResolution;
                    resolutionOption.ForceUpdate();
                    resolutionOption.Apply();
                }, ResolutionCheck());
            }, () =>
            {
                // On Cancel Back
                GameOptions.RevertAllChanges();
                // Changes are reverted before closing, so OnClose then applies and saves the
                // reverted values.
                CloseAllSubmenus();
            }, null);
        }
        else
        {
            CloseAllSubmenus();
        }
    }

    private void CloseAllSubmenus()
    {
        // Pops only the top of the stack and reopens the menu below it. The popup was never
        // pushed, so it is not the one popped.
        MenuHelpers.CloseActiveMenu();
    }

    /// <summary>
    /// Clicking the tab already on top only re-enables it.
    /// </summary>
    public void OnCategoryChanged(OptionsTabMenu newCategory)
    {
        // Close other containers
        MenuHelpers.SetActiveMenu(newCategory, true);
    }

    /// <summary>
    /// Scale runs over the first half of progress, and background fade over the second half. For
    /// example, progress 0.75 gives scaleProgress = 1 and fadeProgress = 0.5. Backgrounds peak at
    /// half alpha.
    /// </summary>
    public override void OpenCloseAnimation(float progress)
    {
        float scaleProgress = Mathf.Min(1, progress * 2);
        float scale = OpenScaleCurve.Evaluate(scaleProgress);

        float fadeProgress = Mathf.Max(0, progress - .5f) * 2;
        float fade = OpenScaleCurve.Evaluate(fadeProgress);

        rectTransform.localScale = Vector2.one * scale;

        for (int i = 0; i < BackgroundImages.Length; i++)
        {
            BackgroundImages[i].color = new Color(1, 1, 1, fade * .5f);
        }
    }
}
