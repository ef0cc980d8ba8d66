using Febucci.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using KinematicCharacterController;
using System.Linq;
using System.Timers;
using AC;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// Dialogue box: splits a localized text into boxes, types it letter by letter with voice
    /// blips, and runs inline ## tags while typing.
    /// </summary>
    public class scrTextbox : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so the last textbox to start is the one other scripts reach through this
        /// field.
        /// </summary>
        public static scrTextbox instance;                  //Instance

        [Header("State")]
        public bool isOn = false;                           //State
        public string conversation;                         //Current conversation
        public List<string> conversationLocalized;          //Array for text boxes
        public bool isDying = true;                         //Textbox gets destroyed when talking ended
        public string characterName = "";                   //name of the speaker
        public bool blockInput = true;                      //Block input for players to not go too quickly through everything
        public float blockInputDuration = 0.002f;           //DO this instead of having a Timer
        public float boxRandomRotation = 10f;               //Max random tilt of the box
        /// <summary>
        /// Set by ##sk and added on top of the normal +1 in NextBox, then reset to 0.
        /// </summary>
        int skipAmount = 0;                                 //If a next box or answer appears, this overrides the box index

        [Header("Typing")]
        public Image imgBox;                                //The actual box
        public Image imgNamebox;                            //name plate to show who's talking
        public Image imgNextboxIcon;                        //icon to indicate that there's a next box in the queue
        public Sprite sprNextbox;                           //-||-
        public Sprite sprLastbox;                           //-||-
        public Vector3 imgNextboxIconHomePos;               //For Animation
        public TextMeshProUGUI nameMesh;                    //textfield 1 for name
        public TextMeshProUGUI textMesh;                    //texfield 2 for text
        public Sprite sprTextbox;                           //Normal textbox
        public Sprite sprThoughtBox;                        //Thought bubble
        public bool isThought = false;                      //This is used to color a box on open as a thought bubble
        public List<Voice> backupVoices = new List<Voice>();//Save the voices if you somewhere fool arround. Gets reverted back after editing
        public List<Voice> voices = new List<Voice>();      //ACtual voices for differnet speakers
        public int voiceIndex = 0;                          //Used to select a type of voice
        public int talkerImageIndex;                        //Current shown portrait
        public int nikoImageIndex;                          //Niko's portrait (to bemoved)
        public int camIndex = 0;                            //Used as an event to swtiche cameras
        /// <summary>
        /// Each digit adds typeSpeedMod/18 seconds per letter, e.g. 9 gives 0.02 + 0.5 = 0.52 s per
        /// letter.
        /// </summary>
        public float typeSpeedMod = 0;                      //Editable type speed in textbox
        bool canVoice;                                      //Used to only play one voice letter at a time
        int currentLetter = 0;                              //Index for type writer
        int currentBox = 0;                                 //Index for change of text box

        [Header("Questions")]
        public List<GameObject> answerBoxes = new List<GameObject>();           //List of 4 answer boxes
        public List<TextMeshProUGUI> answerTextObjects= new List<TextMeshProUGUI>();       //Text mesh versions to get user feedback
        public List<int> answersSkipAmount = new List<int>();   //List of how many questions to skip for each answer
        public int answerSelected = 0;                      //Index of current selected answer
        /// <summary>
        /// Nonzero means a question is shown: walking away and the plain advance press are disabled
        /// until an answer is picked.
        /// </summary>
        public int answerCount = 0;                         //Number of available answers, can be 2-4, 0 resets
        bool joystickWasHome = false;                       //For joystic/keyboard input

        [Header("Characters")]
        MyCharacterController character;                    //Stop/Let player control of character
        PlayerAnimations characterAnimations;               //Talking animation
        AudioSource audioSource;                            //Play voices

        Vector3 imgBoxPositionHome;                         //For idea animation
        readonly float imgBoxAppearPositionOffset = -48f;
        [Header("Audio")]
        public GameObject AudioOneshot;                     //Olso this system is overkill
        public List<AudioClip> sndWalkawayWobble;           //A sfx only when the textbox wobbles
        public List<AudioClip> sndWalkaway;                 //A sfx when the player skipped a converstation by touching the stick

        readonly float animationSpeed = 1f;                 //How fast the box shows and hides
        readonly float letterDuration = 0.02f;              //How fast the letters show

        [Header("Events")]
        public UnityEvent endEvent;                         //Happens on dialoge end
        public UnityEvent effectEvent;                      //Dialoge is able to communicate with C# script
        public int effectIndex = 0;                         //Used for effect

        [Header("Walk away")]
        public float walkawayTimer = 0;                     //Time until converstation ends with display of sfx and box wob
        public bool canWaklaway = false;                    //Can you actully remove conversations in this area

        PlayerCamera scrCamera;                             //Reference For dialogue camera
        void Start()
        {
            instance = this;
            character = MyCharacterController.instance;
            scrCamera = PlayerCamera.instance;
            audioSource = GetComponent<AudioSource>();
            imgBoxPositionHome = new Vector3(0, 0, 0);      //Used to be in the editor, now automatically
            transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-boxRandomRotation, boxRandomRotation));    //Idea box turns to the left or right
            imgBox.transform.localPosition = imgBoxPositionHome + new Vector3(imgBoxPositionHome.x, imgBoxAppearPositionOffset, imgBoxPositionHome.z);   //Appear from bottom
            imgBox.color = new Color(imgBox.color.r, imgBox.color.g, imgBox.color.b, 0);   //React to box fade to all the text fields fade as well
            nameMesh.color = imgBox.color;  
            imgNamebox.color = imgBox.color;
            imgNextboxIconHomePos = imgNextboxIcon.transform.localPosition;
            imgNextboxIcon.gameObject.SetActive(false);
            // Four slots match the four answer boxes; ##ad writes into these by answer order.
            for (int i = 0; i < 4; i++) //Init answer boxes
            {
                answersSkipAmount.Add(0);
            }
        }
        public void TurnOn(string key)      //Starts a conversation from a localization key
        {
            currentBox = 0;
            currentLetter = 0;
            blockInput = true;
            // A short delay so the same press that opened the dialogue does not also skip the
            // first box.
            Invoke("UnblockInput",blockInputDuration);
            if(GameObject.FindGameObjectWithTag("CharacterController"))
            {
                character.blockMovementInput = true;
            }
            voiceIndex = 0;
            talkerImageIndex = 0;
            nikoImageIndex = 0;
            typeSpeedMod = 0;
            conversation = key;         //Get the key
            string str = LocalizationManager.instance.GetLocalizedValue(key);   //For auto localized text lookup
            // Localized values hold the two characters backslash and n, which are turned into real
            // line breaks here.
            str = str.Replace("\\n", "\n");    //Source and Localized text differ. Need to format
            characterName = "";
            // A leading "##name" tag runs up to the first ';'; that text becomes the speaker and
            // is removed from the text. Without any ';' the substring length goes negative and
            // throws.
            if (str.Length > 6 && str.Substring(0, 6) == "##name")     //Every text that begins with "##name:...;" --> Set name in box
            {
                characterName = str.Substring(6, str.IndexOf(";") - 6);
                str = str.Substring(str.IndexOf(";")+1, str.Length-str.IndexOf(";")-1);
            }
            int lastIndex = 0;
            conversationLocalized.Clear();
            // Splits on "##newbox;". The check needs more than 9 characters left, so a separator
            // at the very end of the text is not split off. The tag itself is dropped. Example:
            // "Hi##newbox;Yo" gives "Hi" and "Yo".
            for (int i = 0; i < str.Length; i++)
            {
                if (str.Length > i + 9)
                    if (str.Substring(i, 9) == "##newbox;")
                    {
                        conversationLocalized.Add(str.Substring(lastIndex, i - lastIndex));
                        lastIndex = i + 9;
                    }
            }
            conversationLocalized.Add(str.Substring(lastIndex, str.Length-lastIndex));
            // The final Add always runs, so the list is never empty here and this fallback never
            // takes effect.
            if (conversationLocalized.Count == 0)
            {
                conversationLocalized.Add("Can't find any text...");
            }
            // Adding the full color raises alpha by at least 1, so the text is fully visible again
            // after an earlier fade.
            textMesh.color += new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1);
            textMesh.maxVisibleCharacters = 0;
            Invoke("NextLetter", letterDuration);
            isOn = true;        //Activate OnUpdate code
            isDying = false;
        }

        void Update()       //Code for box sliding in and out of view and type writer and Answering
        {
            if (isOn)
            {
                if (sprThoughtBox!=null && sprTextbox != null)  
                    if (isThought)  //Bubble handling, although i disabled the bubble shape
                    {
                        if (imgBox.sprite != sprThoughtBox) {
                            imgBox.sprite = sprThoughtBox;
                        }
                    }
                    else
                    {
                        if (imgBox.sprite != sprTextbox)
                        {
                            imgBox.sprite = sprTextbox;
                        }
                    }
                // The text is reassigned every frame because the tag handling edits the stored box
                // strings while typing.
                textMesh.text = conversationLocalized[currentBox];  //Set the current box
                textMesh.maxVisibleCharacters = currentLetter;      //Turn on colors and typewriter effect
                // The icon appears only after the whole box has been typed; it bobs when more
                // boxes follow and only sways on the last box.
                if (currentLetter >= textMesh.text.Length)          //Next box icon
                {
                    if (currentBox < conversationLocalized.Count - 1)
                    {
                        imgNextboxIcon.sprite = sprNextbox;
                        imgNextboxIcon.transform.localPosition = imgNextboxIconHomePos + new Vector3(0, - Mathf.Abs(Mathf.Sin(Time.time*3)*20) + 10, 0);
                        imgNextboxIcon.transform.eulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time * 3) * 5);
                    }
                    else
                    {
                        imgNextboxIcon.sprite = sprLastbox;
                        imgNextboxIcon.transform.localPosition = imgNextboxIconHomePos;
                        imgNextboxIcon.transform.eulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time * 3) * 10);
                    }
                    imgNextboxIcon.gameObject.SetActive(true);
                }
                else
                {
                    imgNextboxIcon.gameObject.SetActive(false);
                }

                // Holding Action together with CenterCamera advances every frame without new
                // presses, which fast-forwards through finished boxes.
                if (GameInput.GetButtonDown("Action", GameInputFilter.GAME) || (GameInput.GetButton("Action", GameInputFilter.GAME) && GameInput.GetButton("CenterCamera", GameInputFilter.GAME)))
                {                   //Take input -- if no answers avilable
                    // Advancing only happens once the current box is fully typed; a press earlier
                    // does nothing and does not speed up the typing.
                    if(!blockInput && answerCount < 1)
                    {
                        if (currentBox < conversationLocalized.Count - 1)   //if not the last text box
                        {
                            if (currentLetter >= textMesh.text.Length)      //If the last letter has already been played
                            {
                                NextBox();
                            }
                        }
                        else        //Last text box
                        {   
                            if (currentLetter >= textMesh.text.Length)
                            {
                                EndConversation();
                            }
                        }
                    }
                }

                if (isDying)    //Ending code
                {
                    // Fades by a fraction of the current alpha each frame, scaled to 120 fps, so
                    // it slows down near zero; isOn turns off once alpha falls below 0.001.
                    imgBox.color += new Color(0, 0, 0, (-imgBox.color.a) * (animationSpeed / 10) * Time.deltaTime*120);  //box fade out
                    textMesh.color += new Color(0, 0, 0, (-textMesh.color.a) * (animationSpeed/10) * Time.deltaTime*120); //text fade out
                    imgNextboxIcon.gameObject.SetActive(false);
                        if (imgBox.color.a < 0.001f)
                    {
                        imgBox.color = new Color(imgBox.color.r, imgBox.color.g, imgBox.color.b,0);
                            isOn = false;
                        isThought = false;
                    }
                    nameMesh.color = imgBox.color;
                    imgNamebox.color = imgBox.color;
                    voiceIndex = 0; //allow for restart with voices converion
                    talkerImageIndex = 0;
                    nikoImageIndex = 0;
                }
                else    //Box slide in
                {
                    imgBox.color += new Color(0, 0, 0, (1 - imgBox.color.a) * (animationSpeed/10) * Time.deltaTime * 60); //fade in
                    // Adds a local-space offset to the world position, so the slide reaches home
                    // only while parent and canvas scale keep the two spaces aligned.
                    imgBox.transform.position += (imgBoxPositionHome - imgBox.transform.localPosition) * (animationSpeed/10) * Time.deltaTime*60;   //slide in
                    nameMesh.color = imgBox.color;  //show text
                    imgNamebox.color = imgBox.color;    //show nameplate
                }
                if(characterName=="")   //hide plate if no name is set
                {
                    imgNamebox.color = new Color(1, 1, 1, 0);
                }


                // Holding the stick past 0.8 for over a second ends the conversation; any lower
                // input resets the timer, and this never runs during a question.
                if (canWaklaway && answerCount <= 0)    //is talker nearby + not in answer state
                {
                    Vector2 moveInput = GameInput.GetMoveAxis(GameInputFilter.GAME).normalized; //get player movmeent
                    if (moveInput.magnitude > 0.8f)
                    {
                        if (isOn && !isDying)   //just in case
                        {
                            walkawayTimer += Time.deltaTime;    //Timer for waling away from a conversation, ends at 1 second --> see below
                        }
                    }
                    else
                    {
                        walkawayTimer = 0;  //resets timer if stick not pushed
                    }
                    if (walkawayTimer > 1)  //end conversation by walk away after one second
                    {
                        EndConversation();  //actual end
                        walkawayTimer = 0;  //In case you call this script in 2 places or having a multi dialog
                        GameObject inst = Instantiate(AudioOneshot);    //for playing sfx
                        inst.transform.position = transform.position;
                        inst.GetComponent<scrAudioOneShot>().setup(sndWalkaway, 0.4f, 0.8f);
                    }
                }
            }
            // Runs even when the box is off, so leftover answers are cleared and their boxes
            // shrunk to zero.
            HandleAnswering();
        }

        private void UnblockInput()
        {
            blockInput = false;
        }
        /// <summary>
        /// Self-scheduling typewriter: each call reveals one letter, runs any tag at that position,
        /// voices it, then schedules the next call until the box ends.
        /// </summary>
        void NextLetter()                   //Type writer running per box
        {
            if (isOn)
            {
                currentLetter++;
                // A malformed tag in the text only logs here, so a bad tag never stops the typing
                // loop.
                try
                {
                    HandleHashtags();
                }
                catch(Exception e)
                {
                    Debug.Log(e);
                }
                nameMesh.text = characterName;
                PlayVoice();
                // An empty box keeps rescheduling, because a later tag or the next box may fill
                // the text.
                if (currentLetter < textMesh.text.Length || textMesh.text.Length == 0)
                {
                    if (typeSpeedMod == 0)  //used for comedic effect: Normal speed
                    {
                        Invoke("NextLetter", letterDuration);
                    }
                    else
                    {
                        Invoke("NextLetter", letterDuration + typeSpeedMod/18);
                    }
                }
            }
            else
            {
                currentLetter = 0;
            }
        }
        void NextBox()  //also reset letter index and box position for animation
        {
            currentBox++;   //next box
            // Answers add their own skip to currentBox before calling this, so the total jump is 1
            // + answer skip + any ##sk skip.
            currentBox += skipAmount;   //skip the boxes set by ##sk
            skipAmount = 0; //reset skip
            currentLetter = 0;  
            Invoke("NextLetter", letterDuration);
            blockInput = true;
            Invoke("UnblockInput", blockInputDuration);
            for (int i = 0; i < answerTextObjects.Count; i++)   //Clear answers
            {
                answerTextObjects[i].text = "";
            }
            answerCount = 0;    //see above
            answerSelected = 0;
            // Resets position, alpha and tilt so each new box replays the slide-in animation from
            // Start.
            imgBox.transform.localPosition = imgBoxPositionHome + new Vector3(imgBoxPositionHome.x, imgBoxAppearPositionOffset, imgBoxPositionHome.z); //see above
            imgBox.color = new Color(imgBox.color.r, imgBox.color.g, imgBox.color.b, 0);   //see above
            transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-boxRandomRotation, boxRandomRotation)); //see above
            canVoice = true;
        }
        public void EndConversation()   //Full screen returns to player
        {
            // The character is unblocked only when the tagged controller exists, matching the
            // check in TurnOn.
            if(GameObject.FindGameObjectWithTag("CharacterController"))
            {
                character.blockMovementInput = false;
            }
            blockInput = true;
            endEvent.Invoke();
            scrCamera.state = PlayerCamera.States.FreeRoam;
            scrCamera.RequestSmooth();
            scrCamera.blockInput = false;
            camIndex = 0;
            // Only starts the fade; Update turns isOn off once the box is nearly invisible.
            isDying = true; //Ending process, also see above
        }
        private void PlayVoice()    //playes voice depending on current voice
        {
            // Falls back to backupVoices when the voice list is emptied; the two names then share
            // one list.
            if (voices.Count < 1)   //Check backup in case fooling around in editor text files
            {
                voices = backupVoices;
            }
            string currentLetterChar = "a"; //Check if letter should be voiced
            if (textMesh.text.Length>0)
                currentLetterChar = textMesh.text.Substring(Mathf.Min(textMesh.text.Length-1,currentLetter), 1);
            // Spaces and punctuation stay silent; a new blip starts only after the previous clip
            // finishes, so fast typing skips letters rather than stacking sounds.
            if (currentLetterChar!=" " && currentLetterChar!="." && currentLetterChar!=" " && currentLetterChar!="!"&& currentLetterChar!=","&& currentLetterChar!="?")
            {
                if (audioSource == null)
                {
                    return;
                }
                if (!audioSource.isPlaying)
                {
                    if (voices.Count > voiceIndex) //check out of index exceptions
                    {
                        if (voices[voiceIndex] != null)
                        {
                            // A random clip and a pitch jitter of ±pitchRandomness per blip keep
                            // repeated letters from sounding identical.
                            audioSource.clip = (voices[voiceIndex].clips[UnityEngine.Random.Range(0, voices[voiceIndex].clips.Count)]);
                            audioSource.pitch = voices[voiceIndex].pitch + UnityEngine.Random.Range(-voices[voiceIndex].pitchRandomness, voices[voiceIndex].pitchRandomness);
                            audioSource.Play();
                        }
                    }
                }
            }
        }
        void HandleLetterAppear()       //Letters appear with size bump
        {
            textMesh.ForceMeshUpdate();
            for (int i = 0; i < currentLetter; i++)
            {
                textMesh.textInfo.characterInfo[i].scale = (1 - textMesh.textInfo.characterInfo[i].scale) / 50;
            }
            textMesh.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
            nameMesh.text = characterName;
        }
        void HandleAnswering()          //Shows text boxes for answers
        {                               //         and the buttons used to interact with this game state
            if (!isOn)                  //Hide answers and reset answer amount to 0
            {
                for (int i = 0; i < answerTextObjects.Count; i++)
                {
                    answerTextObjects[i].text = "";
                    answerCount = 0;
                    answerSelected = 0;
                    answerBoxes[i].transform.localScale = new Vector3(0, 0, 0);
                }
            }
            else
            {
                for (int i = 0; i < answerBoxes.Count; i++)
                {
                    if (answerTextObjects[i].text =="")     //If there are no answers for this box - scale to zero
                    {
                        answerBoxes[i].transform.localScale += (new Vector3(0, 0, 0) - answerBoxes[i].transform.localScale) * 12*Time.deltaTime;
                    }
                    else    //put focus on a scaled up box if it's the selcted answer
                    {
                        if (answerSelected == i)
                        {
                            float scale = 1 + (Mathf.Abs(Mathf.Sin(Time.time * 5) / 8));    //Grow easily atween 
                            answerBoxes[i].transform.localScale += (new Vector3(scale, scale, scale) - answerBoxes[i].transform.localScale) * 12 * Time.deltaTime;
                        }
                        else    //reduce size of non selected boxes
                        {
                            answerBoxes[i].transform.localScale += (new Vector3(0.6f, 0.6f, 0.6f) - answerBoxes[i].transform.localScale) * 12 * Time.deltaTime;
                        }
                    }

                }
                if (answerCount > 0)    //If there are answers
                {
                    // The stick must return inside ±0.5 before the next move counts, so one push
                    // moves the selection by exactly one answer.
                    if (Mathf.Abs(GameInput.GetHorizontalAxis(GameInputFilter.GAME)) < 0.5f)    //Joystick reset to still able to press both up and down keys for easier and faster answering/navigating answers
                    {
                        joystickWasHome = true;
                    }
                    if (joystickWasHome)    //Only takes input once
                    {
                        if (GameInput.GetHorizontalAxis(GameInputFilter.GAME) > 0.5f)   //see above
                        {
                            answerSelected++;
                            joystickWasHome = false;
                        }
                        else if (GameInput.GetHorizontalAxis(GameInputFilter.GAME) < -0.5f)
                        {
                            answerSelected--;
                            joystickWasHome = false;
                        }
                        // Keeps the selection inside the answers added so far; with answerCount 3
                        // the range is 0..2.
                        answerSelected = Mathf.Clamp(answerSelected, 0, answerCount - 1);   //Clamp button selection
                    }
                    if (GameInput.GetButtonDown("Action", GameInputFilter.GAME) && !blockInput)         //Get the action button input
                    {
                        currentBox += answersSkipAmount[answerSelected];                                    //NextBox() wants to have an preprocessed currentBox data
                        NextBox();
                    }
                }
            }
        }
        /// <summary>
        /// Parses the tag at the letter just revealed. Each handler removes its tag from the stored
        /// box and steps currentLetter back one, so the next call lands on the character that
        /// followed the tag. Values are one digit, so 0-9 only.
        /// </summary>
        void HandleHashtags()                   //Where the magic happens
        {
            string str = conversationLocalized[currentBox];
            // A tag is only read when more than 4 characters remain after the cursor, so a tag at
            // the very end of a box is shown as text.
            if (str.Contains("##") && str.Length - currentLetter > 4)   //check if hashtag in text box
            {

                if (str.Substring(currentLetter - 1, 4).Contains("##vo"))      //Event: change voice
                {
                    // The value digit is read at a fixed offset from the tag start. Each handler
                    // assumes an exact tag length and removes that many characters, e.g. 9 here,
                    // so tag spelling must match these counts.
                    int i = currentLetter + 6;  //skip ##vo: and convert index from string to integer
                    voiceIndex = int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 9);   //Remove ##vo:x; from the text box
                    textMesh.text = conversationLocalized[currentBox];                      
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##ta"))      //Event: change portrait
                {
                    int i = currentLetter + 10;
                    talkerImageIndex = int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 13);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##ex"))      //Event: change extra portrait
                {
                    int i = currentLetter + 15;
                    talkerImageIndex = 10+int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 18);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##ni"))      //Event: change niko portrait
                {
                    int i = currentLetter + 8;
                    nikoImageIndex = int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 11);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##mo"))      //Event: change niko extra portrait
                {
                    int i = currentLetter + 12;
                    nikoImageIndex = 10 + int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 15);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##sp"))      //Event: change speed
                {
                    int i = currentLetter + 3;
                    typeSpeedMod = int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 6);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##ca"))      //Event: change camera
                {
                    int i = currentLetter + 4;
                    camIndex = int.Parse(str.Substring(i, 1));
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 7);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##na"))      //Event: change name
                {
                    int i = currentLetter + 5;
                    string newWord = "";
                    // The name is read up to the next ';'; without one the read runs past the end
                    // and throws, which is only logged.
                    for (int j = 0; str.Substring(i + j, 1) != ";"; j++)
                    {
                        newWord += str.Substring(i + j, 1); 
                    }
                    characterName = newWord;
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 7 + newWord.Length);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##fx"))      //Event: play effect: used for stuff like a cough
                {                                                                                               //or cam shake + screenshot effect
                    int i = currentLetter + 3;
                    // Listeners of effectEvent read effectIndex when the event fires, so it is set
                    // before the invoke.
                    effectIndex = Mathf.Clamp(int.Parse(str.Substring(i, 1)),0,9);
                    effectEvent.Invoke();
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 6);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##sk"))      //Event: skip boxes
                {
                    int i = currentLetter + 5;
                    skipAmount = Mathf.Clamp(int.Parse(str.Substring(i, 1)),0,9);
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, 8);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                    
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##ad"))      //Event: add answer textbox
                {
                    // The answer text starts at a fixed offset from the tag and ends at the next
                    // ';'; the skip digit sits 5 characters past that ';'.
                    int letterbegin = currentLetter + 10;
                    int letterend = currentLetter + 10;
                    string preAnswer = "";
                    // Answers fill the slots in the order they appear, so more than four ##ad tags
                    // in one box run past the four answer slots.
                    answerCount++;
                    while (!str.Substring(letterend, 1).Contains(";"))
                    {
                        letterend++;                                //convert start index to end index of the answer to display text
                    }
                    preAnswer = str.Substring(letterbegin, letterend - letterbegin);
                    answersSkipAmount[answerCount-1] = int.Parse(str.Substring(letterend + 5, 1));  //how many boxes this answer skips
                    answerTextObjects[answerCount - 1].text = preAnswer;
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, letterend - currentLetter + 8);
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
                else if (str.Substring(currentLetter - 1, 4).Contains("##en"))      //Event: end empty dialogs
                {
                    // Cuts everything from the tag to the end of this box and drops all later
                    // boxes, so the conversation ends with this box.
                    conversationLocalized[currentBox] = str.Remove(currentLetter - 1, str.Length - currentLetter+1);
                    while (conversationLocalized.Count > currentBox+1)
                    {
                        conversationLocalized.RemoveAt(conversationLocalized.Count-1);
                    }
                    textMesh.text = conversationLocalized[currentBox];
                    currentLetter--;
                }
            }
        }
    }
}
