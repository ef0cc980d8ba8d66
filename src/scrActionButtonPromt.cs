/*
 * Shows an on-screen action prompt that fades and slides in when Show or ShowButton is called,
 * then fades and slides back to an offset position once its timer runs out. Show sets the text
 * from a localization key and restarts a timer of one that Update drains at two per second, so a
 * prompt stays about half a second unless it is shown again. The last enabled instance is stored
 * in the static field.
 */
using Febucci.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class scrActionButtonPromt : MonoBehaviour
{
    public static scrActionButtonPromt instance;

    public Image image;
    public TextMeshProUGUI textMesh;
    private float showTimer;
    private float alpha;
    private RectTransform _rectTransform;

    private Vector2 homePos;

    public Vector3 positionOffset = new Vector3(0, -64, 0);

    private bool newAction = true;

    private CanvasGroup[] faders;

    // OnEnable is called each time the prompt is enabled
    void OnEnable()
    {
        faders = GetComponentsInChildren<CanvasGroup>();
        instance = this;
        _rectTransform = GetComponent<RectTransform>();
        // The anchored position at enable time is the resting spot the prompt slides back to.
        homePos = _rectTransform.anchoredPosition;
        uiButton.SetAction("Action");
    }

    public scrBlankButton uiButton;
    private bool isFadingIn;
    // Update is called once per frame
    void Update()
    {
       float alphaMult = 1;
       // Prompts marked as not new are drawn at half opacity.
       if(!newAction)
            alphaMult = 0.5f;

        Vector2 offsetPos = homePos + positionOffset.y * Vector2.up;

        if(isFadingIn)
        {
            alpha += Time.deltaTime * 12;
            _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, homePos, 0.5f);

            for(int i = 0; i < faders.Length; i++)
                faders[i].alpha = alpha * alphaMult;
        }        
        else
        {
            alpha -= Time.deltaTime * 12;
            _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, offsetPos, 0.5f);

            for(int i = 0; i < faders.Length; i++)
                faders[i].alpha = alpha * alphaMult;

            // While hidden, the button label goes back to "Action" on every frame, so a custom
            // button from ShowButton lasts only while the prompt is shown.
            uiButton.SetAction("Action");
        }

        alpha = Mathf.Clamp(alpha, 0, 1);

        showTimer -= 2f * Time.deltaTime;
        showTimer = Mathf.Max(showTimer, 0);

        if(showTimer == 0)
        {
            isFadingIn = false;
        }
    }

    public void Show(string key, bool isNewAction)
    {
        textMesh.text = LocalizationManager.instance.GetLocalizedValue(key);
        newAction = isNewAction;
        showTimer = 1;
        isFadingIn = true;
    }

    public void ShowButton(string key, bool isNewAction, string button)
    {
        uiButton.SetAction(button);
        textMesh.text = LocalizationManager.instance.GetLocalizedValue(key);
        newAction = isNewAction;
        showTimer = 1;
        isFadingIn = true;
    }
}
