/*
 * Confirmation popup for erasing the save. OK closes every menu and erases the save behind a
 * screen transition, while Cancel closes only this popup. OpenCloseAnimation spends the first half
 * of progress scaling the first child through OpenScaleCurve and the second half fading the
 * CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using KinematicCharacterController.Core;

public class SavegameDeleterPopupMenu : Menu {
    public CustomButton OKButton, CancelButton;
    public AnimationCurve OpenScaleCurve;

    private RectTransform _childTransform;
    protected override void Awake() {
        base.Awake();

        OKButton.OnClickFinished.AddListener(() => {
            MenuHelpers.CloseAllMenus();
            // Started after CloseAllMenus, so the transition begins once the menus are closed.
            StartCoroutine(WaitForTransition());
        });
        
        CancelButton.OnClickFinished.AddListener(() => {
            MenuHelpers.CloseMenu(this);
        });

        _childTransform = transform.GetChild(0)?.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Waits until the transition reports obscured, then clears the save and calls UseTrain, so the
    /// erase happens behind the covered screen.
    /// </summary>
    private IEnumerator WaitForTransition() {
        scrTransitionManager.instance.SwitchState(scrTransitionManager.States.obscuring);
        while (scrTransitionManager.instance.state != scrTransitionManager.States.obscured)
            yield return null;

        scrGameSaveManager.instance.ClearSaveData();
        scrTrainManager.instance.UseTrain(20, false);
    }

    public override void OpenCloseAnimation(float progress) {
        // Example: progress 0.25 gives scaleProgress 0.5; from 0.5 onward the scale stays at the
        // curve's value at 1.
        float scaleProgress = Mathf.Min(1, progress * 2);
        float scale = OpenScaleCurve.Evaluate(scaleProgress);
        
        // Example: progress 0.75 gives fadeProgress 0.5. Any progress at or below 0.5 gives 0, so
        // alpha is the curve's value at 0 during the scale half.
        float fadeProgress = Mathf.Max(0, progress - 0.5f) * 2;
        float fade = OpenScaleCurve.Evaluate(fadeProgress);

        CanvasGroup.alpha = fade;

        if (_childTransform != null)
            _childTransform.localScale = Vector2.one * scale;
    }
}
