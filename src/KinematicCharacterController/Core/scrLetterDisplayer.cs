/*
 * Shows a horizontally scrolling strip of collected letters that slides up from below the screen.
 * Start loads every Letter asset from Resources. GenerateLetters rebuilds the strip from the
 * letter keys saved in world data plus the most recently picked-up letter, and centers it on that
 * letter. Update polls input: the Letter button or Action opens and closes the menu, Hud closes
 * it, and the horizontal axis steps the selection. showLetters sets where AnimatePopUp eases the
 * strip, and isOn stays true until the slide-down ends; a textbox that is open while the menu
 * shows forces it closed with an error sound.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace KinematicCharacterController.Core {
public class scrLetterDisplayer : MonoBehaviour
{
    public string levelFolder;
    public GameObject audioOneshot;
    public GameObject letterPrefab;
    public GameObject lettersParent;
    public List<AudioClip> sndUp;
    public List<AudioClip> sndDown;
    public List<AudioClip> sndError;
    scrWorldSaveDataContainer worldData;
    public float letterDistance = 720;
    public bool showLetters;
    public bool mapButtonPressed;
    public string downButtonPromt;
    public Sprite buttonSprite;
    public Sprite buttonSpriteReturn;
    public List<Letter> obtainedLetters;
    public Letter [] allLetters;
    MyCharacterController characterController;
    scrActionButtonPromt actionButton;
    /// <summary>
    /// The stick must come back near center (|axis| &lt; 0.5) before the next step, so holding it
    /// over moves the selection by one letter only.
    /// </summary>
    bool joystickWasHome;
    /// <summary>
    /// Index into obtainedLetters; the strip's target x is -letterSelected * letterDistance.
    /// </summary>
    int letterSelected;
    public string letterLastPickedUp;
    public bool isOn;

    scrTextbox objTextbox;

    public static scrLetterDisplayer instance;
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        worldData = GetComponent<scrWorldSaveDataContainer>();
        characterController = MyCharacterController.instance;
        actionButton = scrActionButtonPromt.instance;
        objTextbox = scrTextbox.instance;
        // Starts 1300 units below, the same resting y that AnimatePopUp slides back to.
        lettersParent.transform.localPosition = new Vector3(lettersParent.transform.localPosition.x, -1300, 0);

        allLetters = Resources.LoadAll<Letter>("Collectables/AllLetters");
    }

    // Update is called once per frame
    void Update()
    {
        if (isOn)
        {
            AnimatePopUp();
        }
        
        HandleInput();

        if (showLetters && objTextbox.isOn)
        {
            showLetters = false;
            Instantiate(audioOneshot).GetComponent<scrAudioOneShot>().setup(sndError, 0.6f, 1);
        }
        
    }

    void GenerateLetters()
    {
        DestroyLetters();
        obtainedLetters.Clear();

        // Records each key once, even if several worlds list it or several assets share it.
        HashSet<string> addedKeys = new HashSet<string>();

        Letter foundLetter = null;
        for (int i = 0; i < allLetters.Length; i++)
        {
            // Found whether or not its key is saved yet, for the fallback below.
            if (allLetters[i].key == letterLastPickedUp)
            {
                foundLetter = allLetters[i];
            }
            if (addedKeys.Contains(allLetters[i].key) == false)
            {
                // Scans the saved letterFlags of the first worldAmount - 1 worlds for this
                // letter's key.
                for (int w = 0; w < scrGameSaveManager.instance.worldAmount-1; w++)
                {
                    for (int f = 0; f < scrGameSaveManager.instance.gameData.worldsData[w].letterFlags.Count; f++)
                    {
                        if (allLetters[i].key == scrGameSaveManager.instance.gameData.worldsData[w].letterFlags[f] && addedKeys.Contains(allLetters[i].key) == false)
                        {
                            obtainedLetters.Add(allLetters[i]);
                            addedKeys.Add(allLetters[i].key);
                        }
                    }
                }
                
                
            }
            
        }
        // The last letter picked up is shown even before its key is saved, provided some Letter
        // asset carries that key. It is added at the end of the list.
        if (addedKeys.Contains(letterLastPickedUp) == false)
        {
            if (letterLastPickedUp != string.Empty)
            {
                if (foundLetter != null)
                {
                    obtainedLetters.Add(foundLetter);
                }
                
                
            }
        }

        letterSelected = 0;
        for (int i = 0; i < obtainedLetters.Count; i++)
        {
            GameObject letter;
            letter = Instantiate(letterPrefab);

            letter.transform.SetParent(lettersParent.transform);
            // Letters sit letterDistance apart; with the default of 720, the third letter (i = 2)
            // is at x = 1440.
            letter.transform.localPosition = new Vector3(letterDistance * i, 0, 0);
            letter.transform.Find("Paper").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = obtainedLetters[i].paperSprite;
            letter.transform.Find("Photo").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = obtainedLetters[i].photoSprite;
           
            string t = LocalizationManager.instance.GetLocalizedValue(obtainedLetters[i].GetKey());
            // Localized text holds line breaks as a literal backslash-n, which is turned into real
            // newlines here.
            t = t.Replace(@"\n", "\n");
           
            letter.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = t;
            
            if (obtainedLetters[i].key == letterLastPickedUp)
            {
                letterSelected = i;
            }
        }
        // Snaps the strip so the selected letter sits at the parent's origin, e.g. letterSelected
        // 2 gives x = -1440.
        lettersParent.transform.localPosition = new Vector3(-letterSelected * letterDistance, lettersParent.transform.localPosition.y, 0);
    }

    void DestroyLetters()
    {
        foreach (Transform child in lettersParent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void ShowLetters()
    {
        GenerateLetters();
        for (int i = 0; i < obtainedLetters.Count; i++)
        {
            if (obtainedLetters[i].key == letterLastPickedUp)
            {
                letterSelected = i;
            }
        }
        showLetters = true;
        characterController.blockMovementInput = true;
        Instantiate(audioOneshot).GetComponent<scrAudioOneShot>().setup(sndUp, 0.5f, 1);
        showLetters = true;
        isOn = true;
    }

    void AnimatePopUp()
    {
        if (showLetters)
        {
            // Moves y one eighth of the remaining gap toward 0 each frame, leaving x to
            // HandleInput; the speed depends on frame rate.
            lettersParent.transform.localPosition += (new Vector3(lettersParent.transform.localPosition.x, 0, 0) - lettersParent.transform.localPosition) / 8;
            actionButton.ShowButton(downButtonPromt, true, "Letter");
        }
        else
        {
            // The same eased slide toward -1300. From y = 0 the strip is within 5 units after
            // about 42 frames, and then isOn clears and Update stops animating.
            lettersParent.transform.localPosition += (new Vector3(lettersParent.transform.localPosition.x, -1300, 0) - lettersParent.transform.localPosition) / 8;

            if (lettersParent.transform.localPosition.y < -1300+5)
            {
                isOn = false;
            }
            
        }
        
    }

    void HandleInput()
    {
        // The Letter button toggles the menu, while Action counts only when the menu is open, so
        // Action can close it but not open it.
        if (GameInput.GetButtonDown("Letter", GameInputFilter.GAME) || (showLetters && GameInput.GetButtonDown("Action", GameInputFilter.GAME))) 
        {
            if (!mapButtonPressed && !objTextbox.isOn)
            {
                if (worldData.CanOpenLetterMenu())
                {
                    if (showLetters)
                    {
                        showLetters = false;
                        characterController.blockMovementInput = false;
                        Instantiate(audioOneshot).GetComponent<scrAudioOneShot>().setup(sndDown, 0.6f, 1);
                    }
                    else
                    {
                        ShowLetters();
                    }
                }
                else
                {
                    // When the world refuses the letter menu, the press only closes it and returns
                    // movement input.
                    showLetters = false;
                    characterController.blockMovementInput = false;
                }
            }

            mapButtonPressed = true;
        }
        else
        {
            mapButtonPressed = false;
        }

        // Hud is read with GetButton, so holding it closes the menu on the first frame it shows.
        if (showLetters && GameInput.GetButton("Hud", GameInputFilter.GAME))
        {
            showLetters = false;
            characterController.blockMovementInput = false;
            Instantiate(audioOneshot).GetComponent<scrAudioOneShot>().setup(sndDown, 0.6f, 1);
        }

        if (showLetters)
        {
            float d = GameInput.GetHorizontalAxis(GameInputFilter.GAME);

            if (Mathf.Abs(d) < 0.5f)
            {
                joystickWasHome = true;
            }

            if (joystickWasHome)
            {
                if (d > 0.5f)
                {
                    letterSelected++;
                    joystickWasHome = false;
                }
                else if (d < -0.5f)
                {
                    letterSelected--;
                    joystickWasHome = false;
                }
                
            }
            // Keeps the index within the list. With no letters the upper bound is -1, so
            // Mathf.Clamp yields -1 and the strip targets x = letterDistance.
            letterSelected = Mathf.Clamp(letterSelected, 0, obtainedLetters.Count-1);

            // Eases x toward the selected letter by one eighth per frame and keeps y, so the
            // pop-up slide is not disturbed.
            lettersParent.transform.localPosition += (new Vector3(-letterSelected * letterDistance, lettersParent.transform.localPosition.y, 0) - lettersParent.transform.localPosition)/8;
        }
    }
}
}
