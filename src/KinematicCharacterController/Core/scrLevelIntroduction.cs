/*
 * Runs a level's opening sequence. First comes a title that fades in until Action is pressed. Then
 * the camera tours the child transforms of camPositionParent, holding each for positionDuration
 * seconds while it pans by the matching PanSpeeds entry. Start takes over the PlayerCamera and
 * blocks movement, and Update drives first the title fade and then the tour. SetupEnd asks the
 * transition manager to cover the screen and registers End. End puts the camera back on its follow
 * transform, unblocks movement and hands off to HandleEnd, which reveals the screen. The static
 * flags outlive this component, so a later load whose title flag is already cleared goes straight
 * to the tour.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace KinematicCharacterController.Core
{
    public class scrLevelIntroduction : MonoBehaviour
    {
        /// <summary>
        /// Shared across instances: the title phase runs only while this is true. Update clears it
        /// once the title has fully faded, and trailer mode clears it in Start.
        /// </summary>
        public static bool titleScreenIsActive = true;
        /// <summary>
        /// Set by the Action press during the title, which turns the title's fade-in into a
        /// fade-out.
        /// </summary>
        private bool titleScreenEnd = false;


        /// <summary>
        /// While true, Update runs the camera tour after the title phase. SetupEnd and End both
        /// clear it.
        /// </summary>
        public static bool isOn = true;


        public Image GameTitle;

        public scrUIhider startGameHider;



        /// <summary>
        /// Filled in Start in child order, so entry i pairs with PanSpeeds[i].
        /// </summary>
        private List<Transform> camPositions = new List<Transform>();
        /// <summary>
        /// Pan velocity for each shot in the camera's own axes: x along right, y along up, z along
        /// forward.
        /// </summary>
        public List<Vector3> PanSpeeds;
        public float positionDuration = 3;
        public scrUIhider titleHider;
        public TextMeshProUGUI titleTextMesh;
        public string titleKey;
        LocalizationManager localizer;

        public Transform camPositionParent;


        private float timer;
        private int positionIndex;

        private PlayerCamera cameraController;
        private Transform camFollowHome;
        private float camHomeDistance;
        private Vector3 camHomeAng;

        private scrTransitionManager transisionManager;

        private MyCharacterController characterController;

        private scrAudioMixerMaster mixer;

        private AudioSource audioStartGame;

        /// <summary>
        /// When set, HandleEnd runs one second after End instead of immediately.
        /// </summary>
        public bool waitExtraSecondPreGameplay;
        // Start is called before the first frame update

        private bool done = false;
        void Start()
        {

            // The title starts fully transparent so the fade-in in Update climbs from alpha 0.
            GameTitle.color = new Color(1, 1, 1, 0);
            cameraController = PlayerCamera.instance;
            camFollowHome = cameraController.FollowTransform;

            camHomeAng = cameraController.transform.eulerAngles;
            // Restored in End so the camera's distance is what it was before the tour.
            camHomeDistance = cameraController.TargetDistance;


            characterController = MyCharacterController.instance;



            mixer = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrAudioMixerMaster>();

            localizer = GameObject.FindGameObjectWithTag("localizationManager").GetComponent<LocalizationManager>();

            transisionManager = scrTransitionManager.instance;

            audioStartGame = GetComponent<AudioSource>();

            titleTextMesh.text = localizer.GetLocalizedValue(titleKey);


            if (!titleScreenIsActive)
            {
                titleHider.QuickSet(true);

                isOn = true;
            }



            // PanSpeeds needs at least one entry per child, because PanSpeeds[i] is read for every
            // child. Extra entries are dropped: 5 speeds with 3 children leave 3.
            List<Vector3> panSpeedsCopy = new List<Vector3>();
            for (int i = 0; i < camPositionParent.childCount; i++)
            {
                camPositions.Add(camPositionParent.GetChild(i));

                panSpeedsCopy.Add(PanSpeeds[i]);
            }
            PanSpeeds = panSpeedsCopy;
            // With the camera's own script off, this component can set the camera's position and
            // angles directly without them being overridden.
            cameraController.scriptIsOn = false;

            characterController.blockMovementInput = true;

            // positionIndex is still 0 here, so the camera starts on the first child's pose.
            SetCameraPosition(positionIndex);

            // Trailer mode skips both the title and the tour, calling End without waiting for any
            // transition.
            if (scrTrailerTools.trailerModeOn)
            {
                titleScreenIsActive = false;
                End();
            }


        }

        // Update is called once per frame
        void Update()
        {
            transisionManager = scrTransitionManager.instance;

            if (titleScreenIsActive)
            {

                if (titleScreenEnd)
                {
                    // Fades at one alpha unit per second, so a fully opaque title takes about a
                    // second to disappear.
                    GameTitle.color = new Color(1, 1, 1, Mathf.Clamp(GameTitle.color.a - Time.deltaTime, 0, 1));

                    startGameHider.visible = false;

                    // The title phase ends only at alpha 0; the tour starts on the next frame.
                    if (GameTitle.color.a <= 0)
                    {
                        titleScreenIsActive = false;
                        titleScreenEnd = false;
                    }
                }
                else
                {
                    // A held button counts, but once titleScreenEnd is set this branch is no
                    // longer entered, so the sound plays once.
                    if (GameInput.GetButton("Action", GameInputFilter.GAME))
                    {
                        titleScreenEnd = true;
                        audioStartGame.Play();
                    }


                    startGameHider.visible = true;
                    GameTitle.color = new Color(1, 1, 1, Mathf.Clamp(GameTitle.color.a + Time.deltaTime, 0, 1));
                }
                // Returning here keeps the tour timer from advancing while the title is showing.
                return;
            }


            if (isOn)
            {





                // Seconds spent in the current shot. The timer is reset on every shot change.
                timer += Time.deltaTime;

                // The 0.5 s guard, counted from each shot's start, keeps a press still held from
                // the title from skipping at once. The done flag keeps SetupEnd from running
                // twice.
                if (GameInput.GetButton("Action", GameInputFilter.GAME) && !done && timer > 0.5f)
                {
                    SetupEnd();

                    if (scrSpeedRunData.instance != null)
                    {
                        scrSpeedRunData.SpeedRunData.onLevelStart = true;
                        scrSpeedRunData.instance.InvokeResetOnLevelStart();
                    }

                }


                // With positionDuration 3 and four children, shots change at 3, 6 and 9 s. At 12 s
                // the index reaches 4, which is past the list, so the tour ends.
                if (timer > positionDuration)
                {
                    timer = 0;
                    positionIndex++;
                    titleHider.QuickSet(true);

                    if (positionIndex >= camPositions.Count || positionIndex >= PanSpeeds.Count)
                    {
                        if (!done)
                        {
                            SetupEnd();
                        }
                    }
                    else
                    {
                        SetCameraPosition(positionIndex);
                    }


                }




                try
                {

                    // The step is scaled by sin(timer / (positionDuration - 0.1) * π), clamped to
                    // 0..1. With duration 3 the pan is at full speed at 1.45 s and back to zero at
                    // 2.9 s. For the last 0.1 s the sine is negative and clamps to 0, so the
                    // camera holds still. At factor 1 the camera moves exactly the pan speed times
                    // deltaTime toward a point one full pan vector ahead.
                    if (positionIndex < camPositions.Count && positionIndex < PanSpeeds.Count)
                    {
                        // Pan camera
                        cameraController.transform.position = Vector3.MoveTowards(cameraController.transform.position, cameraController.transform.position + (cameraController.transform.right * PanSpeeds[positionIndex].x + cameraController.transform.up * PanSpeeds[positionIndex].y + cameraController.transform.forward * PanSpeeds[positionIndex].z), Time.deltaTime * PanSpeeds[positionIndex].magnitude * (Mathf.Clamp(Mathf.Sin(timer / (positionDuration - 0.1f) * MathF.PI), 0, 1)));

                    }
                    else
                    {
                        SetupEnd();
                    }
                }
                catch (Exception)
                {
                    // Any exception while panning ends the tour instead of leaving the camera
                    // stuck.
                    Debug.Log("Introduction managers ran into a list index error!!!");
                    SetupEnd();
                }
            }
        }

        /// <summary>
        /// Copies the stored pose onto the camera. An index with no stored transform logs an error
        /// and ends the introduction.
        /// </summary>
        private void SetCameraPosition(int index)
        {
            try
            {
                cameraController.transform.position = camPositions[index].position;

                cameraController.transform.eulerAngles = camPositions[index].eulerAngles;

            }
            catch
            {
                Debug.LogError("Introduction manager can't find camPosition");
                SetupEnd();


            }
        }

        /// <summary>
        /// Marks the tour as done and clears isOn, so Update stops moving the camera. End runs at
        /// once when there is no transition manager.
        /// </summary>
        private void SetupEnd()
        {
            done = true;

            transisionManager = scrTransitionManager.instance;
            if (transisionManager == null)
            {
                Debug.LogError("Transistion Managers instance is null!");
                End();
                return;
            }

            // With a transition manager, End waits until its screen is covered.
            transisionManager.muteAudio = false;

            // Requests obscuring only when the manager isn't already obscuring, so a cover already
            // in progress is not restarted.
            if (transisionManager.state != scrTransitionManager.States.obscuring)
            {
                transisionManager.SwitchState(scrTransitionManager.States.obscuring);
            }


            // The listener stays registered until HandleEnd removes every listener on
            // screenObscured.
            transisionManager.screenObscured.AddListener(End);


            GameTitle.color = new Color(1, 1, 1, 0);
            isOn = false;

        }

        /// <summary>
        /// Hands control back: it resets the mixer, unblocks movement, restores the camera distance
        /// and puts the camera on its follow transform before re-enabling the camera script.
        /// </summary>
        private void End()
        {
            mixer.ChangeState(scrAudioMixerMaster.States.normal);

            titleHider.QuickSet(false);
            characterController.blockMovementInput = false;


            // The distance the camera had before the introduction took it over.
            cameraController.TargetDistance = camHomeDistance;


            cameraController.transform.position = camFollowHome.position;
            cameraController.transform.eulerAngles = camFollowHome.eulerAngles;
            cameraController.scriptIsOn = true;



            mixer.ChangeState(scrAudioMixerMaster.States.normal);


            isOn = false;

            if (waitExtraSecondPreGameplay)
            {
                Invoke("HandleEnd", 1f);
            }
            else
            {
                HandleEnd();
            }
        }

        /// <summary>
        /// Starts the reveal and then removes all listeners on screenObscured, including End and
        /// any registered by other objects.
        /// </summary>
        private void HandleEnd()
        {
            // Without a transition manager End ran at once, and no transition is left to reveal.
            if (transisionManager == null)
            {
                return;
            }

            transisionManager.SwitchState(scrTransitionManager.States.releaving);
            transisionManager.screenObscured.RemoveAllListeners();
        }
    }
}
