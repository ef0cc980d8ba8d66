/*
 * The main menu screen. Its buttons' post-animation events start the game, open options or quit.
 * Its backgrounds and help bar are shown only while it is open, and OpenCloseAnimation scales the
 * menu and fades them by the animation's progress.
 */
using UnityEngine;

public class MainMenu : Menu
{
    public static MainMenu Instance;

    // Global
    public Menu OptionsMenu;

    public CanvasGroup Helpbar;
    public UnityEngine.UI.Image[] Background;
    float[] AnimationTargetMaxAlpha;

    // Menu items
    [Header("Menu buttons")]
    public CustomButton NewGameButton;
    public CustomButton OptionsButton;
    public CustomButton ExitButton;

    protected override void Awake()
    {
        // The instance whose Awake runs last holds the static slot.
        Instance = this;

        // These are attached to OnClickFinished, so each action runs after the button's press
        // animation. Unassigned buttons are skipped.
        NewGameButton?.OnClickFinished.AddListener(OnNewGameButtonPressed);
        OptionsButton?.OnClickFinished.AddListener(OnOptionsButtonPressed);
        ExitButton?.OnClickFinished.AddListener(OnExitButtonPressed);

        // Records each background's alpha from the editor, which OpenCloseAnimation later uses as
        // that background's full opacity.
        AnimationTargetMaxAlpha = new float[Background.Length];
        for (int i = 0; i < Background.Length; i++)
        {
            AnimationTargetMaxAlpha[i] = Background[i].color.a;
        }
        base.Awake();
    }

    Vector2 previousPos;

    protected override void OnEnable()
    {
        base.OnEnable();
        previousPos = rectTransform.anchoredPosition;
    }

    private void OnDestroy()
    {
        NewGameButton?.onClick.RemoveListener(OnNewGameButtonPressed);
        OptionsButton?.onClick.RemoveListener(OnOptionsButtonPressed);
        ExitButton?.onClick.RemoveListener(OnExitButtonPressed);
    }

    public void OnNewGameButtonPressed()
    {
        MenuHelpers.CloseAllMenus();
    }

    public void OnOptionsButtonPressed()
    {
        MenuHelpers.SetActiveMenu(OptionsMenu, true);
        Default = OptionsButton;
    }

    public override void OnOpen(Menu previousMenu)
    {
        base.OnOpen(previousMenu);
        foreach (var bg in Background)
        {
            bg.gameObject.SetActive(true);
        }
        Helpbar.gameObject.SetActive(true);
    }

    public override void OnClose(Menu nextMenu)
    {
        base.OnClose(nextMenu);
        foreach (var bg in Background)
        {
            bg.gameObject.SetActive(false);
        }
        Helpbar.gameObject.SetActive(false);
    }

    public override void OnFocus(bool isFocus)
    {
        base.OnFocus(isFocus);
    }

    public void OnExitButtonPressed()
    {
        // Write "settings"
        var opt = (Option<System.ValueTuple<int, int>>)GameOptions.GetOption(GameOptions.ResolutionOptionName);
        GameOptions.WriteResolutionToPlayerPrefs(opt.Value.Item1, opt.Value.Item2);

        Application.Quit();
    }

    public override void OpenCloseAnimation(float progress)
    {
        // Scale eases with smoothstep while alphas follow progress linearly. At progress 0.25,
        // scale is 0.156 and every alpha is a quarter of its target.
        var curve = Mathf.SmoothStep(0, 1, progress);
        rectTransform.localScale = Vector2.one * curve;

        for (int i = 0; i < Background.Length; i++)
        {
            // RGB is set to white and only alpha comes from the recorded target.
            Background[i].color = new Color(1, 1, 1, AnimationTargetMaxAlpha[i] * progress);
        }

        Helpbar.alpha = progress;
    }
}
