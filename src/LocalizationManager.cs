/*
 * Loads key-to-text pairs for the current language from two JSON text assets per language and
 * answers lookups by key. Awake sets the static instance, sets the Language option once per run
 * from the Steam client language when Steam is initialized, subscribes to language changes and
 * loads text. ChangeLanguage rebuilds the dictionary from the location asset and then the general
 * asset, and then raises OnLanguageReloaded so text components refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using Steamworks;

public class LocalizationManager : MonoBehaviour
{

    public static LocalizationManager instance;

    /// <summary>
    /// Indexes both asset lists and is set from the integer value of the Language enum, so each
    /// list's order must follow that enum.
    /// </summary>
    public static int languageIndex = 0; // english

    private Dictionary<string, string> localizedText;
    private bool isReady = false;
    private string missingTextString = "!!What's my line?!!";


    public static UnityEvent OnLanguageReloaded = new UnityEvent();

    public List<TextAsset> locationTextAsset;
    public List<TextAsset> generalTextAsset;

    [Header("unused")]
    public string fileNameLocation;
    public string fileNameGeneral;
    public string languageAddon;

    /// <summary>
    /// Static, so the Steam language is applied once per run even when a later scene's manager runs
    /// Awake.
    /// </summary>
    public static bool _hasReadSteamLanguage = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A duplicate is destroyed but Awake still runs to the end, so it also registers a
            // listener, which OnDestroy removes, and loads text.
            Destroy(gameObject);
        }

        if (SteamManager.Initialized && !_hasReadSteamLanguage)
        {
            _hasReadSteamLanguage = true;
            try
            {
                string lang = SteamApps.GetCurrentGameLanguage();
                // The Language option must be an IntOption, or this cast throws.
                IntOption option = (IntOption)GameOptions.GetOption("Language");


                Debug.Log("Here Comes Niko :: Steams game language is: " + lang + "!");
                // Only these two strings change the option; any other Steam language leaves its
                // current value in place before Apply.
                if (lang == "english")
                {
                    option.Default = (int)Language.English;
                    option.Value = (int)Language.English;
                }
                else if (lang == "japanese")
                {
                    option.Default = (int)Language.Japanese;
                    option.Value = (int)Language.Japanese;
                }

                option.Apply();
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // The listener is on a static event, so OnDestroy removes it again.
        GameOptions.OnLanguageChanged.AddListener(OnLanguageChanged);
        ChangeLanguage((int)GameOptions.Language);
    }

    void OnDestroy()
    {
        GameOptions.OnLanguageChanged.RemoveListener(OnLanguageChanged);
    }

    void OnLanguageChanged(Language language)
    {
        ChangeLanguage((int)language);
    }

    public void LoadLocalizedText(string TextData)
    {

        // if something is loaded, continue
        if (TextData != null)
        {
            // extract to dictionary
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(TextData);

            // The first occurrence wins: a key already added from this asset, or from the asset
            // loaded before it since the last reset, is skipped, so a key in both assets keeps its
            // location value and Add never throws on a duplicate.
            for (int i = 0; i < loadedData.items.Length; i++)
            {
                if (!localizedText.ContainsKey(loadedData.items[i].key))
                {
                    localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
                }

            }

            Debug.Log("Localization Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            Debug.Log("Cannot find translation text ");
        }

        // Set even when no text was given, so ready means a load was attempted, not that entries
        // exist.
        isReady = true;
    }

    public string GetLocalizedValue(string key)
    {
        // A missing key returns a visible placeholder; GetLocalizedValueOrEmpty returns an empty
        // string instead.
        string result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    public string GetLocalizedValueOrEmpty(string key)
    {
        if (localizedText.ContainsKey(key))
        {
            return localizedText[key];
        }

        return string.Empty;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

    public void ChangeLanguage(int newLanguageIndex)
    {
        LocalizationManager.languageIndex = newLanguageIndex;

        // A fresh dictionary drops the previous language's entries before the two loads.
        localizedText = new Dictionary<string, string>();

        // languageIndex must be a valid index in both asset lists, or the list indexer throws.
        LoadLocalizedText(this.locationTextAsset[languageIndex].ToString());
        LoadLocalizedText(this.generalTextAsset[languageIndex].ToString());

        OnLanguageReloaded.Invoke();
    }

}
