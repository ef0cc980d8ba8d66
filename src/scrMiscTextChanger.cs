/*
 * Sets a TextMeshPro component's text from a localization key in Start and whenever UpdateText is
 * called; isUI chooses the UI or the world-space component.
 */
using TMPro;
using UnityEngine;

public class scrMiscTextChanger : MonoBehaviour
{
    public bool isUI = true;
    public string key;
    // Start is called before the first frame update
    void Start()
    {
        if (this.isUI) {
            // An unknown key shows the manager's placeholder string instead of leaving the text as
            // it was.
            this.GetComponent<TextMeshProUGUI>().text = LocalizationManager.instance.GetLocalizedValue(this.key);
        }
        else
        {
            this.GetComponent<TextMeshPro>().text = LocalizationManager.instance.GetLocalizedValue(this.key);
        }
    }

    public void UpdateText()
    {
        if (this.isUI)
        {
            this.GetComponent<TextMeshProUGUI>().text = LocalizationManager.instance.GetLocalizedValue(this.key);
        }
        else
        {
            this.GetComponent<TextMeshPro>().text = LocalizationManager.instance.GetLocalizedValue(this.key);
        }
    }

}
