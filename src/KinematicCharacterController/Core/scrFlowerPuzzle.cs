/*
 * Runs one flower-pot puzzle. About twice a second it checks whether every cached pot holds a
 * flower; when they all do, it saves this object's name as a flag, turns the pots white and hides
 * the tools. Landing events drive the player's actions: landing with the shovel resets everything,
 * and landing with a borrowed pot plants a new pot on the grid. Leaving the area drops every
 * carried item. A coroutine waits for the save to load and, if the flag is already stored, shows
 * the finished state without animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrFlowerPuzzle : MonoBehaviour
    {
        public bool isComplete;
        MyCharacterController characterController;
        scrWorldSaveDataContainer worldData;
        /// <summary>
        /// Set to the game object's name in Start and used as the key in worldData.miscFlags, so
        /// two puzzles with the same name share one saved flag.
        /// </summary>
        string myFlag;
        /// <summary>
        /// Rises at twice real time, so the completion scan runs about every half second.
        /// </summary>
        float checkTimer;


        public scrCarrable shovel;
        public Transform pots;
        public Transform seeds;

        TriggerChecker areaTrigger;
        /// <summary>
        /// Remembers whether the player was inside on the previous frame, so the drop-everything
        /// step runs once, when the player goes from inside to outside.
        /// </summary>
        bool playerIsIn;

        public Transform extraPotParent;
        public Transform newPotParent;
        public GameObject extraPotPrefab;
        public GameObject extraPotShadow;


        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            myFlag = name;
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            // Started by name; it waits for the save to load before reading the flags.
            StartCoroutine("RemoveIfObtained");
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            // Both handlers run on every landing, and each checks for itself whether its item is
            // being carried.
            characterController.eventLand.AddListener(UseShovel);
            characterController.eventLand.AddListener(PlantPot);
            areaTrigger = GetComponent<TriggerChecker>();

            // Cached once, with inactive children included. Pots spawned later under newPotParent
            // are not in m_Pots, so the completion scan only covers the pots present at Start.
            m_Pots = pots.GetComponentsInChildren<scrPot>(true);
            m_Seeds = seeds.GetComponentsInChildren<scrCarrable>(true);
            m_ExtraPots = extraPotParent.GetComponentsInChildren<scrCarrable>(true);
        }

        // Update is called once per frame
        void Update()
        {
            if (!isComplete)
            {
                if (checkTimer < 1)
                {
                    checkTimer += Time.deltaTime * 2;
                }
                else
                {
                    checkTimer = 0;

                    // The puzzle is done when no cached pot is empty; any flower colour counts as
                    // filled.
                    bool allComplete = true;
                    foreach (scrPot potTemp in m_Pots)
                    {
                        if (potTemp.state == scrPot.States.empty)
                        {
                            allComplete = false;
                        }
                    }

                    if (allComplete)
                    {
                        // The flag is stored and saved before CompletePuzzle, so RemoveIfObtained
                        // finds it on a later load.
                        worldData.miscFlags.Add(myFlag);
                        worldData.SaveWorld();

                        CompletePuzzle();

                        Instantiate(audioOneshot).GetComponent<scrAudioOneShot>().setup(sndComplete, 0.3f, 1f);
                    }
                }
            }

            if (areaTrigger.foundPlayer())
            {
                playerIsIn = true;
            }
            else
            {
                if (playerIsIn)
                {
                    //player left, drop any carried items

                    foreach (scrCarrable seedTemp in m_Seeds)
                    {
                        if (seedTemp.isBeingCarried)
                        {
                            seedTemp.StopCarry(true, true);
                        }
                    }
                    if (shovel.isBeingCarried)
                    {
                        shovel.StopCarry(true, true);
                    }

                    foreach (scrCarrable potTemp in m_ExtraPots)
                    {
                        if (potTemp.isBeingCarried)
                        {
                            potTemp.StopCarry(true, true);
                        }
                    }

                    playerIsIn = false;
                }
            }

            // While any borrowed pot is carried, the shadow marks the cell PlantPot would use. It
            // copies the player's world position, then rounds local x and z at local height 5. For
            // example, local (3.4, 1.2, -2.6) becomes (3, 5, -3), and Mathf.Round sends 2.5 to 2.
            bool potCarried = false;

            foreach (scrCarrable potTemp in m_ExtraPots)
            {
                if (potTemp.isBeingCarried)
                {
                    potCarried = true;
                }
            }

            if (potCarried)
            {
                extraPotShadow.transform.position = characterController.transform.position;
                extraPotShadow.transform.localPosition = new Vector3(Mathf.Round(extraPotShadow.transform.localPosition.x), 5f, Mathf.Round(extraPotShadow.transform.localPosition.z));

                extraPotShadow.SetActive(true);
            }
            else
            {
                extraPotShadow.SetActive(false);
            }
        }

        /// <summary>
        /// Landing while holding the shovel resets the puzzle: pots are emptied, seeds and borrowed
        /// pots are returned, planted pots are destroyed and the shovel is dropped.
        /// </summary>
        void UseShovel()
        {
            if (shovel.isBeingCarried)
            {
                foreach (scrPot potTemp in m_Pots)
                {
                    potTemp.ChangeState(scrPot.States.empty);
                }

                foreach (scrCarrable seedTemp in m_Seeds)
                {
                    seedTemp.ReturnOriginal();
                }

                // Destroy takes effect at the end of the frame, so the children stay in place and
                // indexing up to childCount stays valid inside this loop.
                for (int i = 0; i < newPotParent.childCount; i++)
                {
                    Destroy(newPotParent.GetChild(i).gameObject);
                }

                foreach (scrCarrable potTemp in m_ExtraPots)
                {
                    potTemp.ReturnOriginal();
                }

                shovel.StopCarry(true, true);
            }

        }

        /// <summary>
        /// For each carried pot under extraPotParent, creates a new pot on the player's grid cell
        /// under newPotParent, then releases the carried one.
        /// </summary>
        void PlantPot()
        {
            for (int i = 0; i < extraPotParent.childCount; i++)
            {
                if (extraPotParent.GetChild(i).GetComponent<scrCarrable>().isBeingCarried)
                {
                    //create pot

                    GameObject newPot = Instantiate(extraPotPrefab);
                    newPot.transform.parent = newPotParent;
                    // The world position is set after parenting, so the localPosition read next is
                    // in newPotParent's space. Rounding then snaps x and z to whole units, with
                    // local y forced to 0.
                    newPot.transform.position = characterController.transform.position;
                    newPot.transform.localPosition = new Vector3(Mathf.Round(newPot.transform.localPosition.x), 0f, Mathf.Round(newPot.transform.localPosition.z));
                    newPot.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                    newPot.transform.localEulerAngles = new Vector3(0, 0, 0);

                    // reset borrowed pot

                    extraPotParent.GetChild(i).GetComponent<scrCarrable>().StopCarry(false, false);
                }
            }
        }

        /// <summary>
        /// Setting isComplete stops the Update scan. Pots are turned white from both parents, so
        /// pots planted after Start are included.
        /// </summary>
        void CompletePuzzle()
        {
            isComplete = true;

            for (int i = 0; i < pots.childCount; i++)
            {
                pots.GetChild(i).GetComponent<scrPot>().ChangeState(scrPot.States.white);
            }
            for (int i = 0; i < newPotParent.childCount; i++)
            {
                newPotParent.GetChild(i).GetComponent<scrPot>().ChangeState(scrPot.States.white);
            }

            for (int i = 0; i < seeds.childCount; i++)
            {
                seeds.GetChild(i).gameObject.SetActive(false);
            }

            for (int i = 0; i < extraPotParent.childCount; i++)
            {
                extraPotParent.GetChild(i).gameObject.SetActive(false);
            }

            shovel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Yields each frame until the save is loaded. If this puzzle's flag is present, it applies
        /// the finished look without animation, but only to pots under pots; planted pots under
        /// newPotParent are left as they are.
        /// </summary>
        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }

            for (int i = 0; i < worldData.miscFlags.Count; i++)
            {
                if (worldData.miscFlags[i] == myFlag)
                {
                    isComplete = true;
                    for (int p = 0; p < pots.childCount; p++)
                    {
                        pots.GetChild(p).GetComponent<scrPot>().SetToDoneNoAnim();
                    }
                    for (int c = 0; c < seeds.childCount; c++)
                    {
                        seeds.GetChild(c).gameObject.SetActive(false);
                    }
                    for (int e = 0; e < extraPotParent.childCount; e++)
                    {
                        extraPotParent.GetChild(e).gameObject.SetActive(false);
                    }
                    shovel.gameObject.SetActive(false);
                }
            }
        }


        [Header("Sound")]
        public GameObject audioOneshot;
        public List<AudioClip> sndComplete;


        scrPot[] m_Pots;
        scrCarrable[] m_Seeds;
        scrCarrable[] m_ExtraPots;
    }
}
