/*
 * Defines JSON-serialisable resolution and integer options, a container of options keyed by name,
 * and the static GameOptions registry. On first use, GameOptions builds every graphics, audio and
 * gameplay option. Each option's callback pushes its value into Unity settings or into static
 * properties that raise events. The registry then reads Settings.json over those defaults. Callers
 * change option values, then call ApplyAllChanges or RevertAllChanges, and Save writes every
 * option back to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using Zenvoto;
using UnityEngine.Audio;

/// <summary>
/// Stored in JSON as a two-element array [width, height], for example [1920,1080].
/// </summary>
public class ResolutionOption : Option<(int, int)>
{
    public ResolutionOption((int, int) value, UnityAction<(int, int)> callback = null, Func<(int, int), string> formatFn = null) : base (value, callback, formatFn) { }

    public override SimpleJSON.JSONNode Serialize()
    {
        var array = new SimpleJSON.JSONArray();
        array.Add(Value.Item1);
        array.Add(Value.Item2);
        return array;
    }

    public override void Deserialize(SimpleJSON.JSONNode value)
    {
        // Input that is not an array, or has fewer than two elements, leaves the value unchanged;
        // elements beyond the second are ignored.
        if (!value.IsArray)
        {
            return;
        }
        var array = value.AsArray;
        if (array.Count < 2)
        {
            return;
        }
        // SimpleJSON's implicit conversions turn each node into an int. Assigning through Value
        // runs the allowed-values modifier, so a size the display does not list is dropped and the
        // old value is kept.
        Value = (array[0], array[1]);
    }
}

/// <summary>
/// Stored as a plain JSON number. Deserialize assigns through Value, so the option's modifier
/// clamps the number or rejects it.
/// </summary>
public class IntOption : Option<int>
{
    public IntOption(int value, UnityAction<int> callback = null, Func<int, string> formatFn = null) : base(value, callback, formatFn) { }

    public override SimpleJSON.JSONNode Serialize()
    {
        return Value;
    }

    public override void Deserialize(SimpleJSON.JSONNode value)
    {
        Value = value;
    }
}

/// <summary>
/// Add keeps the first option registered under a name and ignores any later one, and it sets the
/// option's name before storing it.
/// </summary>
public class OptionsData
{
    public Dictionary<string, IOption> Options;

    public OptionsData()
    {
        Options = new Dictionary<string, IOption>();
    }

    public void Add(string name, IOption option)
    {
        if (Options.ContainsKey(name))
        {
            return;
        }
        option.SetName(name);
        Options.Add(name, option);
    }
}

public static class GameOptions
{
    /// <summary>
    /// Runs once, on the first access to any static member. Options and their defaults exist before
    /// Load reads the file.
    /// </summary>
    static GameOptions()
    {
        Initialize();
        Load();
    }

    private static void Initialize()
    {
        Resolution[] resolutions = Screen.resolutions;
        Resolution resMost = resolutions.Last();

        OptionsData = new();

        // Example: (1920, 1080) is shown as "1920x1080".
        System.Func<(int, int), string> resFormatFunc = (value) => { return $"{value.Item1}x{value.Item2}"; };
        ResolutionOption resolutionOption = new((Screen.currentResolution.width, Screen.currentResolution.height),
            (value) => 
            {
                // Writes the PlayerPrefs keys on every call, even when the size is already
                // current; only the SetResolution call is skipped in that case.
                WriteResolutionToPlayerPrefs(value.Item1, value.Item2);

                if (Screen.currentResolution.width == value.Item1 && Screen.currentResolution.height == value.Item2)
                {
                    return;
                }

                Screen.SetResolution(value.Item1, value.Item2, Screen.fullScreenMode);
            }, resFormatFunc);

        // Screen.resolutions can list the same size once for each refresh rate. This loop keeps
        // the first occurrence of each width and height, in order.
        var resolutionList = new List<(int width, int height)>();
        for (int i = 0; i < resolutions.Length; i++)
        {
            var res = (resolutions[i].width, resolutions[i].height);

            if (resolutionList.Contains(res))
            {
                continue;
            }

            resolutionList.Add(res);
        }
        resolutionOption.Modifier = new AllowedValuesModifier<(int, int)>(resolutionList.ToList());

        GraphicsOptions.Add(ResolutionOptionName);
        OptionsData.Options.Add(ResolutionOptionName, resolutionOption);

        // Stored as the int of a FullScreenMode. The callback touches Screen only when the mode
        // differs, and the formatter returns localisation keys, falling back to the enum name for
        // other modes.
        IntOption fullScreenOption = new((int)FullScreenMode.FullScreenWindow, (fullscreen) =>
        {
            FullScreenMode mode = (FullScreenMode)fullscreen;

            if (Screen.fullScreenMode == mode)
            {
                return;
            }

            Screen.fullScreenMode = mode;
        }, (value) =>
        {
            switch ((FullScreenMode)value)
            {
                case FullScreenMode.ExclusiveFullScreen:
                    return "option_fullscreen";
                case FullScreenMode.FullScreenWindow:
                    return "option_fullscreen_windowed";
                case FullScreenMode.MaximizedWindow:
                    return "option_maximized_window";
                case FullScreenMode.Windowed:
                    return "option_windowed";
                default:
                    return $"{(FullScreenMode)value}";
            }
        });
        // MaximizedWindow is not in the list, so Verify never stores it even though the formatter
        // has a case for it.
        fullScreenOption.Modifier = new AllowedValuesModifier<int>(new() { (int)FullScreenMode.ExclusiveFullScreen, (int)FullScreenMode.FullScreenWindow, (int)FullScreenMode.Windowed });

        GraphicsOptions.Add("FullscreenMode");
        OptionsData.Options.Add("FullscreenMode", fullScreenOption);

        // The value 1 or 0 is written straight to QualitySettings.vSyncCount.
        IntOption vSyncOption = new(1, (vsync) =>
        {
            QualitySettings.vSyncCount = vsync;
        }, (value) =>
        {
            return value == 1 ? "option_on" : "option_off";
        });
        vSyncOption.Modifier = new AllowedValuesModifier<int>(new() { 0, 1 });

        GraphicsOptions.Add("VSync");
        OptionsData.Options.Add("VSync", vSyncOption);

        // The callback updates MaxFrameRate and raises OnMaxFrameRateChanged only when the number
        // differs. Values are clamped to 60–200, so 250 becomes 200.
        IntOption frameRateOption = new(120, (framerate) =>
        {
            if (MaxFrameRate != framerate)
            {

                MaxFrameRate = framerate;
                OnMaxFrameRateChanged?.Invoke(framerate);
            }
        }, (value) =>
        {
            return value.ToString();
        });
        frameRateOption.Modifier = new MinMaxModifier<int>((60, 200));

        GraphicsOptions.Add("MaxFramerate");
        OptionsData.Options.Add("MaxFramerate", frameRateOption);
        
        // The starting value is the post-processing stack's current setting. Values 0–3 are cast
        // to AntiAliasingType, and the formatter returns an empty string for any value it has no
        // key for.
        IntOption AAOption = new((int)ZenvotoPostProcessingStack.AntiAliasing, (value) =>
        {
            ZenvotoPostProcessingStack.AntiAliasing = (AntiAliasingType)value;
        },
        (value) =>
        {
            switch ((AntiAliasingType)value)
            {
                case AntiAliasingType.SMAAHigh:
                    return "option_high";
                case AntiAliasingType.SMAAMedium:
                    return "option_medium";
                case AntiAliasingType.SMAALow:
                    return "option_low";
                case AntiAliasingType.None:
                    return "option_off";
                default:
                    return String.Empty;
            }
        });
        AAOption.Modifier = new AllowedValuesModifier<int>(new() { 0, 1, 2, 3 });

        GraphicsOptions.Add("AntiAliasing");
        OptionsData.Options.Add("AntiAliasing", AAOption);

        // Values 0–3 are cast to Unity's ShadowResolution enum, which runs from Low at 0 to
        // VeryHigh at 3.
        IntOption ShadowResOption = new((int)QualitySettings.shadowResolution, (value) =>
        {
            QualitySettings.shadowResolution = (ShadowResolution)value;
        },
        (value) =>
        {
            switch ((ShadowResolution)value)
            {
                case ShadowResolution.VeryHigh:
                    return "option_very_high";
                case ShadowResolution.High:
                    return "option_high";
                case ShadowResolution.Medium:
                    return "option_medium";
                case ShadowResolution.Low:
                    return "option_low";
                default:
                    return String.Empty;
            }
        });
        ShadowResOption.Modifier = new AllowedValuesModifier<int>(new() { 0, 1, 2, 3 });

        GraphicsOptions.Add("ShadowResolution");
        OptionsData.Options.Add("ShadowResolution", ShadowResOption);

        // Writes QualitySettings.globalTextureMipmapLimit, where -1 is labelled very high and 3
        // very low.
        IntOption TextureOption = new(QualitySettings.globalTextureMipmapLimit, (value) =>
        {
            QualitySettings.globalTextureMipmapLimit = value;
        },
        (value) =>
        {
            switch (value)
            {
                case -1:
                    return "option_very_high";
                case 0:
                    return "option_high";
                case 1:
                    return "option_medium";
                case 2:
                    return "option_low";
                case 3:
                    return "option_very_low";
                default:
                    return String.Empty;
            }
        });
        var textureValues = new List<int>() { -1, 0, 1, 2, 3 };
        // After the reversal the list is 3, 2, 1, 0, -1, so Increment moves from 0 to -1, which is
        // toward the higher-quality label.
        textureValues.Reverse();
        TextureOption.Modifier = new AllowedValuesModifier<int>(textureValues);

        GraphicsOptions.Add("TextureQuality");
        OptionsData.Options.Add("TextureQuality", TextureOption);

        // The option keeps values from 0.5 to 2, and the callback writes the value plus 0.5 to
        // QualitySettings.lodBias. Example: an option value of 1.0 sets lodBias to 1.5.
        DecimalOption LODOption = new(QualitySettings.lodBias, (value) =>
        {
            QualitySettings.lodBias = value + 0.5f;
        },
        (value) =>
        {
            return value.ToString("N2");
        });
        LODOption.Modifier = new MinMaxModifier<float>((0.5f, 2f));

        GraphicsOptions.Add("LevelOfDetail");
        OptionsData.Options.Add("LevelOfDetail", LODOption);

        IntOption SoftParticlesOption = new(QualitySettings.softParticles ? 1 : 0, (value) =>
        {
            QualitySettings.softParticles = value == 1;
        },
        (value) =>
        {
            return value == 1 ? "option_on" : "option_off";
        });
        SoftParticlesOption.Modifier = new AllowedValuesModifier<int>(new() { 0, 1 });

        GraphicsOptions.Add("SoftParticles");
        OptionsData.Options.Add("SoftParticles", SoftParticlesOption);

        // Example: 0.75 is shown as "75%".
        Func<float, string> volumeFormat = (value) =>
        {
            return Mathf.Round(value * 100).ToString() + "%";
        };

        // Master volume starts at 0.5 while the other volumes start at 1. Every volume is clamped
        // to 0–1, and each callback sets a static property whose setter raises its event.
        DecimalOption masterOption = new(0.5f, (value) =>
        {
            MasterVolume = value;
        }, volumeFormat);
        masterOption.Modifier = new MinMaxModifier<float>((0f, 1f));

        AudioOptions.Add("MasterVolume");
        OptionsData.Options.Add("MasterVolume", masterOption);

        DecimalOption musicOption = new(1f, (value) =>
        {
            MusicVolume = value;
        }, volumeFormat);
        musicOption.Modifier = new MinMaxModifier<float>((0f, 1f));

        AudioOptions.Add("MusicVolume");
        OptionsData.Options.Add("MusicVolume", musicOption);

        DecimalOption SFXOption = new(1f, (value) =>
        {
            SFXVolume = value;
        }, volumeFormat);
        SFXOption.Modifier = new MinMaxModifier<float>((0f, 1f));

        AudioOptions.Add("SFXVolume");
        OptionsData.Options.Add("SFXVolume", SFXOption);

        DecimalOption envOption = new(1f, (value) =>
        {
            EnvVolume = value;
        }, volumeFormat);
        envOption.Modifier = new MinMaxModifier<float>((0f, 1f));

        AudioOptions.Add("EnvVolume");
        OptionsData.Options.Add("EnvVolume", envOption);

        // Stored as the int of the Language enum; only English and Japanese are allowed.
        IntOption LanguageOption = new((int)Language.English, (language) =>
        {
            Language = (Language)language;
        },
        (value) =>
        {
            return value switch
            {
                (int)Language.English => "gameplay_language_en",
                (int)Language.Japanese => "gameplay_language_jp",
                _ => ""
            };
        });
        LanguageOption.Modifier = new AllowedValuesModifier<int>(new() { (int)Language.English, (int)Language.Japanese });

        GameplayOptions.Add("Language");
        OptionsData.Options.Add("Language", LanguageOption);

        // Clamped to 50–90 with a default of 70; the callback assigns the int to the float
        // CameraFOV property.
        IntOption cameraFovOption = new(70, (fov) =>
        {
            CameraFOV = fov;
        },
        (value) =>
        {
            return value.ToString();
        });
        cameraFovOption.Modifier = new MinMaxModifier<int>((50, 90));

        GameplayOptions.Add("CameraFov");
        OptionsData.Options.Add("CameraFov", cameraFovOption);

        // Clamped to 0.1–2 with a default of 1.
        DecimalOption cameraSensitivity = new(1f, (sensitivity) =>
        {
            CameraSensitivity = sensitivity;
        },
        (value) =>
        {
            return value.ToString("N2");
        });
        cameraSensitivity.Modifier = new MinMaxModifier<float>((0.1f, 2f));

        GameplayOptions.Add("CameraSensitivity");
        OptionsData.Options.Add("CameraSensitivity", cameraSensitivity);

        // Pushes each default through its callbacks and listeners, so Unity settings and the
        // static properties match the options before the file is read.
        foreach (var option in OptionsData.Options)
        {
            option.Value.ForceUpdate();
        }

        // Load comes last, so saved values replace the defaults set above.
        SetSavePath();
        Load();
    }

    #region Save & Load
    /// <summary>
    /// Stays empty until SetSavePath runs, and SaveJSON and LoadJSON do nothing while it is empty.
    /// </summary>
    private static string settingsPath = string.Empty;

    private static void SetSavePath()
    {
        settingsPath = System.IO.Path.Combine(Application.persistentDataPath, "Settings.json");
    }

    /// <summary>
    /// Builds one JSON object keyed by option name from each option's Serialize result, then
    /// replaces Settings.json with its ASCII bytes. Exceptions reach Save, which logs them.
    /// </summary>
    private static void SaveJSON()
    {
        if (settingsPath == string.Empty)
        {
            return;
        }

        var json = new SimpleJSON.JSONObject();

        foreach (var (key, value) in OptionsData.Options)
        {
            json.Add(key, value.Serialize());
        }

        string jsonString = json.ToString();

        var bytes = System.Text.Encoding.ASCII.GetBytes(jsonString);

        System.IO.File.WriteAllBytes(settingsPath, bytes);
    }

    /// <summary>
    /// A failed read, such as a missing file on first run, is ignored and leaves the text empty.
    /// </summary>
    private static void LoadJSON()
    {
        if (settingsPath == string.Empty)
        {
            return;
        }

        var text = string.Empty;
        try
        {
            text = System.IO.File.ReadAllText(settingsPath);
        }
        catch (Exception) { }

        // The cast is only valid when the parsed root is a JSON object. If it is not, the
        // exception reaches the caller: Load returns false and the options keep their values.
        SimpleJSON.JSONObject json = (SimpleJSON.JSONObject)SimpleJSON.JSON.Parse(text);
        // Each option is read from its own key and then applied, which clears its dirty flag. An
        // exception while reading one entry resets only that option, and the loop goes on to the
        // next.
        foreach (var entry in OptionsData.Options)
        {
            try
            {
                entry.Value.Deserialize(json[entry.Key]);
                entry.Value.Apply();
            }
            catch (Exception)
            {
                entry.Value.ResetToDefault();
            }
        }
    }

    /// <summary>
    /// Only sets the two PlayerPrefs keys; this method does not call PlayerPrefs.Save.
    /// </summary>
    public static void WriteResolutionToPlayerPrefs(int width, int height)
    {
        PlayerPrefs.SetInt(SCREENMANAGER_RESOLUTION_WIDTH, width);
        PlayerPrefs.SetInt(SCREENMANAGER_RESOLUTION_HEIGHT, height);
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Assigned in Initialize. The public methods below read it without a null check.
    /// </summary>
    public static OptionsData OptionsData;
    /// <summary>
    /// Returns the value of an option.
    /// </summary>
    /// <typeparam name="T">Type of the option.</typeparam>
    /// <param name="name">The name of the option.</param>
    /// <param name="value">The variable that the value should be stored in.</param>
    /// <returns>True if the value was successfully accessed. Else, false.</returns>
    public static bool GetOptionValue<T>(string name, ref T value)
    {
        // Returns false, and leaves value as it was, for unknown names or when the stored option
        // is not an Option<T> for this T. Example: asking for "MaxFramerate" with T = float fails,
        // because that option is an Option<int>.
        if (!(OptionsData.Options.ContainsKey(name)))
        {
            return false;
        }

        if (OptionsData.Options[name] is not Option<T> explicitOption)
        {
            return false;
        }

        value = explicitOption.Value;
        return true;
    }

    /// <summary>
    /// Loads settings from disk.
    /// </summary>
    /// <returns>True if the options were successfully loaded. Else, false.</returns>
    public static bool Load()
    {
        // Problems with single entries are handled inside LoadJSON, so false means the read result
        // could not be parsed or cast. Any options already loaded keep their new values.
        try
        {
            LoadJSON(); 
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Saves settings to disk.
    /// </summary>
    /// <returns>True if the options were successfully saved. Else, false.</returns>
    public static bool Save()
    {
        // The exception is logged and reported as false.
        try
        {
            SaveJSON();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies all changes made to all options.
    /// </summary>
    public static void ApplyAllChanges()
    {
        // Apply on Option<T> only clears the dirty flag, because callbacks already ran when each
        // value was set. Applying commits the current value as the point a later Revert goes back
        // to.
        foreach (var option in OptionsData.Options)
        {
            if (!option.Value.IsDirty())
            {
                continue;
            }
            option.Value.Apply();
        }
    }

    /// <summary>
    /// Reverts all changes made to all options.
    /// </summary>
    public static void RevertAllChanges()
    {
        // Each changed option returns to the value it had before its first unapplied change.
        foreach (var option in OptionsData.Options)
        {
            if (!option.Value.IsDirty())
            {
                continue;
            }
            option.Value.Revert();
        }
    }

    /// <summary>
    /// Returns the option with the specified key.
    /// </summary>
    /// <param name="name">Name of the option.</param>
    /// <returns>IOption class if the name was found. Else, null.</returns>
    public static IOption GetOption(string name)
    {
        // Returns null for unknown names.
        if (!OptionsData.Options.ContainsKey(name))
        {
            return null;
        }
        return OptionsData.Options[name];
    }

    /// <summary>
    /// Adds a listener to an option to listen for value changes.
    /// </summary>
    /// <typeparam name="T">The type of the option to listen to.</typeparam>
    /// <param name="name">The name of the option.</param>
    /// <param name="action">The action to occur upon the value change.</param>
    /// <returns>True if the name is found. Else, false.</returns>
    public static bool AddListener<T>(string name, UnityAction<T> action)
    {
        // Follows the same type rule as GetOptionValue. The listener then runs on every Value
        // assignment and every ForceUpdate.
        if (!OptionsData.Options.ContainsKey(name))
        {
            return false;
        }

        if (OptionsData.Options[name] is not Option<T> explicitOption)
        {
            return false;
        }

        explicitOption.OnValueChanged.AddListener(action);
        return true;
    }

    /// <summary>
    /// Removes a specified listener for an option.
    /// </summary>
    /// <typeparam name="T">The type of the option to remove the listener.</typeparam>
    /// <param name="name">The name of the option.</param>
    /// <param name="action">The action paired to the specified listener.</param>
    /// <returns>True if the name is found. Else, false.</returns>
    public static bool RemoveListener<T>(string name, UnityAction<T> action)
    {
        if (!OptionsData.Options.ContainsKey(name))
        {
            return false;
        }

        if (OptionsData.Options[name] is not Option<T> explicitOption)
        {
            return false;
        }

        explicitOption.OnValueChanged.RemoveListener(action);
        return true;
    }

    /// <summary>
    /// Checks if any options have been changed. 
    /// </summary>
    /// <returns>True if any options have been changed. Else, false.</returns>
    public static bool HasDirtyOption()
    {
        // Returns at the first dirty option found.
        foreach (var option in OptionsData.Options)
        {
            if (!option.Value.IsDirty())
            {
                continue;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks if a specified option has been dirtied.
    /// </summary>
    /// <param name="name">The name of the option.</param>
    /// <returns>True if the option has been modified. Else, false.</returns>
    public static bool IsOptionDirty(string name)
    {
        // Unknown names count as not dirty.
        if (!OptionsData.Options.ContainsKey(name))
        {
            return false;
        }
        return OptionsData.Options[name].IsDirty();
    } 
    #endregion

    /// <summary>
    /// The PlayerPrefs key names used by WriteResolutionToPlayerPrefs.
    /// </summary>
    private const string
    SCREENMANAGER_RESOLUTION_WIDTH = "Screenmanager Resolution Width",
    SCREENMANAGER_RESOLUTION_HEIGHT = "Screenmanager Resolution Height";

    #region Options Keys
    /// <summary>
    /// Initialize appends option keys to these lists in registration order, grouping them by
    /// section.
    /// </summary>
    public static List<string> GraphicsOptions = new()
    {

    };

    public static List<string> AudioOptions = new()
    {

    };

    public static List<string> GameplayOptions = new()
    {

    };
    #endregion

    public static string ResolutionOptionName = "Resolution";

    #region Camera Settings
    private static float _cameraFOV = 70;
    /// <summary>
    /// The setter raises OnCameraFOVChanged on every assignment, even when the value is the same.
    /// </summary>
    public static float CameraFOV
    {
        get
        {
            return _cameraFOV;
        }
        set
        {
            _cameraFOV = value;
            OnCameraFOVChanged.Invoke(_cameraFOV);
        }
    }
    public static UnityEvent<float> OnCameraFOVChanged = new();

    private static float _cameraSensitivity = 1;
    public static float CameraSensitivity
    {
        get
        {
            return _cameraSensitivity;
        }
        set
        {
            _cameraSensitivity = value;
            OnCameraSensitivityChanged.Invoke(_cameraSensitivity);
        }
    }
    public static UnityEvent<float> OnCameraSensitivityChanged = new();
    #endregion

    #region Language
    private static Language _language = Language.English;
    public static Language Language
    {
        get
        {
            return _language;
        }
        set
        {
            _language = value;
            OnLanguageChanged.Invoke(_language);
        }
    }
    /// <summary>
    /// Declared as UnityEvent&lt;Language&gt; but created as the OptionEvent subclass.
    /// </summary>
    public static UnityEvent<Language> OnLanguageChanged = new OptionEvent<Language>();
    #endregion

    #region Audio Levels
    private static float _masterVolume = 1;
    /// <summary>
    /// Like the other volume properties, the setter raises its event on every assignment, with no
    /// check for an unchanged value.
    /// </summary>
    public static float MasterVolume
    {
        get
        {
            return _masterVolume;
        }
        set
        {
            _masterVolume = value;
            OnMasterVolumeChanged.Invoke(_masterVolume);
        }
    }
    public static UnityEvent<float> OnMasterVolumeChanged = new();

    private static float _sfxVolume = 1;
    public static float SFXVolume
    {
        get
        {
            return _sfxVolume;
        }
        set
        {
            _sfxVolume = value;
            OnSFXVolumeChanged.Invoke(_sfxVolume);
        }
    }
    public static UnityEvent<float> OnSFXVolumeChanged = new();

    private static float _musicVolume = 1;
    public static float MusicVolume
    {
        get
        {
            return _musicVolume;
        }
        set
        {
            _musicVolume = value;
            OnMusicVolumeChanged.Invoke(_musicVolume);
        }
    }
    public static UnityEvent<float> OnMusicVolumeChanged = new();

    private static float _envVolume = 1;
    public static float EnvVolume
    {
        get
        {
            return _envVolume;
        }
        set
        {
            _envVolume = value;
            OnEnvironmentVolumeChanged.Invoke(_envVolume);
        }
    }
    public static UnityEvent<float> OnEnvironmentVolumeChanged = new();
    #endregion

    #region Display
    /// <summary>
    /// Changed only through the frame-rate option's callback, which compares values before
    /// assigning.
    /// </summary>
    public static int MaxFrameRate = 120;

    public static UnityEvent<int> OnMaxFrameRateChanged = new();

    public static int VSync = 1;
    #endregion
}
