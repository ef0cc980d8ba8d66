/*
 * Drives the train map. The first frame the player is found in the trigger, it opens the map and
 * blocks movement. It lets the player step left and right across unlocked levels and shows the
 * selected level's collection counts and pulsing dot. Action on the current world just closes the
 * map. Action on any other level sets SystemMaster.mapSceneGoal and has the train manager load
 * index 25. Selection i pairs with levelDots[i], worldsData[i] and unlockedLevels[i + 1].
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

namespace KinematicCharacterController.Core
{
    public class scrTrainMap : MonoBehaviour
    {
        public bool mapIsActive;

        public List<GameObject> levelDots;

        public List<GameObject> levelNewIcons;

        public scrUIhider mapHider;

        /// <summary>
        /// The stick must come back within ±0.5 before the next step, so holding it moves the
        /// selection only once.
        /// </summary>
        private bool joystickWasHome;

        public int levelSelected;

        public TriggerChecker trigger;
        /// <summary>
        /// Re-armed only after a frame without the player, so the map opens once per entry and not
        /// again right after closing while the player stands inside. It starts false, so a player
        /// already inside at load doesn't open it.
        /// </summary>
        private bool triggerIsActive;

        private scrGameSaveManager saveManager;
        private scrWorldSaveDataContainer worldData;
        private scrTrainManager trainManager;
        private MyCharacterController characterController;
        private LocalizationManager localizationManager;


        /// <summary>
        /// Selections run from 0 to 6.
        /// </summary>
        private int levelAmount = 7;

        [Header("Statistics")]
        public TextMeshProUGUI coinsTextmesh;
        public TextMeshProUGUI cassetesTextmesh;

        public TextMeshProUGUI bugsTextmesh;

        public TextMeshProUGUI keyTextmesh;
        public TextMeshProUGUI lettersTextmesh;
        public TextMeshProUGUI levelTitleTextmesh;
        public List<string> levelTitleKeys = new List<string>();

        private float dotTimer;

        /// <summary>
        /// The current scale of each dot, one entry per dot, eased toward a target every frame the
        /// map is open.
        /// </summary>
        private List<float> levelDotScales = new List<float>();

        [Header("Audio")]
        public AudioSource audioSource;
        public AudioClip sndOpen;
        public AudioClip sndClose;
        public AudioClip sndSelect;
        public AudioClip sndConfirm;



        // Start is called before the first frame update
        void Start()
        {
            saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
            localizationManager = GameObject.FindGameObjectWithTag("localizationManager").GetComponent<LocalizationManager>();
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            trainManager = GameObject.FindGameObjectWithTag("TrainManager").GetComponent<scrTrainManager>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();


            // Opens on the world the player is in; this runs before the map is active, so no
            // select sound plays.
            ChangeLevelSelected(worldData.worldIndex);

            // Entry 1 is forced unlocked so selection 0 always has a reachable dot.
            saveManager.gameData.generalGameData.unlockedLevels[0] = true;
            saveManager.gameData.generalGameData.unlockedLevels[1] = true;
            for (int i = 0; i < levelDots.Count; i++)
            {
                levelDotScales.Add(0);
            }
        }

        // Update is called once per frame
        void Update()
        {


            if (trigger == null)
            {
                return;
            }

            if (trigger.foundPlayer() && MyCharacterController.instance.state != MyCharacterController.States.backToDaisy)
            {
                if (triggerIsActive)
                {
                    OpenMap();
                }
                triggerIsActive = false;

                characterController.state = MyCharacterController.States.Normal;
            }
            else
            {
                triggerIsActive = true;
            }


            if (mapIsActive)
            {
                HandleMap();
            }
        }

        void HandleMap()
        {
            HandleSelecting();
            HandleDotAnimation();

            if (GameInput.GetButtonDown("Action", GameInputFilter.GAME))
            {
                // Picking the current world closes without travelling. Otherwise the goal is the
                // selection plus one: selection 2 sets goal 3 before loading index 25.
                if (levelSelected == worldData.worldIndex)
                {
                    CloseMap();
                }
                else
                {
                    audioSource.clip = sndConfirm;
                    audioSource.Play();
                    SystemMaster.mapSceneGoal = levelSelected + 1;
                    trainManager.UseTrain(25);
                    CloseMap();
                }
            }


            if (GameInput.GetButtonDown("Dive", GameInputFilter.GAME))
            {
                CloseMap();
            }
        }

        void HandleSelecting()
        {


            if (Mathf.Abs(GameInput.GetHorizontalAxis(GameInputFilter.GAME)) < 0.5f)
            {
                joystickWasHome = true;
            }


            if (joystickWasHome)
            {
                if (GameInput.GetHorizontalAxis(GameInputFilter.GAME) > 0.5f)
                {
                    // Scans right for the nearest unlocked level, skipping locked ones. From 1
                    // with 2 locked and 3 unlocked, it lands on 3. With none found the selection
                    // stays, but the stick still has to return home.
                    for (int i = (levelSelected + 1); i < levelAmount; i++)
                    {
                        if (saveManager.gameData.generalGameData.unlockedLevels[i + 1])
                        {
                            ChangeLevelSelected(i);

                            break;
                        }
                    }

                    joystickWasHome = false;
                }
                else if (GameInput.GetHorizontalAxis(GameInputFilter.GAME) < -0.5f)
                {
                    // The leftward scan, with the same skipping and the same +1 offset into
                    // unlockedLevels.
                    for (int i = (levelSelected - 1); i >= 0; i--)
                    {
                        if (saveManager.gameData.generalGameData.unlockedLevels[i + 1])
                        {
                            ChangeLevelSelected(i);
                            break;
                        }
                    }

                    joystickWasHome = false;
                }

            }
        }

        void HandleDotAnimation()
        {
            // Advances one unit per 0.3 s. The selected dot eases toward 2.5 for the first unit
            // and 2.0 for the second, then the timer resets, giving a pulse every 0.6 s.
            dotTimer += Time.deltaTime / 0.3f;

            for (int i = 0; i < levelDots.Count; i++)
            {
                if (levelSelected == i)
                {
                    levelDots[i].SetActive(true);
                    if (dotTimer < 1)
                    {
                        // Each frame closes the remaining gap at a rate of 12 per second, an
                        // exponential ease rather than a fixed step.
                        levelDotScales[i] += (2.5f - levelDotScales[i]) * Time.deltaTime * 12;
                    }
                    else if (dotTimer < 2)
                    {
                        levelDotScales[i] += (2.0f - levelDotScales[i]) * Time.deltaTime * 12;
                    }
                    else
                    {
                        dotTimer = 0;
                    }
                }
                else
                {
                    if (saveManager.gameData.generalGameData.unlockedLevels[i + 1])
                    {
                        levelDotScales[i] += (1.0f - levelDotScales[i]) * Time.deltaTime * 12;
                        levelDots[i].SetActive(true);

                    }
                    else
                    {
                        // Locked dots snap to zero and hide, so a newly unlocked dot grows from
                        // nothing.
                        levelDotScales[i] = 0;
                        levelDots[i].SetActive(false);
                    }
                }

                levelDots[i].transform.localScale = new Vector3(levelDotScales[i], levelDotScales[i], levelDotScales[i]);
            }
        }

        void ChangeLevelSelected(int newSelection)
        {
            levelSelected = newSelection;


            // Clamping keeps a world index outside 0–6 from indexing past the tables.
            levelSelected = Mathf.Clamp(levelSelected, 0, levelAmount - 1);

            SetupStats();


            // The select sound plays only while the map is open, so the selection resets in Start
            // and on close are silent.
            if (mapIsActive)
            {
                audioSource.clip = sndSelect;
                audioSource.Play();
            }
        }

        /// <summary>
        /// The coin target comes from the wave 2 table when that flag is set, then wave 1, then the
        /// base table. Every other count reads the same index in worldsData and levelData.
        /// </summary>
        void SetupStats()
        {
            //set coin display
            if (saveManager.gameData.generalGameData.wave2)
            {
                coinsTextmesh.text = saveManager.gameData.worldsData[levelSelected].coinFlags.Count + " / " + levelData.coinsPerLevelWave2[levelSelected];
            }
            else if (saveManager.gameData.generalGameData.wave1)
            {
                coinsTextmesh.text = saveManager.gameData.worldsData[levelSelected].coinFlags.Count + " / " + levelData.coinsPerLevelWave1[levelSelected];
            }
            else
            {
                coinsTextmesh.text = saveManager.gameData.worldsData[levelSelected].coinFlags.Count + " / " + levelData.coinsPerLevel[levelSelected];

            }



            cassetesTextmesh.text = saveManager.gameData.worldsData[levelSelected].cassetteFlags.Count + " / " + levelData.cassettesPerLevel[levelSelected];
            lettersTextmesh.text = saveManager.gameData.worldsData[levelSelected].letterFlags.Count + " / " + levelData.lettersPerLevel[levelSelected];
            keyTextmesh.text = saveManager.gameData.worldsData[levelSelected].keyAmount + " / " + levelData.keysPerLevel[levelSelected];
            bugsTextmesh.text = saveManager.gameData.worldsData[levelSelected].bugAmount.ToString();

            levelTitleTextmesh.text = localizationManager.GetLocalizedValue(levelTitleKeys[levelSelected]);


            for (int i = 0; i < levelNewIcons.Count; i++)
            {
                // Icons are updated only when the saved list covers every icon; otherwise they
                // keep their current state.
                if (saveManager.gameData.generalGameData.newIconLevels.Count >= levelNewIcons.Count)
                {
                    if (saveManager.gameData.generalGameData.newIconLevels[i])
                    {
                        levelNewIcons[i].SetActive(true);
                    }
                    else
                    {
                        levelNewIcons[i].SetActive(false);
                    }
                }
            }
        }


        public void OpenMap()
        {
            mapIsActive = true;
            characterController.blockMovementInput = true;

            mapHider.visible = true;

            SetupStats();

            audioSource.clip = sndOpen;
            audioSource.Play();
        }
        /// <summary>
        /// Hides the map at once, but mapIsActive and the movement block stay on for another second
        /// until OnMapClosed runs.
        /// </summary>
        public void CloseMap()
        {
            mapHider.visible = false;
            Invoke("OnMapClosed", 1);

            audioSource.clip = sndClose;
            audioSource.Play();
        }

        /// <summary>
        /// Clears the map state and puts the selection back on the current world for the next
        /// opening.
        /// </summary>
        void OnMapClosed()
        {
            mapIsActive = false;
            characterController.blockMovementInput = false;
            ChangeLevelSelected(worldData.worldIndex);
        }
    }
}
