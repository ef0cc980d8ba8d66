/*
 * Keeps a TextMeshPro UI label translated by using its starting text as the lookup key. The text
 * is looked up again when the component is enabled, on every language reload and when Localize
 * sets a new key. A key with no entry leaves the current text unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class scrLocalizedText : MonoBehaviour
{
    private string _originalText = string.Empty;
    private TextMeshProUGUI _text;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
        _originalText = _text.text;
    }

    private void OnEnable()
    {
        LocalizationManager.OnLanguageReloaded.AddListener(OnLanguageReloaded);
        UpdateCurrentText();
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageReloaded.RemoveListener(OnLanguageReloaded);
    }

    void OnLanguageReloaded()
    {
        UpdateCurrentText();
    }

    void UpdateCurrentText()
    {
        string text = LocalizationManager.instance.GetLocalizedValueOrEmpty(_originalText);
        
        if (text == string.Empty)
        {
            return;
        }

        _text.text = text;
        _text.ForceMeshUpdate();
    }

    /// <summary>
    /// Replaces the key and applies it at once.
    /// </summary>
    public void Localize(string newKey)
    {
        _originalText = newKey;
        UpdateCurrentText();
    }
}
