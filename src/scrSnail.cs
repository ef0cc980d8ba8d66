/*
 * Runs a handheld virtual-pet screen as a state machine that advances once per frame. Update works
 * out from the player controller, the textbox and the train manager whether the device should
 * power on or off, turns left/right input into slides along a strip of seven rooms, and calls one
 * handler for the current state. Each handler does its one-time setup while stateStart is true,
 * which SwitchState sets, and then polls input every frame. The pet's needs live in the save
 * manager's generalGameData: HandleTimers ages the happiness, hunger and poop counters, the rooms
 * let the player feed, clean, play a timing game and buy or wear clothes, and SetupSnailMood turns
 * those values into the pet's mood, text and animation. Typed text and the power-change flicker
 * run in coroutines, and the power states wait on the flicker's flag.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class scrSnail : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run; a later-starting
    /// copy would overwrite it.
    /// </summary>
    public static scrSnail instance;
    /// <summary>
    /// off, turnOn and turnOff are power states, moveRight and moveLeft are the slides, and
    /// SetWorldState picks one of seven room states from worldIndex; music, school and levelUp are
    /// not in that mapping.
    /// </summary>
    public enum States
    {
        off, turnOn, turnOff, moveRight, moveLeft, snail, kitchen, toilet, sport, shop, wardrobe, wallet, music, school,levelUp
    }
    
    /// <summary>
    /// With a multiplier of 5, secondTimer reaches 1 after 0.2 real seconds, so every tick-based
    /// counter in HandleTimers runs five times faster than wall-clock seconds.
    /// </summary>
    float testMultiplier = 5f;//На тестовые цели - увеличение скорости
    public States state = States.turnOn;
    /// <summary>
    /// Entry flag: SwitchState sets it, and each state handler runs its one-time setup block while
    /// it is true and then clears it.
    /// </summary>
    bool stateStart = true;
    
    [Header("General")]
    float timer;
    public TextMeshProUGUI textMesh;
    public Image bubble;
    public GameObject onScreen;
    /// <summary>
    /// Accumulates scaled frame time in HandleTimers and is reset to 0 each time it reaches 1, so
    /// any fraction above 1 is dropped.
    /// </summary>
    float secondTimer;
    public AudioSource audioSource;
    public scrUIhider hider;
    public bool alwaysOn;//Для тестовых сцен
    /// <summary>
    /// Width of one room in the world strip; room n sits at x = -n * worldWidth.
    /// </summary>
    public float worldWidth = 125f;
    /// <summary>
    /// Overwritten in Start with worldWidth / 32, which is 125 / 32 = 3.90625 at the default width.
    /// </summary>
    float pixelSize = 3f;
    [Header("World")]
    public GameObject world;
    [Header("Move throught world")]
    float moveStepDuration = 0.1f;
    float moveStepCount;//Сколько ступенек есть
    /// <summary>
    /// Current room, 0..worldCount-1; the slide states change it and SetWorldState clamps it.
    /// </summary>
    int worldIndex;
    int worldCount = 7;
    [Header("Animation")]
    float flickerDuration;//Duration
    float flickerFlickDuration;//FlickFrequency
    bool flickering;//Is active
    /// <summary>
    /// Whether onScreen is left active when the flicker ends: TurnOn passes true, TurnOff false.
    /// </summary>
    bool flickerEndOn = true;
    public List<Sprite> aniInvisible;
    float typingLetterDuration;//Typing animation
    [Header("Buttons")]
    public GameObject buttonDive, buttonJump, buttonAction;
    /// <summary>
    /// Captured in Start so Update can shrink pressed buttons relative to their original scale and
    /// move the Dive and Action graphics between their two home positions.
    /// </summary>
    Vector3 buttonDiveHomePos, buttonActionHomePos, buttonsHomeScale;
    public scrAnimateSpriteList snailAnimator;
    [Header("Snail")]
    public List<string> happyTexts = new List<string>();
    public List<Sprite> aniHappy;
    public List<Sprite> aniOK;
    public List<Sprite> aniSad;
    public List<string> sleepTexts = new List<string>();
    public List<Sprite> aniSleep;
    public enum Moods
    {
        sad, OK, happy, sleep
    }
    /// <summary>
    /// Set only by SetupSnailMood; Shop reads it to decide whether to open.
    /// </summary>
    public Moods mood = Moods.happy;
    /// <summary>
    /// Ticks with the other counters and wraps from 300 back to 0. Values above 210 put the pet to
    /// sleep, so it sleeps for ticks 211..299 of each 300-tick cycle, about 18 real seconds out of
    /// every 60 at the 5x rate.
    /// </summary>
    public float sleepTimer;
    public AudioClip sndSnailHappy, sndSnailOK, sndSnailSad, sndSnailSleep;
    [Header("Toilet")]
    public List<scrAnimateSpriteList> poops;
    public List<Sprite> aniPoop;
    public List<Sprite> aniPoopDestroy;
    /// <summary>
    /// Hits on the current top poop; reset on entering the toilet and after each poop is removed.
    /// </summary>
    int poopHits;
    public AudioClip sndSnailDestroy;
    [Header("Kitchen")]
    public Image imgFood;
    public Sprite sprFoodEmpty, sprFoodFull;
    public AudioClip sndSnailFeed;
    [Header("Game")]
    public scrAnimateSpriteList gameImage;
    public scrAnimateSpriteList gameBallImage;
    public List<Sprite> aniGameWait;
    public List<Sprite> aniGameBall;
    public List<Sprite> aniGameHit;
     public List<Sprite> aniGameBallSky;
    public AudioClip sndBlip, sndBeep, sndHit, sndMiss;
    /// <summary>
    /// Counts down one ball-animation frame, so a blip or beep sounds once per frame during the
    /// pitch.
    /// </summary>
    float gameBeepTimer;
    /// <summary>
    /// Sport room phases: wait (random delay), ball (pitch animation), hit (swing animation) and
    /// evaluate (result shown for 2 s), then back to wait.
    /// </summary>
    enum GameStates
    {
        wait, ball, hit, evaluate
    }
    GameStates gameState = GameStates.wait;
    /// <summary>
    /// Entry flag for the sport phases, used the same way stateStart is used for the main states.
    /// </summary>
    bool gameStateStart = true;
    /// <summary>
    /// 0 means a miss; 1..4 are hit grades, added to happiness in evaluate.
    /// </summary>
    int gameScore;
    bool shopIsOpen;
    public Image shopImage;
    /// <summary>
    /// Index into clothes and priceList of the item on offer, chosen on shop entry.
    /// </summary>
    int clothingForSale;
    /// <summary>
    /// Counts Jump presses in the open shop: 0..2 step through the dialogue, 3 attempts the
    /// purchase, and anything higher shows the closing message.
    /// </summary>
    int clothingPresses;
    [Header("Shop")]
    public List<Sprite> clothes = new List<Sprite>();
    /// <summary>
    /// Rebuilt from the save flags by SetupBoughtClothes. Its values are indexes into clothes in
    /// ascending order, and snailCurrentClothes indexes into this list, not into clothes.
    /// </summary>
    public List<int> boughtClothes = new List<int>();
    public List<int> unboughtClothes = new List<int>();
    /// <summary>
    /// Indexed by the clothes index; the prices are compared with and deducted from snailSteps.
    /// </summary>
    public List<int> priceList = new List<int>();
    [Header("Wardrobe")]
    public Image wardrobeImage;
    public Image clothingImage;
    /// <summary>
    /// Button home scale and positions must be read here, before Update starts scaling and moving
    /// the buttons. Random.Range with int arguments excludes the upper bound, so sleepTimer starts
    /// anywhere from 0 to 299.
    /// </summary>
    void Start()
    {
        SwitchState(States.turnOn);
        instance = this;
        pixelSize = worldWidth / 32;
        buttonsHomeScale = buttonDive.transform.localScale;
        buttonDiveHomePos = buttonDive.transform.localPosition;
        buttonActionHomePos = buttonAction.transform.localPosition;
        textMesh.text = "";
        sleepTimer = Random.Range(0, 300);
    }

    /// <summary>
    /// Each frame advances the pet timers, decides the power state, handles room navigation,
    /// updates the button visuals and the speech bubble, and then runs the current state's handler.
    /// A state switched to earlier in this method therefore runs its entry block in the same frame.
    /// </summary>
    void Update()
    {
        HandleTimers();
        // alwaysOn only forces the device on; nothing in this branch turns it off.
        if(alwaysOn)
        {
            if(state == States.off)
            {
                SwitchState(States.turnOn);
            }
        }
        else
        {
            // Power is re-evaluated only while the player controller exists, no textbox is showing
            // and no scrNoTrainSnail exists; otherwise the device keeps its current state.
            if(KinematicCharacterController.Core.MyCharacterController.instance!=null && !KinematicCharacterController.Core.scrTextbox.instance.isOn && !scrNoTrainSnail.exists)
            {
                // Sitting always turns the device on; otherwise snailShouldBeOn decides. The off
                // branch skips states that are already off or turning off, because switching again
                // every frame would reset stateStart and rerun TurnOff's save and flicker.
                if(KinematicCharacterController.Core.MyCharacterController.instance.state == KinematicCharacterController.Core.MyCharacterController.States.Sitting)
                {
                    if(state == States.off)
                    {
                        SwitchState(States.turnOn);
                    }
                }
                else
                {
                    if(KinematicCharacterController.Core.scrTrainManager.snailShouldBeOn)
                    {
                        if(state == States.off)
                        {
                            SwitchState(States.turnOn);
                        }
                    }
                    else
                    {
                        if(state != States.off && state != States.turnOff)
                        {
                            SwitchState(States.turnOff);
                        }
                    }
                }
            }
        }
        
        // Navigation is ignored during power changes, slides and levelUp, so a slide always
        // finishes its eight steps before another can start. Left is refused at room 0 and right
        // at room worldCount-1.
        if(state != States.off && state != States.turnOff && state != States.turnOn && state != States.moveRight && state != States.moveLeft && state != States.levelUp)
        {
            // Keyboard input and other input types use opposite buttons for left and right.
            if(scrDeviceManager.inputType == scrDeviceManager.InputTypes.keyboard)
            {
                if(GameInput.GetButtonDown("Action", GameInputFilter.GAME))
                {
                    if(worldIndex > 0)
                    {
                        SwitchState(States.moveLeft);
                    }
                    
                }
                if(GameInput.GetButtonDown("Dive", GameInputFilter.GAME))
                {
                    if(worldIndex < worldCount - 1)
                    {
                        SwitchState(States.moveRight);
                    }
                }                    
            }
            else
            {
                if(GameInput.GetButtonDown("Dive", GameInputFilter.GAME))
                {
                    if(worldIndex > 0)
                    {
                        SwitchState(States.moveLeft);
                    }
                    
                }
                if(GameInput.GetButtonDown("Action", GameInputFilter.GAME))
                {
                    if(worldIndex < worldCount - 1)
                    {
                        SwitchState(States.moveRight);
                    }
                }                    
            }
        } 
        // A held button is drawn at 80% of its home scale.
        if(GameInput.GetButton("Dive", GameInputFilter.GAME)){
            buttonDive.transform.localScale = buttonsHomeScale * 0.8f;
        }
        else
        {
            buttonDive.transform.localScale = buttonsHomeScale;
        }
        if(GameInput.GetButton("Jump", GameInputFilter.GAME)){
            buttonJump.transform.localScale = buttonsHomeScale * 0.8f;
        }
        else
        {
            buttonJump.transform.localScale = buttonsHomeScale;
        }
        if(GameInput.GetButton("Action", GameInputFilter.GAME)){
            buttonAction.transform.localScale = buttonsHomeScale * 0.8f;
        }
        else
        {
            buttonAction.transform.localScale = buttonsHomeScale;
        }
        // Under keyboard input the Dive and Action graphics trade home positions, which mirrors
        // the swapped navigation bindings above.
        if(scrDeviceManager.inputType == scrDeviceManager.InputTypes.keyboard)
        {
            buttonDive.transform.localPosition = buttonActionHomePos;
            buttonAction.transform.localPosition = buttonDiveHomePos;
        }
        else
        {
            buttonDive.transform.localPosition = buttonDiveHomePos;
            buttonAction.transform.localPosition = buttonActionHomePos;
        }
        // The speech bubble is shown only in the snail room.
        if(state == States.snail)
        {
            bubble.enabled = true;
        }
        else
        {
            bubble.enabled = false;
        }
        switch(state)
        {
            case States.off: Off(); break;
            case States.turnOff: TurnOff(); break;
            case States.turnOn: TurnOn(); break;
            case States.moveRight: MoveRight(); break;
            case States.moveLeft: MoveLeft(); break;
            case States.snail: Snail(); break;
            case States.kitchen: Kitchen(); break;
            case States.toilet: Toilet(); break;
            case States.sport: Sport(); break;
            case States.shop: Shop(); break;
            case States.wardrobe: Wardrobe(); break;
            case States.wallet: Wallet(); break;
            case States.music: Music(); break;
            case States.school: School(); break;
            default: Debug.LogError("Unknown state");break;
                
        }
    }
    /// <summary>
    /// Runs every frame, in every state including off, as long as a save manager exists. Each tick
    /// (secondTimer reaching 1) adds one to the happiness, hunger and poop counters in the save
    /// data and to sleepTimer, then applies their thresholds.
    /// </summary>
    void HandleTimers()
    {
        if(scrGameSaveManager.instance!=null)
        {
            secondTimer += Time.deltaTime * testMultiplier;
            if(secondTimer >= 1f)
            {
                scrGameSaveManager.instance.gameData.generalGameData.snailHappyTimer++;
                scrGameSaveManager.instance.gameData.generalGameData.snailHungerTimer++;
                scrGameSaveManager.instance.gameData.generalGameData.snailPoopTimer++;
                sleepTimer++;
                if(sleepTimer >= 300f)
                {
                    sleepTimer = 0;
                }
                // The counter must exceed 180, so happiness drops by one every 181 ticks (about 36
                // real seconds at the 5x rate) and is clamped to 0..50.
                if(scrGameSaveManager.instance.gameData.generalGameData.snailHappyTimer>30*6)
                {
                    scrGameSaveManager.instance.gameData.generalGameData.snailHappyTimer = 0;
                    scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints--;
                    scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints = Mathf.Clamp(scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints,0,50);

                }
                // A new poop appears when the counter passes 300, up to three. In the toilet or
                // during a slide the counter keeps growing without resetting, so a poop is added
                // on the first tick after leaving.
                if(state != States.toilet && state != States.moveLeft && state != States.moveRight&&scrGameSaveManager.instance.gameData.generalGameData.snailPoopTimer > 300)
                {
                    scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount++;
                    scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount = Mathf.Clamp(scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount,0,3);
                    scrGameSaveManager.instance.gameData.generalGameData.snailPoopTimer = 0;
                }
                // Past 600 ticks the pet is marked hungry. If the bowl is full and the player is
                // not in the kitchen or sliding, the food is eaten at once: the bowl empties, the
                // counter restarts and hunger clears. With an empty bowl the flag stays set and is
                // checked again every tick.
                if(scrGameSaveManager.instance.gameData.generalGameData.snailHungerTimer>600)
                {
                    scrGameSaveManager.instance.gameData.generalGameData.snailHungry = true;
                    if(state != States.moveLeft && state != States.moveRight && state != States.kitchen&& scrGameSaveManager.instance.gameData.generalGameData.snailFood == true)
                    {
                        scrGameSaveManager.instance.gameData.generalGameData.snailFood = false;
                        scrGameSaveManager.instance.gameData.generalGameData.snailHungerTimer = 0;
                        scrGameSaveManager.instance.gameData.generalGameData.snailHungry = false;
                        // snailFood was just set to false, so this takes the empty-bowl sprite.
                        if(scrGameSaveManager.instance.gameData.generalGameData.snailFood)
                        {
                            imgFood.sprite = sprFoodFull;
                        }
                        else
                        {
                            imgFood.sprite = sprFoodEmpty;
                        }
                    }

                }
                secondTimer = 0;
            }
            
        }
    }
    /// <summary>
    /// Keeps the hider hidden every frame while off; only Update's power logic moves out of this
    /// state.
    /// </summary>
    void Off()
    {
        hider.visible = false;
    }
    /// <summary>
    /// Entry blanks the text, starts a flicker that ends with the screen off, saves the game and
    /// stops audio. The state then waits for the flicker coroutine to clear flickering before it
    /// settles in off.
    /// </summary>
    void TurnOff()
    {
        if(stateStart)
        {
            textMesh.text = "";
            Flicker(false);
            scrGameSaveManager.instance.SaveGame();
            audioSource.Stop();
            stateStart = false;
        }
        if(!flickering)
        {
            audioSource.Stop();
            SwitchState(States.off);
        }
    }
    /// <summary>
    /// The ?. operator skips the call when audioSource is null.
    /// </summary>
    void ForceAudioOff()
    {
        audioSource?.Stop();
    }
    /// <summary>
    /// Entry resets the view to room 0, hides onScreen, starts a flicker that ends with it shown,
    /// and refreshes every room's visuals from the save data before the player can slide to them.
    /// The text is cleared every frame until the flicker ends. That erases the message
    /// SetupSnailMood just typed, and the snail state sets it again on entry.
    /// </summary>
    void TurnOn()
    {
        if(stateStart)
        {
            hider.visible = true;
            worldIndex = 0;
            world.transform.localPosition = new Vector3(0,0,0);
            textMesh.text = "";
            onScreen.SetActive(false);
            Flicker(true);
            stateStart = false;
            if(scrGameSaveManager.instance.gameData.generalGameData.snailFood)
            {
                imgFood.sprite = sprFoodFull;
            }
            else
            {
                imgFood.sprite = sprFoodEmpty;
            }
            SetupSnailMood();
            SetupPoopAnimations();
            gameBallImage.ChangeAnimation(aniInvisible);
            SetupBoughtClothes();
            shopImage.sprite = aniInvisible[0];
            SetupCurrentClothing();
            gameImage.loop = false;
        }
        textMesh.text = "";
        if(!flickering)
        {
            SwitchState(States.snail);
        }
    }
    /// <summary>
    /// worldIndex is advanced at entry, so SetWorldState at the end sees the destination room. Each
    /// step moves the world left by 4 * pixelSize, and eight steps give 32 * pixelSize =
    /// worldWidth, one full room; at the default width that is 8 * 15.625 = 125.
    /// </summary>
    void MoveRight()
    {
        if(stateStart)
        {
            timer = 0;
            moveStepCount = 0;
            worldIndex += 1;
            SetupPoopAnimations();
            gameImage.ChangeAnimation(aniGameWait);
            stateStart = false;
        }
        textMesh.text = "";
        timer += Time.deltaTime;
        // timer is reset to 0 rather than reduced, so at most one step happens per frame and the
        // slide takes longer at low frame rates.
        if(timer >= moveStepDuration)
        {
            world.transform.localPosition = world.transform.localPosition - new Vector3(pixelSize*4,0,0);
            moveStepCount++;
            timer = 0;
        }
        // SetWorldState enters the room state and snaps the position, so float drift from the
        // steps is discarded.
        if(moveStepCount >= 8)
        {
            SetWorldState();
        }
    }
    /// <summary>
    /// Mirrors MoveRight: worldIndex drops at entry and the world moves right by the same steps. It
    /// also refreshes the mood and clothing visuals, which MoveRight does not.
    /// </summary>
    void MoveLeft()
    {
        if(stateStart)
        {
            timer = 0;
            moveStepCount = 0;
            worldIndex -= 1;
            SetupPoopAnimations();
            SetupSnailMood();
            gameImage.ChangeAnimation(aniGameWait);
            SetupCurrentClothing();
            stateStart = false;
        }
        textMesh.text = "";
        timer += Time.deltaTime;
        if(timer >= moveStepDuration)
        {
            world.transform.localPosition = world.transform.localPosition + new Vector3(pixelSize*4,0,0);
            moveStepCount++;
            timer = 0;
        }
        if(moveStepCount >= 8)
        {
            SetWorldState();
        }
    }
    /// <summary>
    /// Entry recomputes the mood and its message from the current save data and plays the matching
    /// sound; after that the state waits for navigation or a power change.
    /// </summary>
    void Snail()
    {
        if(stateStart)
        {
            SetupSnailMood();
            switch(mood)
            {
                case Moods.sad:
                {
                    audioSource.clip = sndSnailSad;
                    audioSource.Play();
                    break;
                }
                case Moods.OK:
                {
                audioSource.clip = sndSnailOK;
                audioSource.Play();
                break;
                }
                case Moods.happy:
                {
                    audioSource.clip = sndSnailHappy;
                    audioSource.Play();
                    break;
                }
                case Moods.sleep:
                {
                    audioSource.clip = sndSnailSleep;
                    audioSource.Play();
                    break;

                }
            }
            if(mood == Moods.sleep)
            {
                if(!audioSource.isPlaying)
                {
                    audioSource.clip = sndSnailSleep;
                    audioSource.Play();
                }
            }
            stateStart = false;
        }
    }
    /// <summary>
    /// Jump fills the bowl only when it is empty. HandleTimers eats the food later, once hunger
    /// passes 600 ticks and the player is outside the kitchen.
    /// </summary>
    void Kitchen()
    {
        if(stateStart)
        {
            ChangeText("КУХНЯ",0.06f);
            stateStart = false;
        }
        if(GameInput.GetButtonDown("Jump", GameInputFilter.GAME))
        {
            if(scrGameSaveManager.instance.gameData.generalGameData.snailFood == false)
            {
                scrGameSaveManager.instance.gameData.generalGameData.snailFood = true;
                imgFood.sprite = sprFoodFull;
                audioSource.clip = sndSnailFeed;
                audioSource.Play();
            }
        }
    }
    /// <summary>
    /// Jump always hits the topmost visible poop, at index snailPoopCount-1, so poops are removed
    /// from the last one down.
    /// </summary>
    void Toilet()
    {
        if(stateStart)
        {
            ChangeText("ТУАЛЕТ",0.06f);
            // Hits and poop visuals reset on entry, so a poop left half destroyed starts again
            // from zero hits.
            poopHits = 0;
            SetupPoopAnimations();
            stateStart = false;
        }
        if(scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount > 0)
        {
            if(GameInput.GetButtonDown("Jump", GameInputFilter.GAME))
            {
                poops[scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount-1].ChangeAnimation(aniPoopDestroy);
                poops[scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount-1].frameDuration = -1;
                poopHits++;
                // The hit count drives the destroy animation: the first hit shows frame 0 and the
                // eighth shows frame 7.
                poops[scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount-1].currentFrame = poopHits-1;
                // The eighth hit hides the poop, decrements the count and resets hits, so the next
                // Jump starts on the poop below. With 2 poops, for example, eight presses clear
                // poops[1] and the count becomes 1.
                if(poopHits > 7)
                {
                    poops[scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount-1].ChangeAnimation(aniInvisible);
                    scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount--;
                    poopHits = 0;
                }
                audioSource.clip = sndSnailDestroy;
                audioSource.Play();
            }
        }

    }
    /// <summary>
    /// A timing game: after a random wait a pitch animation plays, and Jump pressed while it is on
    /// frame 3 scores 1 to 4; a press at any other time is a miss. The inner switch drives the
    /// phases, with gameStateStart as their entry flag.
    /// </summary>
    void Sport()
    {
        if(stateStart)
        {
            ChangeText("ИГРА",0.06f);
            gameState = GameStates.wait;
            gameStateStart = true;
            gameBallImage.ChangeAnimation(aniInvisible);
            gameImage.loop = false;
            gameBallImage.Play();
            stateStart = false;
        }
        // The wait branch moves straight to hit, so the ball check after it is false for the same
        // press. A swing during wait therefore keeps score 0 and counts as a miss.
        if(GameInput.GetButtonDown("Jump", GameInputFilter.GAME))
        {
            if(gameState == GameStates.wait)
            {
                gameStateStart = true;
                gameScore = 0;
                gameState = GameStates.hit;
            }
            if(gameState == GameStates.ball)
            {
                gameStateStart = true;
                gameState = GameStates.hit;
                // Graded by the animator's timer on frame 3: below 0.2 gives 4, below 0.4 gives 3,
                // below 0.6 gives 2, and anything else gives 1. A press at timer 0.35, for
                // example, scores 3. A press on frames 0-2 keeps the 0 set on ball entry.
                if(gameImage.currentFrame == 3)
                {
                    if(gameImage.timer < 0.2f)
                    {
                        gameScore = 4;
                    }
                    else if(gameImage.timer < 0.4f)
                    {
                        gameScore = 3;
                    }
                    else if(gameImage.timer < 0.6f)
                    {
                        gameScore = 2;
                    }
                    else
                    {
                        gameScore = 1;
                    }
                    gameBallImage.ChangeAnimation(aniGameBallSky);
                    gameBallImage.frameDuration = 0.3f;
                    gameBallImage.loop = false;
                    gameBallImage.Play();
                }
            }
        }    
        switch(gameState)
        {
            case GameStates.wait:
            {
                if(gameStateStart)
                {
                    ChangeText("ИГРАЕМ\nВеселье: " + scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints.ToString(),0.06f);
                    // The int overload of Random.Range gives a whole delay of 1 to 4 seconds.
                    timer = Random.Range(1, 5);
                    gameImage.ChangeAnimation(aniGameWait);
                    gameImage.loop = false;
                    gameImage.Play();
                    gameStateStart = false;
                }
                timer -= Time.deltaTime;
                if(timer <= 0)
                {
                    gameStateStart = true;
                    gameState = GameStates.ball;
                }
                break;
            }
            case GameStates.ball:
            {
                if(gameStateStart)
                {
                    gameImage.ChangeAnimation(aniGameBall);
                    // Each pitch gets a random per-frame duration between 0.2 and 1 s, and
                    // gameBeepTimer uses the same value so the sounds follow the frames.
                    gameImage.frameDuration = Random.Range(0.2f,1f);
                    gameImage.loop = false;
                    gameImage.Play();
                    gameScore = 0;
                    audioSource.clip = sndBlip;
                    audioSource.Play();
                    gameStateStart = false;
                    gameBeepTimer = gameImage.frameDuration;
                }
                gameBeepTimer -= Time.deltaTime;
                // Blip on frames 0-1, beep on frame 2, silence from frame 3 on.
                if(gameBeepTimer <= 0)
                {
                    if(gameImage.currentFrame < 2)
                    {
                        audioSource.clip = sndBlip;
                        audioSource.Play();
                    }
                    else if(gameImage.currentFrame < 3)
                    {
                        audioSource.clip = sndBeep;
                        audioSource.Play();
                    }
                    gameBeepTimer = gameImage.frameDuration;
                }
                
                // A pitch that ends without a swing goes to evaluate with score 0, a miss.
                if(!gameImage.isPlaying)
                {
                    gameStateStart = true;
                    gameState = GameStates.evaluate;
                }
                break;
            }
            case GameStates.hit:
            {
                if(gameStateStart)
                {
                    gameImage.ChangeAnimation(aniGameHit);
                    gameImage.frameDuration = 0.05f;
                    gameImage.frameDuration = 0.05f;
                    gameImage.loop = false;
                    gameImage.Play();
                    if(gameScore > 0)
                    {
                        audioSource.clip = sndHit;
                        audioSource.Play();
                    }
                    else
                    {
                        audioSource.clip = sndMiss;
                        audioSource.Play();
                    }
                    gameStateStart = false;
                }
                if(!gameImage.isPlaying)
                {
                    gameStateStart = true;
                    gameState = GameStates.evaluate;
                }
                break;
            }
            case GameStates.evaluate:
            {
                if(gameStateStart)
                {
                    // Hit grades add gameScore to snailHappyPoints. Only the decay in HandleTimers
                    // clamps to 0..50, so this addition can lift the total above 50 until the next
                    // decay.
                    switch(gameScore)
                    {
                        case 4:ChangeText("Хоумран!\nВеселье +4",0.06f);scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints += gameScore;break;
                        case 3:ChangeText("Трипл!\nВеселье +3",0.06f);scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints += gameScore;break;
                        case 2:ChangeText("Дабл!\nВеселье +2",0.06f);scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints += gameScore;break;
                        case 1:ChangeText("Сингл!\nВеселье +1",0.06f);scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints += gameScore;break;
                        default:ChangeText("Промах",0.06f);break;
                    }
                    gameImage.ChangeAnimation(aniGameWait);
                    gameImage.loop = false;
                    gameImage.Play();
                    // The result stays on screen for 2 s before the next wait.
                    timer = 2f;
                    gameStateStart = false;
                }
                timer -= Time.deltaTime;
                if(timer <= 0)
                {
                    gameStateStart = true;
                    gameState = GameStates.wait;
                }
                break;
            }
        }
    }
    /// <summary>
    /// Entry sets the shop's status once: empty when nothing is left to buy, open only when the
    /// last computed mood is happy, closed otherwise. Mood is not recomputed here, so it reflects
    /// the last SetupSnailMood call (power-on, the snail room or a left slide).
    /// </summary>
    void Shop()
    {
        if(stateStart)
        {
            if(unboughtClothes.Count == 0)
            {
                shopIsOpen = false;
                ChangeText("МАГАЗИН\n-пуст-",0.06f);
            }
            else if(mood == Moods.happy)
            {
                shopIsOpen = true;
                ChangeText("МАГАЗИН\n-открыт-",0.06f);
                SetupBoughtClothes();
                // One random unbought item is offered per visit, and a new visit can offer a
                // different one; the empty-list case was handled above, so the range is valid.
                clothingForSale = unboughtClothes[Random.Range(0,unboughtClothes.Count)];
                shopImage.sprite = clothes[clothingForSale];
                clothingPresses = 0;
            }
            else
            {
                shopIsOpen = false;
                ChangeText("МАГАЗИН\n-закрыт-",0.06f);
            }
            stateStart = false;
        }
        if(shopIsOpen)
        {
            if(GameInput.GetButtonDown("Jump", GameInputFilter.GAME))
            {
                
                // The fourth press (clothingPresses 3) makes the purchase attempt. Whether it
                // succeeds or fails, later presses only show the closing message, so a retry needs
                // a new visit.
                switch(clothingPresses)
                {
                    case 0: ChangeText("Цена:\n$" + priceList[clothingForSale].ToString(),0.06f);
                            audioSource.clip = sndBlip;
                            audioSource.Play();
                            break;
                    case 1: ChangeText("Купить?",0.06f);
                            audioSource.clip = sndBlip;
                            audioSource.Play();
                            break;
                    case 2: ChangeText("Уверены?\n-$" + priceList[clothingForSale].ToString(),0.06f);
                            audioSource.clip = sndBlip;
                            audioSource.Play();
                            break;
                    case 3: 
                                // snailSteps is the money balance. The save's flag list is padded
                                // to 33 entries before indexing, then the item is marked bought,
                                // the price deducted and IsDirty set.
                                if(scrGameSaveManager.instance.gameData.generalGameData.snailSteps >= priceList[clothingForSale])
                                {
                                    ChangeText("Куплено!",0.06f);
                                    while(scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes.Count <= 32)
                                    {
                                        scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes.Add(false);
                                    }
                                    scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes[clothingForSale] = true;
                                    scrGameSaveManager.instance.gameData.generalGameData.snailSteps -= priceList[clothingForSale];
                                    scrGameSaveManager.IsDirty = true;
                                    // The local lists are updated too, so the wardrobe can cycle
                                    // to the new item without rebuilding them first.
                                    try
                                    {
                                        if(!boughtClothes.Contains(clothingForSale))
                                        {
                                            boughtClothes.Add(clothingForSale);
                                        }
                                        if(unboughtClothes.Contains(clothingForSale))
                                        {
                                            unboughtClothes.Remove(clothingForSale);
                                        }
                                    }
                                    catch(System.Exception e)
                                    {
                                        Debug.LogError(e);
                                    }
                                    audioSource.clip = sndSnailFeed;
                                    audioSource.Play();
                                    shopImage.sprite = aniInvisible[0];
                                }
                                else
                                {
                                    ChangeText("Не хватает денег!",0.06f);
                                    audioSource.clip = sndMiss;
                                    audioSource.Play();
                                }
                                
                            break;
                    default: ChangeText("Заходите ещё!",0.06f);break;
                }
                clothingPresses++;
            }
        }
    }
    /// <summary>
    /// Jump steps snailCurrentClothes through the bought list and wraps to 0. With nothing bought,
    /// Count-1 is -1, so the index resets to 0 and SetupCurrentClothing leaves the sprites
    /// unchanged.
    /// </summary>
    void Wardrobe()
    {
        if(stateStart)
        {
            ChangeText("ГАРДЕРОБ",0.06f);
            SetupCurrentClothing();
            stateStart = false;
        }
        if(GameInput.GetButtonDown("Jump", GameInputFilter.GAME))
        {
            scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes++;
            if(scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes > boughtClothes.Count - 1)
            {
                scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes = 0;
            }
            scrGameSaveManager.IsDirty = true;
            SetupCurrentClothing();
            audioSource.clip = sndBlip;
            audioSource.Play();
        }
    }
    /// <summary>
    /// The balance is read once on entry and does not update while the room is shown.
    /// </summary>
    void Wallet()
    {
        if(stateStart)
        {
            ChangeText("В кошельке\n$" + scrGameSaveManager.instance.gameData.generalGameData.snailSteps.ToString(),0.06f);
            stateStart = false;
        }
    }
    /// <summary>
    /// Shows only a title, and SetWorldState has no room index for this state.
    /// </summary>
    void School()
    {
        if(stateStart)
        {
            ChangeText("ШКОЛА",0.06f);
            stateStart = false;
        }
    }
    /// <summary>
    /// Shows only a title, and SetWorldState has no room index for this state.
    /// </summary>
    void Music()
    {
        if(stateStart)
        {
            ChangeText("МУЗЫКА",0.06f);
            stateStart = false;
        }
    }

    /// <summary>
    /// Sets only the state and its entry flag; the handler's setup runs on the next dispatch from
    /// Update. Switching to the current state again reruns its setup.
    /// </summary>
    public void SwitchState(States newState)
    {
        stateStart = true;
        state = newState;
    }
    /// <summary>
    /// Clamps worldIndex, enters that room's state and snaps the world to -worldIndex * worldWidth;
    /// index 3, for example, enters sport with the world at x = -375. After the clamp the default
    /// branch cannot be reached.
    /// </summary>
    public void SetWorldState()
    {
        worldIndex = Mathf.Clamp(worldIndex,0,worldCount-1);
        switch(worldIndex)
            {
                case 0: SwitchState(States.snail);break;
                case 1: SwitchState(States.kitchen);break;
                case 2: SwitchState(States.toilet);break;
                case 3: SwitchState(States.sport);break;
                case 4: SwitchState(States.shop);break;
                case 5: SwitchState(States.wardrobe);break;
                case 6: SwitchState(States.wallet);break;
                default: SwitchState(States.snail);break;
            }            
        world.transform.localPosition = new Vector3(-worldIndex*worldWidth,0,0);
    }
    /// <summary>
    /// The parameters go through fields because the coroutine is started by name, which passes no
    /// arguments. With the defaults the screen toggles every 0.1 s for 1 s, about ten toggles.
    /// </summary>
    void Flicker(bool endOn, float duration = 1f, float flickDuration = 0.1f)
    {
        flickerDuration = duration;
        flickerFlickDuration = flickDuration;
        flickerEndOn = endOn;
        StartCoroutine("FlickerScreenCoroutine");
    }
    /// <summary>
    /// flickering stays true until the final on/off state is applied; TurnOn and TurnOff wait on
    /// it.
    /// </summary>
    IEnumerator FlickerScreenCoroutine()
    {
        float timer = flickerDuration;
        float flickTimer = flickerFlickDuration;
        flickering = true;
        while(timer>0)
        {
            timer-=Time.deltaTime;
            flickTimer-=Time.deltaTime;
            if(flickTimer <= 0)
            {
                flickTimer = flickerFlickDuration;
                onScreen.SetActive(!onScreen.activeSelf);
            }
            yield return null;
        }
        onScreen.SetActive(flickerEndOn);
        flickering = false;

    }
    /// <summary>
    /// Reveals one more character each typingLetterDuration until 300 are visible, and keeps
    /// running after a shorter text is fully shown. At 0.06 s, a five-letter title is complete in
    /// about 0.3 s.
    /// </summary>
    IEnumerator TypeTextCoroutine()
    {
        float timer = typingLetterDuration;
        while(textMesh.maxVisibleCharacters < 300)
        {
            timer-=Time.deltaTime;
            if(timer<=0)
            {
                timer=typingLetterDuration;
                textMesh.maxVisibleCharacters++;
            }
            yield return null;
        }
    }
    /// <summary>
    /// The visible count is reset before the text is swapped, so the new text starts hidden.
    /// StopCoroutine with a string stops coroutines started under that name, so only one typing
    /// loop runs at a time.
    /// </summary>
    void ChangeText(string newText, float newTypingLetterDuration = 0.06f)
    {
        typingLetterDuration = newTypingLetterDuration;
        textMesh.maxVisibleCharacters = 0;
        textMesh.text = newText;
        StopCoroutine("TypeTextCoroutine");
        StartCoroutine("TypeTextCoroutine");
    }
    /// <summary>
    /// Shows the first snailPoopCount poop slots and hides the rest; setting frameDuration back to
    /// 0.2 undoes the value the toilet applies while a poop is being hit.
    /// </summary>
    void SetupPoopAnimations()
    {
        for(int i = 0; i < poops.Count; i++)
        {
            if(scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount > i)
            {
                poops[i].ChangeAnimation(aniPoop);
            }
            else
            {
                poops[i].ChangeAnimation(aniInvisible);
            }
            poops[i].frameDuration = 0.2f;
            
        }
    }
    /// <summary>
    /// Checks conditions in priority order and the first match wins: asleep (sleepTimer &gt; 210),
    /// three poops (sad), hungry (sad), two poops (OK), happiness under 5 (OK), otherwise happy. A
    /// hungry pet with 3 poops, for example, shows the smell message, not the hunger one. Each
    /// branch sets text, animation and mood together.
    /// </summary>
    void SetupSnailMood()
    {
        if(sleepTimer > 210)
        {
            ChangeText(sleepTexts[Random.Range(0,sleepTexts.Count - 1)],0.06f);
            snailAnimator.ChangeAnimation(aniSleep);
            mood = Moods.sleep;            
        }
        else
        {
            if(scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount>2)
                {
                    ChangeText("Дома плохо пахнет.",0.06f);
                    snailAnimator.ChangeAnimation(aniSad);
                    mood = Moods.sad;
                }
                else
                {
                    if(scrGameSaveManager.instance.gameData.generalGameData.snailHungry)
                    {
                        ChangeText("Я голодная!",0.06f);
                        snailAnimator.ChangeAnimation(aniSad);
                        mood = Moods.sad;
                    }
                    else
                    {
                        if(scrGameSaveManager.instance.gameData.generalGameData.snailPoopCount>1)
                        {
                            ChangeText("Пахнет?",0.06f);
                            snailAnimator.ChangeAnimation(aniOK);
                            mood = Moods.OK;
                        }
                        else
                        {
                            if(scrGameSaveManager.instance.gameData.generalGameData.snailHappyPoints < 5)
                            {
                                ChangeText("Мне скучно",0.06f);
                                snailAnimator.ChangeAnimation(aniOK);
                                mood = Moods.OK;
                            }
                            else
                            {
                                ChangeText(happyTexts[Random.Range(0,happyTexts.Count - 1)],0.06f);
                                snailAnimator.ChangeAnimation(aniHappy);
                                mood = Moods.happy;
                            }
                        }
                    }
                }
        }
        
    }
    /// <summary>
    /// Rebuilds both index lists from the save's per-item flags. The save list is first padded to
    /// at least 32 entries, so indexing by clothes position stays inside it for up to 32 items.
    /// </summary>
    void SetupBoughtClothes()
    {
        boughtClothes = new List<int>();
        unboughtClothes = new List<int>();
        boughtClothes.Clear();
        unboughtClothes.Clear();
         while(scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes.Count < 32)
        {
            scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes.Add(false);
        }
        for(int i = 0; i < clothes.Count;i++)
        {
            if(scrGameSaveManager.instance.gameData.generalGameData.snailBoughtClothes[i])
            {
                boughtClothes.Add(i);
            }
            else
            {
                unboughtClothes.Add(i);
            }
        }
    }
    /// <summary>
    /// Refreshes the lists, then shows the worn item on both the pet and the wardrobe image. If
    /// snailCurrentClothes is out of range, for example when nothing is bought, both sprites stay
    /// as they were.
    /// </summary>
    void SetupCurrentClothing()
    {
        SetupBoughtClothes();
        if(boughtClothes.Count-1 >= scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes)
        {
            clothingImage.sprite = clothes[boughtClothes[scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes]];
            wardrobeImage.sprite = clothes[boughtClothes[scrGameSaveManager.instance.gameData.generalGameData.snailCurrentClothes]];
        }
    }
}
