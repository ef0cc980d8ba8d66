/*
 * Runs a spray-paint quest. Holding a spray can shows a preview paint that follows the player at
 * the camera's yaw and can be resized with the triggers. Each landing while the preview is active
 * places a paint, saves it and counts it against that can's limit. Saved paints are rebuilt on
 * load through the same Spray path, so they count too. Five or more paints in total bring up the
 * reward NPC, and one to four show the too-few NPC. Landing with the mop only plays a splash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrGraffitiMaster : MonoBehaviour
    {
        /// <summary>
        /// spraycans, spraycanMaterials and spraycansSprayedCount are matched by index. Start
        /// appends one zero count per can, and the material list needs at least as many entries as
        /// there are cans.
        /// </summary>
        public List<scrCarrable> spraycans;
        public List<Material> spraycanMaterials;
        public List<int> spraycansSprayedCount = new List<int>();

        public scrCarrable mop;

        public int maxSpraysPerSpraycan = 5;
        int totalSprayedCount;
        float colorHue;
        float colorSat;
        float colorVal;
        public GameObject paintPrefab;
        public GameObject splahEffect;
        public GameObject splahClean;
        /// <summary>
        /// Set to 1 when a can is picked up and counted down at twice real time, which blocks
        /// spraying for about half a second.
        /// </summary>
        float cantSprayTimer;
        /// <summary>
        /// -1 means no can is held; otherwise this is the index of the held can in spraycans.
        /// </summary>
        int spraycanBeingCarried = -1;
        float paintSize = 1.5f;
        public bool hasMop;

        GameObject paintExample;
        MyCharacterController characterController;
        GameObject camera;
        scrWorldSaveDataContainer worldData;

        string myFlag = "graffiti";
        public scrTextboxTrigger NPCQuestTrigger;
        public GameObject NPC;
        public GameObject NPCTooFew;
        public GameObject NPCReward;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            characterController.eventLand.AddListener(TrySpray);
            characterController.eventLand.AddListener(CleanFX);
            camera = GameObject.FindGameObjectWithTag("MainCamera");
            NPC.SetActive(true);
            NPCTooFew.SetActive(false);
            NPCReward.SetActive(false);

            for (int i = 0; i < spraycans.Count; i++)
            {
                spraycansSprayedCount.Add(0);
            }

            StartCoroutine("RemoveIfObtained");
        }

        // Update is called once per frame
        void Update()
        {
            // The scan for a newly carried can runs only while none is held. The preview is a
            // paint with its script disabled, placed at size 2 with that can's material.
            if (spraycanBeingCarried < 0)
            {
                for (int i = 0; i < spraycans.Count; i++)
                {
                    if (spraycans[i].isBeingCarried)
                    {
                        spraycanBeingCarried = i;

                        paintExample = Instantiate(paintPrefab);
                        scrGraffitiPaint tempPaint = paintExample.GetComponent<scrGraffitiPaint>();
                        tempPaint.Place(2f, spraycanMaterials[i]);
                        tempPaint.enabled = false;

                        cantSprayTimer = 1;
                    }
                }
            }

            if (NPC.activeSelf)
            {
                NPCQuestTrigger.ChangeIcon(scrTextboxTrigger.IconType.quest, true);
            }

            if (paintExample != null)
            {
                // While the held can has sprays left, the preview follows the player and turns
                // with the camera's yaw. Trigger input changes its size by half a unit per second,
                // clamped to the range 2 to 6.
                if (spraycansSprayedCount[spraycanBeingCarried] < maxSpraysPerSpraycan)
                {
                    paintExample.transform.position = characterController.transform.position;
                    paintExample.transform.eulerAngles = new Vector3(0, camera.transform.eulerAngles.y, 0);
                    paintExample.GetComponent<scrGraffitiPaint>().Resize(paintSize);

                    if (cantSprayTimer > 0)
                    {
                        cantSprayTimer -= Time.deltaTime * 2;
                    }

                    if (scrDeviceManager.inputTriggerLeft)
                    {
                        paintSize -= Time.deltaTime / 2;
                    }
                    if (scrDeviceManager.inputTriggerRight)
                    {
                        paintSize += Time.deltaTime / 2;
                    }

                    paintSize = Mathf.Clamp(paintSize, 2f, 6f);
                }
                else
                {
                    // A can with no sprays left keeps its preview but moves it 1000 units below
                    // this object's height. TrySpray's count check then refuses to spray.
                    paintExample.transform.position = new Vector3(characterController.transform.position.x, transform.position.y - 1000, characterController.transform.position.z);
                }

                // Dropping the can clears the index and destroys the preview, so the scan above
                // can pick up the next can.
                if (!spraycans[spraycanBeingCarried].isBeingCarried)
                {
                    spraycanBeingCarried = -1;
                    Destroy(paintExample);
                }
            }

            // The threshold of 5 counts paints across all cans and is separate from
            // maxSpraysPerSpraycan. The return skips the too-few check on the frame the quest
            // completes.
            if (!NPCReward.activeSelf && totalSprayedCount >= 5)
            {
                completeQuest();
                return;
            }

            // A finished quest stays finished, even when fewer paints remain.
            if (!NPCReward.activeSelf && totalSprayedCount > 0 && totalSprayedCount < 5)
            {
                NPC.SetActive(false);
                NPCTooFew.SetActive(true);
                NPCReward.SetActive(false);
            }
        }

        public void TrySpray()
        {
            // Runs on every landing. It needs an active preview and an expired pickup delay.
            if (paintExample != null && cantSprayTimer <= 0)
            {
                if (spraycansSprayedCount[spraycanBeingCarried] < maxSpraysPerSpraycan)
                {
                    // The entry is stored filled, and the new paint is linked to that same data, so
                    // cleaning the paint finds and removes it.
                    // Taking the angle modulo 360 keeps the saved value in 0 to 360 degrees.
                    worldData.graffitiPaints.Add(new graffitiPaint(characterController.transform.position, paintExample.transform.eulerAngles.y % 360, spraycanBeingCarried, colorHue, paintSize));
                    Spray(characterController.transform.position, paintExample.transform.eulerAngles.y % 360, spraycanBeingCarried, colorHue, paintSize, worldData.graffitiPaints[worldData.graffitiPaints.Count - 1]);

                    worldData.SaveWorld();

                    GameObject newSplash = Instantiate(splahEffect);
                    newSplash.transform.position = characterController.transform.position;
                    ParticleSystem.MainModule splashMain = newSplash.GetComponent<ParticleSystem>().main;
                    splashMain.startColor = spraycanMaterials[spraycanBeingCarried].color;
                }
            }
        }

        /// <summary>
        /// Used both for new sprays and for loading. The counts rise in both cases, so restored
        /// paints use up their can's sprays and count toward the quest. sprayIndex must be a valid
        /// index into spraycanMaterials and spraycansSprayedCount.
        /// </summary>
        public void Spray(Vector3 position, float angle, int sprayIndex, float color, float size, graffitiPaint paintData)
        {
            GameObject newPaint = Instantiate(paintPrefab);
            scrGraffitiPaint tempPaint = newPaint.GetComponent<scrGraffitiPaint>();

            newPaint.transform.position = position;
            newPaint.transform.eulerAngles = new Vector3(0, angle, 0);
            tempPaint.Place(size, spraycanMaterials[sprayIndex]);
            tempPaint.myPaintData = paintData;
            tempPaint.myMaster = GetComponent<scrGraffitiMaster>();

            spraycansSprayedCount[sprayIndex] += 1;
            totalSprayedCount += 1;
        }

        /// <summary>
        /// Plays only the visual splash; it removes no paint.
        /// </summary>
        public void CleanFX()
        {
            if (mop.isBeingCarried)
            {
                GameObject newSplash = Instantiate(splahClean);
                newSplash.transform.position = characterController.transform.position;
            }
        }

        public void completeQuest()
        {
            NPC.SetActive(false);
            NPCTooFew.SetActive(false);
            NPCReward.SetActive(true);
        }

        /// <summary>
        /// Waits for the save to load. Then it completes the quest if its id is in coinFlags and
        /// rebuilds every saved paint. The rebuilt paints raise totalSprayedCount, so Update then
        /// shows the matching NPC.
        /// </summary>
        IEnumerator RemoveIfObtained()
        {
            while (!worldData.worldLoaded)
            {
                yield return null;
            }

            for (int i = 0; i < worldData.coinFlags.Count; i++)
            {
                if (worldData.coinFlags[i] == myFlag)
                {
                    completeQuest();
                }
            }

            for (int i = 0; i < worldData.graffitiPaints.Count; i++)
            {
                Spray(worldData.graffitiPaints[i].position, worldData.graffitiPaints[i].angle, worldData.graffitiPaints[i].sprayIndex, worldData.graffitiPaints[i].color, worldData.graffitiPaints[i].size, worldData.graffitiPaints[i]);
            }
        }
    }
}
