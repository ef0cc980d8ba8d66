/*
 * Confirmation dialog whose OK and Cancel buttons first close the popup, then run the callback the
 * opener assigned, which defaults to a no-op. An assigned coroutine starts on open. Reset clears
 * both callbacks and the coroutine and stops running coroutines, so a reused popup carries nothing
 * over.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class PopupMenu : Menu
{
    public TextMeshProUGUI Text;
    public CustomButton OKButton;
    public CustomButton CancelButton;
    public System.Action OnOKButtonPressed = Empty;
    public System.Action OnCancelButtonPressed = Empty;
    public IEnumerator Coroutine;

    protected override void Awake()
    {
        base.Awake();

        OKButton.OnClickFinished.AddListener(() => { MenuHelpers.CloseMenu(this); OnOKButtonPressed?.Invoke(); });
        CancelButton.OnClickFinished.AddListener(() => { MenuHelpers.CloseMenu(this); OnCancelButtonPressed?.Invoke(); });
    }

    public override void OnOpen(Menu previousMenu)
    {
        base.OnOpen(previousMenu);

        if (Coroutine != null)
        {
            StartCoroutine(Coroutine);
        }
    }

    public override void OnClose(Menu nextMenu)
    {
        base.OnClose(nextMenu);
    }

    public void Reset()
    {
        OnOKButtonPressed = OnCancelButtonPressed = Empty;
        Coroutine = null;
        StopAllCoroutines();
    }

    public static System.Action Empty = () => { };
}
