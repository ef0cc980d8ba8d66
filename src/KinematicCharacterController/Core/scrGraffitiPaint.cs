/*
 * Shows one piece of saved graffiti and lets the player clean it with the mop. Every entry point
 * calls TryInitialize first, so Place or Resize work even when called before Start has run. Update
 * makes the decal wobble while the player carries the mop inside its trigger. GetCleaned is hooked
 * to the character's landing event and deletes the graffiti when the player lands there with the
 * mop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core 
{
    public class scrGraffitiPaint : MonoBehaviour
    {
        /// <summary>
        /// Save entry for this graffiti; its sprayIndex picks the counter in myMaster that is
        /// lowered on cleaning.
        /// </summary>
        public graffitiPaint myPaintData;
        private Vector3 homeScale = Vector3.one;
        private float orthographicSize = 1;
        private TriggerChecker trigger;
        private MyCharacterController characterController;
        private scrWorldSaveDataContainer worldData;
        private float wobbleAmount;
        private scrCarrable mop;
        public scrGraffitiMaster myMaster;
        private Transform decal;
        private MeshRenderer decalRenderer;
        private LODGroup lodGroup;
        private bool isInitialized;

        private void Start()
        {
            TryInitialize();
            characterController.eventLand.AddListener(GetCleaned);
            
        }

        private void TryInitialize()
        {
            // Makes repeat calls cheap, since the references are looked up only once.
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
            // The first child is the decal, and its scale carries the size.
            decal = transform.GetChild(0);
            decalRenderer = GetComponentInChildren<MeshRenderer>();
            lodGroup = GetComponentInChildren<LODGroup>();
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            mop = GameObject.FindGameObjectWithTag("mop").GetComponent<scrCarrable>();
            trigger = GetComponent<TriggerChecker>();
        }

        public void Resize(float size)
        {
            TryInitialize();
            // The base size is kept so the wobble in Update scales around it instead of
            // compounding.
            orthographicSize = size;
            ForceResize(orthographicSize);
        }

        private void ForceResize(float size)
        {
            decal.localScale = homeScale * size;
            // Bounds are recalculated because the child's scale just changed.
            lodGroup.RecalculateBounds();
        }

        public void Place(float size, Material material)
        {
            TryInitialize();
            Resize(size);
            decalRenderer.sharedMaterial = material;
        }

        private void Update()
        {
            TryInitialize();

            if (mop.isBeingCarried && trigger.foundPlayer())
            {
                // Wobble fades in or out at 2 per second, so it takes half a second to reach full
                // strength.
                wobbleAmount += Time.deltaTime * 2f;
            }
            else
            {
                wobbleAmount -= Time.deltaTime * 2f;
            }
            wobbleAmount = Mathf.Clamp(wobbleAmount, 0f, 1f);
            // The scale swings by up to one eighth: at size 2 and full wobble it moves between
            // 1.75 and 2.25.
            ForceResize(orthographicSize * (1 +  Mathf.Sin(Time.time * 6f) / 8f * wobbleAmount));
        }

        private void GetCleaned()
        {
            // Same condition as the wobble, so only a landing made while carrying the mop inside
            // this graffiti's trigger cleans it.
            if (mop.isBeingCarried && trigger.foundPlayer())
            {
                // Removed from the save before the object is destroyed, so the cleaned graffiti is
                // not restored on the next load, and from the landing event, so it is not cleaned
                // again.
                myMaster.spraycansSprayedCount[myPaintData.sprayIndex] -= 1;
                worldData.graffitiPaints.Remove(myPaintData);
                worldData.SaveWorld();
                characterController.eventLand.RemoveListener(GetCleaned);
                Destroy(gameObject);
            }
        }
    }
}
