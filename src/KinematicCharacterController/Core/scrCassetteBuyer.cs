/*
 * Runs an NPC that sells a coin for cassettes and then performs a timed dance. Three parent
 * objects show the not-bought, can't-afford and bought states; Update switches between the first
 * two from the current cassette count until the bought one is active. buyCassette deducts the
 * price, saves, and starts DanceRoutine, which takes over music, input and camera, spawns the coin
 * obtainer, and then restores everything. A coroutine started in Start waits for worldData
 * (fetched lazily in Update) and the loaded world, then shows the bought state if myFlag is
 * already saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.UI;

namespace KinematicCharacterController.Core
{
    public class scrCassetteBuyer : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            parentBought.SetActive(false);
            parentCantBuy.SetActive(false);
            parentNotBought.SetActive(true);

            cassetteDisplayer = GameObject.FindGameObjectWithTag("UIcassettes").GetComponent<scrCassetteDisplayer>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            trigger = GetComponent<TriggerChecker>();

            // worldData is still null at this point; the coroutine waits for Update to assign it.
            StartCoroutine("RemoveIfObtained");

            camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            cameraController = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerCamera>();
            // Keeps the camera's original follow target so DanceRoutine can hand it back after
            // pointing the camera at the NPC.
            cameraFollowHome = cameraController.FollowTransform;
            mixer = scrGameSaveManager.instance.gameObject.GetComponent<scrAudioMixerMaster>();
        }

        // Update is called once per frame
        void Update()
        {
            // Fetched from the singleton here rather than in Start, and RemoveIfObtained depends
            // on this assignment to proceed.
            if(worldData == null)
            {
                worldData = scrWorldSaveDataContainer.instance;
            }

            if (!parentBought.activeSelf)
            {
                // With price 5, holding 5 or more cassettes shows the buy state; holding 4 shows
                // the can't-buy state.
                if(worldData.gameSaveManager.gameData.generalGameData.cassetteAmount >= price)
                {
                    parentCantBuy.SetActive(false);
                    parentNotBought.SetActive(true);
                }
                else
                {
                    parentCantBuy.SetActive(true);
                    parentNotBought.SetActive(false);
                }
            }
        }



        [Header("Poses")]
        public string strIdle;
        public string[] strsDance;
        public string strEndPose;

        [Header("Other")]
        private scrWorldSaveDataContainer worldData;
        public GameObject parentNotBought;
        public GameObject parentBought;
        public GameObject parentCantBuy;

        public scrTextboxTrigger NPCNotBought;

        public string myFlag = "CassetteCoin";
        public int price = 5;

        scrCassetteDisplayer cassetteDisplayer;
        TriggerChecker trigger;
        public GameObject coinObtainer;
        public bool isBought = false;

        /// <summary>
        /// Acts only while the player is inside this object's trigger and only once, since isBought
        /// then blocks repeat calls. The cassette count is reduced before SaveWorld so the saved
        /// data already holds the new count.
        /// </summary>
        public void buyCassette()
        {
            if (trigger.foundPlayer())
            {
                if(!isBought)
                {
                    worldData.gameSaveManager.gameData.generalGameData.cassetteAmount -= price;
                    worldData.SaveWorld();
                    parentBought.SetActive(true);
                    parentNotBought.SetActive(false);
                    StartCoroutine("DanceRoutine");
                    isBought = true;

                }
            }
        }

        Camera camera;
        PlayerCamera cameraController;
        Transform cameraFollowHome;
        public AnimationCurve camFOVAnimation;
        public AudioSource danceMusic;
        scrAudioMixerMaster mixer;
        MyCharacterController characterController;

        public Squisher NPCSquisher;
        public Transform NPCCameraFollow;

        public scrAnimateTextureStrip NPCAnimator;
        public scrAnimateTextureArray NPCArrayAnimator;


        /// <summary>
        /// The distance is measured from the player character, not from the collider that entered,
        /// so any collider crossing the trigger toggles the cassette UI while the player is within
        /// 10 units.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (!isBought && Vector3.Distance(characterController.transform.position, transform.position) < 10)
            {
                cassetteDisplayer.visible = true;
            }
        }
        private void OnTriggerExit(Collider other)
        {
            if (!isBought && Vector3.Distance(characterController.transform.position, transform.position) < 10)
            {
                cassetteDisplayer.visible = false;
            }
        }

        /// <summary>
        /// The timer runs from 5 down to -2: five seconds of dancing, then two seconds in the end
        /// pose before control returns. Input and camera are blocked and restored around the loop,
        /// so these steps must stay paired with the lines after it.
        /// </summary>
        IEnumerator DanceRoutine()
        {
            float danceTimer = 5;
            bool gaveCoin = false;

            bool squished = false;

            // Closes any open textbox so the dialogue does not stay on screen during the cutscene.
            GameObject.FindGameObjectWithTag("Textbox").GetComponent<scrTextbox>().EndConversation();
            mixer.ChangeState(scrAudioMixerMaster.States.interruptingMusic);
            characterController.blockMovementInput = true;
            cameraController.blockInput = true;
            cameraController.FollowTransform = NPCCameraFollow;

            cassetteDisplayer.visible = false;

            danceMusic.Play();

            while(danceTimer>-2)
            {
                danceTimer -= Time.deltaTime;

                if(danceTimer > 0)
                {
                    // (danceTimer*2)%1 repeats twice per second; the FOV drops below the player's
                    // setting by up to 10 times the curve value. At danceTimer 4.3 the phase is
                    // 0.6 and the FOV is CameraFOV minus curve(0.6)*10.
                    camera.fieldOfView = GameOptions.CameraFOV - camFOVAnimation.Evaluate(((danceTimer*2)%1))*10;
                }
                // Because the timer counts down, each phase falls toward 0 before wrapping to near
                // 1. A squish fires when the phase is below 0.1 and rearms once it is above 0.5,
                // giving one squish per half-second.
                if (squished == false)
                {
                    if((danceTimer*2)%1 < 0.1f)
                    {
                        NPCSquisher.Squish();
                        squished = true;
                    }
                }
                else
                {
                    // After the timer turns negative, C#'s % gives a negative remainder, so this
                    // never rearms and no further squishes occur.
                    if ((danceTimer * 2) % 1 > 0.5f)
                    {
                        squished = false;
                    }
                }

                if (danceTimer > 0)
                {

                    for (int i = 0; i < strsDance.Length; i++)
                    {
                        // The last matching index wins. With 3 strips, (danceTimer*2)%3 lies in
                        // [0,3): above 2 picks strip 2, above 1 strip 1, otherwise strip 0.
                        if((danceTimer * 2) % strsDance.Length > i)
                        {
                            NPCArrayAnimator.SetAnimationStrip(strsDance[i]);
                        }
                    }

                }
                else
                {
                    NPCArrayAnimator.SetAnimationStrip(strEndPose);

                }

                // gaveCoin makes sure the coin obtainer is spawned only once, on the first frame
                // after the dance time runs out.
                if (danceTimer < 0)
                {
                    if(gaveCoin == false)
                    {
                        GameObject obtainThingy = GameObject.Instantiate(coinObtainer);
                        // Passes on the same flag that RemoveIfObtained looks for in coinFlags.
                        obtainThingy.GetComponent<scrObtainCoin>().myFlag = myFlag;
                        gaveCoin = true;
                    }
                }

                yield return null;
            }

            // Runs after the two-second end pose, resetting the NPC to idle and handing music,
            // FOV, movement and camera control back.
            NPCArrayAnimator.SetAnimationStrip(strIdle);

            mixer.ChangeState(scrAudioMixerMaster.States.normal);
            camera.fieldOfView = GameOptions.CameraFOV;
            characterController.blockMovementInput = false;
            cameraController.blockInput = false;
            cameraController.FollowTransform = cameraFollowHome;
        }

        /// <summary>
        /// Two waits are needed: worldData is only assigned in Update, and its flags are meaningful
        /// only after the world has loaded. A matching flag skips straight to the bought state
        /// without a dance.
        /// </summary>
        IEnumerator RemoveIfObtained()
        {
            while (worldData == null)
            {
                yield return null;
            }
            while (!worldData.worldLoaded)
            {
                yield return null;
            }
            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == myFlag)
                {
                    parentBought.SetActive(true);
                    parentNotBought.SetActive(false);
                    parentCantBuy.SetActive(false);
                    isBought = true;
                }
            }
        }

    }
}
