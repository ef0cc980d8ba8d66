/*
 * A singleton that moves the game between scenes. UseTrain saves the target level index and,
 * unless a load is running, starts LoadNewScene. LoadNewScene blocks movement, tints and covers
 * the screen, then loads levelData.sceneNames[target] through Addressables. It activates the
 * scene, reveals the screen and clears that level's new icon. Start also records the home speed,
 * angle and range of the decorative train components, but only for those that are assigned.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.Rendering;

namespace KinematicCharacterController.Core
{
    public class scrTrainManager : MonoBehaviour
    {
        public scrTransitionManager myTrans;



        public List<Color> transitionColors = new List<Color>();
        public int currentLevel;


        public scrUIhider loadingIcon;

        public scrGameSaveManager saveManager;

        public scrScrollTexture cloudScroll;
        public Vector2 cloudScrollHomeSpeed;
        public scrUIwobble trainWobbler;
        public float trainWobblerHomeAngle;
        public scrAnimationLoop trainAnimation;
        public float trainAnimationHomeRange;

        private int targerLevel;


        public static scrTrainManager instance;


        /// <summary>
        /// Static. Each load sets it from enableSnailUI, and it stays true after the load only when
        /// the target is 25.
        /// </summary>
        public static bool snailShouldBeOn;


        /// <summary>
        /// Set for the whole LoadNewScene run, so UseTrain never starts a second coroutine.
        /// </summary>
        public bool isLoadingNewScene = false;

        public CanvasGroup group;





        public static AsyncOperationHandle<SceneInstance> SceneHandle;

        void Start()
        {
            instance = this;

            saveManager = scrGameSaveManager.instance;


            if (cloudScroll)
            {
                cloudScrollHomeSpeed = cloudScroll.speed;
            }

            if (trainWobbler)
            {
                trainWobblerHomeAngle = trainWobbler.wobbleAngle;
            }

            if (trainAnimation)
            {
                trainAnimationHomeRange = trainAnimation.range;
            }

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Callers pass a level index that is used both for levelData.sceneNames and for
        /// transitionColors.
        /// </summary>
        public void UseTrain(int level,bool enableSnailUI = true)
        {
            targerLevel = level;
            // The target is saved before the load starts. When a load is already running, this
            // call starts no second one, and the running load goes to the new target.
            saveManager.gameData.generalGameData.currentLevel = level;

            saveManager.SaveGame();

            if (!isLoadingNewScene)
            {
                StartCoroutine(LoadNewScene(enableSnailUI));
            }
        }

        IEnumerator LoadNewScene(bool enableSnailUI = true)
        {

            isLoadingNewScene = true;
            snailShouldBeOn = enableSnailUI;


            Cursor.lockState = CursorLockMode.Locked;

            if (GameObject.FindGameObjectWithTag("CharacterController"))
            {
                GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>().blockMovementInput = true;
            }


            // Tints only when a color exists for the target: with 4 colors, level 3 uses
            // colors[3], while level 4 keeps the previous tint.
            if (transitionColors.Count >= targerLevel + 1)
            {
                scrTransitionManager.transitionColor = transitionColors[targerLevel];
            }
            myTrans.SwitchState(scrTransitionManager.States.obscuring);
            loadingIcon.visible = true;

            snailShouldBeOn = enableSnailUI;

            float timer = 0;
            // The timer advances at half speed, so the loop waits for the screen to be obscured
            // and for at least two real seconds.
            while (myTrans.state != scrTransitionManager.States.obscured || timer < 1)
            {
                timer += (Time.deltaTime / 2f);

                yield return null;
            }

            


            timer = 0;



            Application.backgroundLoadingPriority = ThreadPriority.High;

            // Loads in Single mode without activating the scene, so the new scene is fully loaded
            // before ActivateAsync replaces the current one.
            var newSceneOp = Addressables.LoadSceneAsync(levelData.sceneNames[targerLevel], LoadSceneMode.Single, false, 100);

            yield return new WaitUntil(() => newSceneOp.IsDone);

            var activationOp = newSceneOp.Result.ActivateAsync();

            while (!activationOp.isDone)
            {
                yield return null;
            }


            Application.backgroundLoadingPriority = ThreadPriority.Low;

            
            myTrans.SwitchState(scrTransitionManager.States.releaving);
            loadingIcon.visible = false;

            currentLevel = targerLevel;
            // The new-icon list is offset by one: level 3 clears entry 2, and level 0 clears none.
            // The count check makes sure that entry exists.
            if (targerLevel > 0 && saveManager.gameData.generalGameData.newIconLevels.Count >= targerLevel)
            {
                saveManager.gameData.generalGameData.newIconLevels[targerLevel - 1] = false;
            }

            isLoadingNewScene = false;
            // 25 is the index the train map loads; only that target keeps the snail UI on after
            // loading.
            if (targerLevel != 25)
            {
                snailShouldBeOn = false;
            }
            scrWaypointSystem.instance.EnableIcon(false);
        }

    }
}
