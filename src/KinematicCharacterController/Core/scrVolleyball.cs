/*
 * Runs a volleyball rally between the player and an opponent, with a scoreboard, a saved high
 * score, music and a reward coin. The ball flies along curves from startPoint to endPoint while a
 * 0–1 timer advances. When the ball touches the player, PassToOpponent sends it back and counts
 * the pass. When it touches an object named "opponent", PickRandomDestination aims it at a random
 * spot on the player's court. If the timer passes 1 before a touch, Update ends the rally.
 * Reaching passWinAmount switches the opponent's talk to convWin, and closing that talk spawns the
 * coin.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using KinematicCharacterController.Core;

namespace KinematicCharacterController.Core
{
    public class scrVolleyball : MonoBehaviour
    {
        [Header("State")]
        public bool crashed = true;
        public int passWinAmount;
        public int passHighscore;
        /// <summary>
        /// Stays at -1 while idle; the first player hit raises it to 0.
        /// </summary>
        public int currentPass = -1;

        [Header("Animation")]
        public float passDuration = 5;
        public float passMinHeight = 4;
        public float passMaxHeight = 8;
        /// <summary>
        /// Arc peak for the current flight, picked at random between passMinHeight and
        /// passMaxHeight on each hit.
        /// </summary>
        float passHeight = 4;
        /// <summary>
        /// Flights toward the opponent advance the timer this many times faster; 2 halves their
        /// duration.
        /// </summary>
        public float passBackMultiplier = 2;
        /// <summary>
        /// Each player hit while currentPass is below this value shortens the flight by 10%. With
        /// 5, the hits at counts -1 through 4 give six shrinks, so 5 s becomes about 2.66 s.
        /// </summary>
        public int speedIncreaseUntilThisPass = 5;
        public AnimationCurve verticalCurve;
        public AnimationCurve horizontalCurve;
        private Vector3 torque;
        public float sfxVolume = 0.6f;

        public scrHopOnBump hopper;

        scrNotificationDisplayer notificationDisplayer;
        public Notification note;

        [Header("Effects")]
        public GameObject audioOneShot;
        public GameObject hitEffect;
        public List<AudioClip> audioClips;
        public List<AudioClip> audioClipsCrash;

        public bool waterVolley;
        public AudioSource soundCount;

        [Header("Music")]
        public bool usesMusic;
        public GameObject musicObject;
        public AudioSource musicSource;

        [Header("Opponent")]
        public GameObject opponent;
        public GameObject opponentImage;
        public scrTextboxTrigger textboxTrigger;
        scrTextbox textbox;

        public string convWon;
        public string convWin;

        /// <summary>
        /// Prefab spawned once as the reward; the spawned scrObtainCoin receives myFlag.
        /// </summary>
        public GameObject coinObtainer;
        bool gotReward = false;
        string myFlag = "volley";

        public scrAnimateTextureStrip opponentAnimator;
        public Texture txrJump;
        public Texture txrIdle;
        public Texture txrWow;

        [Header("Court")]
        public Transform playerCourt;
        [Tooltip("The width of the court is draw from the court transform toward its sides.")]public float playerCourtWidth;
        [Tooltip("The length of the court is draw from the court transform toward its front and back.")] public float playerCourtLenght;

        [Header ("Scoreboard")]
        public TextMeshPro highscoreText;
        public TextMeshPro highscoreTextRight;
        public TextMeshPro scoreText;
        public TextMeshPro scoreTextRight;
        /// <summary>
        /// -1 never equals a clamped value, so the first Update always writes the scoreboard.
        /// </summary>
        int _previousHighScore = -1;
        int _previousScore = -1;
        /// <summary>
        /// One-character buffers passed to TextMeshPro SetText, so digits update without building
        /// strings.
        /// </summary>
        CharArray _highScoreCharL = new CharArray(1);
        CharArray _highScoreCharR = new CharArray(1);
        CharArray _scoreCharL = new CharArray(1);
        CharArray _scoreCharR = new CharArray(1);

        public ParticleSystem scoreboardConfetti;
        public AudioSource scoreboardAudioSource;
        public scrHopOnBump scoreboardHopper;

        private Vector3 startPoint;
        private Vector3 endPoint;

        /// <summary>
        /// Progress of the current flight, from 0 to 1. Starting at 1 leaves the ball at rest until
        /// the first hit.
        /// </summary>
        float timer = 1;
        /// <summary>
        /// Current flight duration in seconds; reset to passDuration whenever the ball has crashed.
        /// </summary>
        float newPassDuration = 5;

        bool towardOpponent = false;

        scrWorldSaveDataContainer worldData;
        bool notified = false;
        bool unnotified = false;

        public GameObject shadowForScaling;
        Vector3 shadowStartScale;
        public float shadowScalupUp = 20;


        /// <summary>
        /// The camera's own minimum vertical angle, restored whenever the ball is crashed.
        /// </summary>
        float camStartMinYAngle;

        void Start()
        {
            startPoint = transform.position;

            textbox = GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>();
            notificationDisplayer = GameObject.FindGameObjectWithTag("NoteDisplayer").GetComponent<scrNotificationDisplayer>();
            sfxSplash = GameObject.FindGameObjectWithTag("instancesSplashes").GetComponent<scrInstantiable>();
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            StartCoroutine("RemoveIfObtained");

            newPassDuration = passDuration;

            // Clamp wrapping makes values outside the keys return the end values instead of
            // looping.
            horizontalCurve.preWrapMode = WrapMode.Clamp;
            horizontalCurve.postWrapMode = WrapMode.Clamp;
            verticalCurve.preWrapMode = WrapMode.Clamp;
            verticalCurve.postWrapMode = WrapMode.Clamp;

            if (shadowForScaling != null)
            {
                shadowStartScale = shadowForScaling.transform.localScale;
            }

            // PlayerCamera.instance must exist by the time Start runs.
            camStartMinYAngle = PlayerCamera.instance.MinVerticalAngle;
        }

        void OnDrawGizmos()
        {
            if (playerCourt == null)
            {
                return;
            }
            Gizmos.color = Color.black;

            // Axis-aligned box, 5 units tall, sized by the court's width and length.
            Gizmos.DrawWireCube(playerCourt.transform.position, new Vector3(playerCourtWidth, 5, playerCourtLenght) );
        }

        void Update()
        {
            if (towardOpponent)
            {
                // Example: newPassDuration 5 and multiplier 2 make flights toward the opponent
                // take 2.5 s.
                timer += Time.deltaTime / newPassDuration * passBackMultiplier;
            }
            else
            {
                timer += Time.deltaTime / newPassDuration;
            }

            if (usesMusic)
            {
                if (crashed)
                {
                    musicObject.SetActive(false);
                }
                else
                {
                    // Plays only on the frame the music object turns on, so each new rally starts
                    // the track from the beginning.
                    if (!musicObject.activeSelf)
                    {
                        musicSource.Play();
                    }

                    musicObject.SetActive(true);
                }
            }

            // Scoreboard.
            int highscore = Mathf.Clamp(passHighscore, passWinAmount - 1, 99);
            // The shown high score is clamped between passWinAmount - 1 and 99; with passWinAmount
            // 10, a stored 3 shows as 9. The text is rebuilt only when the value changes.
            if (_previousHighScore != highscore)
            {
                // Splits the number into two digits: 47 gives 4 and 7, and a zero tens digit
                // becomes a blank, so 7 shows as " 7".
                var tens = highscore / 10;
                _highScoreCharL.Clear();
                if (tens == 0)
                {
                    _highScoreCharL.Append(' ');
                }
                else
                {
                    _highScoreCharL.Append((char)('0' + tens % 10));
                }

                var ones = highscore % 10;
                _highScoreCharR.Clear();
                _highScoreCharR.Append((char)('0' + ones % 10));

                highscoreText.SetText(_highScoreCharL);
                highscoreTextRight.SetText(_highScoreCharR);
                _previousHighScore = highscore;
            }

            // Clamped to 0–99, so the idle value -1 shows as 0.
            int score = Mathf.Clamp(currentPass, 0, 99);
            if (_previousScore != score)
            {
                var tens = score / 10;
                _scoreCharL.Clear();
                if (tens == 0)
                {
                    _scoreCharL.Append(' ');
                }
                else
                {
                    _scoreCharL.Append((char)('0' + tens % 10));
                }

                var ones = score % 10;
                _scoreCharR.Clear();
                _scoreCharR.Append((char)('0' + ones % 10));

                scoreText.SetText(_scoreCharL);
                scoreTextRight.SetText(_scoreCharR);
                _previousScore = score;
            }

            // Copies any higher high score into world data every frame.
            if (worldData.volleyHighscore < passHighscore)
            {
                worldData.volleyHighscore = passHighscore;
            }

            // Animation.
            if (timer <= 1)
            {
                // Moves the ball only while the flight is in progress.
                HandleMoveToDestination();
            }
            else
            {
                // The first frame past 1 without a hit ends the rally. Setting crashed keeps this
                // block from running again.
                if (!crashed)
                {
                    crashed = true;
                    currentPass = -1;
                    newPassDuration = passDuration;
                    CrashEffect();
                }
            }

            if (!crashed)
            {
                // Spin uses the random torque picked at each hit and stops once the ball has
                // crashed.
                transform.eulerAngles += torque * Time.deltaTime;
            }

            // Gain reward if finished.
            if (passHighscore > passWinAmount - 0.5f && gotReward == false)
            {
                // The win test uses passWinAmount - 0.5 against an int, so it means passHighscore
                // >= passWinAmount. Checking the conversation makes the sound, icon, texture and
                // notification happen only once.
                if (textboxTrigger.conversation != convWin)
                {                
                    GetComponent<AudioSource>().Play();
                    textboxTrigger.conversation = convWin;
                    textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.reward, true);

                    opponentAnimator.SetTexture(txrWow);
                    notificationDisplayer.AddNotification(note);
                }
            }
            else if (gotReward == false && crashed)
            {
                // Before the reward, an idle court shows the quest icon.
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
            }
            else
            {
                // During a rally, or after the reward, the plain talk icon is shown with false
                // passed.
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk, false);
            }

            // Gives the reward once the win conversation has been opened and closed: the textbox
            // is off, but its last conversation is convWin.
            if (!textbox.isOn && textbox.conversation == convWin && gotReward == false)
            {
                Instantiate(coinObtainer).GetComponent<scrObtainCoin>().myFlag = myFlag;
                gotReward = true;
                // Switching to convWon keeps the win dialogue and the reward from repeating.
                textboxTrigger.conversation = convWon;
                textboxTrigger.ChangeIcon(scrTextboxTrigger.IconType.talk, false);
            }

            if (textbox.isOn && textbox.conversation == convWin && unnotified == false)
            {
                // Removes the win notification once the player opens the win conversation.
                unnotified = true;
                notificationDisplayer.RemoveNotification(note);
            }

            if (crashed)
            {
                newPassDuration = passDuration;
            }

            if (shadowForScaling != null)
            {
                if (crashed)
                {
                    PlayerCamera.instance.MinVerticalAngle = camStartMinYAngle;
                }
                else
                {
                    // While a rally runs on a court with a scaling shadow, the camera's minimum
                    // vertical angle is held at 10.
                    PlayerCamera.instance.MinVerticalAngle = 10;
                }
            }
        }

        void HandleMoveToDestination()
        {
            // The horizontal curve gives the fraction of ground distance covered. The vertical
            // curve, times passHeight, adds the arc on top of a straight height blend.
            float distanceHorizontal = horizontalCurve.Evaluate(timer);
            float distanceVertical = verticalCurve.Evaluate(timer);

            if (towardOpponent)
            {
                // The target follows the opponent's live position during the flight.
                endPoint = opponent.transform.position;

                if (endPoint == Vector3.zero)
                {
                    Debug.LogError("Dumb bitch juice detected.");
                }
            }
            // Example: start y 0, end y 2, timer 0.5, vertical curve value 1 and passHeight 6 give
            // y = 1 + 6 = 7.
            transform.position = new Vector3(startPoint.x + (endPoint.x - startPoint.x) * distanceHorizontal, startPoint.y + (endPoint.y - startPoint.y) * timer + distanceVertical * passHeight, startPoint.z + (endPoint.z - startPoint.z) * distanceHorizontal); 

            // Get taller if further away.
            if (shadowForScaling != null)
            {
                float multiplier = 1;
                if (towardOpponent)
                {
                    // The timer clamped between 0.3 and 0.8 maps to 0–1. Toward the opponent the
                    // shadow stretches from 1 up to 1 + shadowScalupUp; on the way back it
                    // shrinks. With shadowScalupUp 20 and timer 0.55, the stretch is 1 + 20 * 0.5
                    // = 11.
                    multiplier = 1 * (1 + shadowScalupUp * Mathf.Clamp(timer - 0.3f, 0, 0.5f) * 2);
                }
                else
                {
                    multiplier = 1 * (1 + shadowScalupUp * (1 - (Mathf.Clamp(timer - 0.3f, 0, 0.5f) * 2) ) );
                }

                shadowForScaling.transform.localScale = new Vector3(shadowStartScale.x, shadowStartScale.y * multiplier, shadowStartScale.z);
            }
            
        }

        void PickRandomDestination()
        {
            // Starts a flight from the opponent to the player's court at normal speed.
            timer = 0;
            towardOpponent = false;
            startPoint = transform.position;

            endPoint = playerCourt.position;
            // Random offsets along the court's own right and forward axes, up to half the width
            // and half the length on each side.
            endPoint += playerCourt.right * Random.Range(-playerCourtWidth / 2, playerCourtWidth / 2);
            endPoint += playerCourt.forward * Random.Range(-playerCourtLenght / 2, playerCourtLenght / 2);

            passHeight = Random.Range(passMinHeight, passMaxHeight);

            HitEffect();

            torque = new Vector3(Random.Range(-40, 40), Random.Range(-40, 40), Random.Range(-40, 40));
            opponentAnimator.SetTexture(txrJump);
            // The opponent shows the jump texture for 0.25 s; then ResetMaterialPostHop chooses
            // the wow or idle texture.
            Invoke("ResetMaterialPostHop", 0.25f);

            hopper.Hop();
        }

        void PassToOpponent()
        {
            // A touch counts only when the ball is not already heading to the opponent and is more
            // than 10% into its flight, so one touch spanning several frames counts once.
            if (!towardOpponent && timer > 0.1f)
            {
                timer = 0;
                startPoint = transform.position;
                endPoint = opponent.transform.position;
                passHeight = Random.Range(passMinHeight, passMaxHeight);
                torque = new Vector3(Random.Range(-40, 40), Random.Range(-40, 40), Random.Range(-40, 40));

                HitEffect();

                towardOpponent = true;

                if (currentPass < speedIncreaseUntilThisPass)
                {
                    newPassDuration *= 0.9f;
                }
                crashed = false;

                // Confetti fires on the hit that beats the standing high score, if that score was
                // at least passWinAmount - 1. The fanfare plays only from passWinAmount up.
                // Example: with a win amount of 10, a high score of 9 and currentPass 9, confetti
                // fires and the record becomes 10, but no fanfare plays.
                if (passHighscore == currentPass && passHighscore >= passWinAmount - 1)
                {
                    scoreboardConfetti.Emit(12);
                    scoreboardHopper.Hop();
                    if (passHighscore >= passWinAmount)
                    {
                        scoreboardAudioSource.Play();
                    }
                }

                currentPass++;
                if (currentPass > passHighscore)
                {
                    passHighscore = currentPass;
                    // Store data.
                    worldData.gameSaveManager.gameData.worldsData[worldData.worldIndex].volleyHighscore = passHighscore;
                    worldData.gameSaveManager.SaveGame();

                }
                else
                {
                    // Hits that set no record play a count sound whose pitch rises by 0.1225 each
                    // time; CrashEffect resets it to 1.
                    soundCount.Play();
                    soundCount.pitch += 0.1225f;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // The opponent is recognised by its GameObject name, the player by its tag.
            if (other.name == "opponent")
            {
                PickRandomDestination();
                
            }
            if (other.CompareTag("CharacterController"))
            {
                PassToOpponent();
            }
        }

        void HitEffect()
        {
            GameObject sound = Instantiate(audioOneShot);
            sound.transform.position = transform.position;
            sound.GetComponent<scrAudioOneShot>().setup(audioClips, sfxVolume, Random.Range(0.5f, 1.5f));
        }

        void HitShake()
        {
            if (hitEffect != null)
            {
                GameObject effect = Instantiate(hitEffect);
                effect.transform.position = transform.position;
            }
        }

        public scrInstantiable sfxSplash;

        void CrashEffect()
        {
            soundCount.pitch = 1;

            // Water courts replace the crash sound with a wide splash and return early.
            if (waterVolley)
            {
                GameObject splash = sfxSplash.Instantiate();
                splash.GetComponent<scrSplashAnimator>().Activate();
                splash.transform.position = transform.position;
                splash.GetComponent<scrSplashAnimator>().intencity = 1;
                // Widens the splash to 5 on x and z while keeping its own y scale.
                splash.transform.localScale = new Vector3(5, splash.transform.localScale.y, 5);
                return;
            }

            GameObject sound = Instantiate(audioOneShot);
            sound.transform.position = transform.position;
            sound.GetComponent<scrAudioOneShot>().setup(audioClipsCrash, sfxVolume, Random.Range(0.3f, 1.2f));
        }

        void ResetMaterialPostHop()
        {
            // Keeps the wow texture while the win conversation is still pending.
            if (textboxTrigger.conversation == convWin)
            {
                opponentAnimator.SetTexture(txrWow);
            }
            else
            {
                opponentAnimator.SetTexture(txrIdle);
            }
            
        }

        IEnumerator RemoveIfObtained()
        {
            // Waits for world data to load, then restores the saved high score. If myFlag is among
            // the coin flags, it marks the reward as taken and switches to convWon.
            while (!worldData.worldLoaded) { yield return null; }
            passHighscore = worldData.volleyHighscore;
            for (int i = 0; i < worldData.coinFlags.Count; i++) {
                if (worldData.coinFlags[i] == myFlag)
                {
                    gotReward = true;
                    textboxTrigger.conversation = convWon;
                }
            }
        }
    }
}
