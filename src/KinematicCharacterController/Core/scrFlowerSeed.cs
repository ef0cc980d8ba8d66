/*
 * Makes a carried seed plantable. Each landing while it is carried spawns a SeedPlanter on the
 * grid cell under the player, linked back to this seed. When a pot is hit, the seed drops with the
 * planting sound instead of the usual drop sound.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController.Core
{
    public class scrFlowerSeed : MonoBehaviour
    {
        MyCharacterController characterController;
        public GameObject SeedPlanter;
        scrCarrable carrable;
        GameObject newSeedPlanter;
        GameObject myPot;

        public List<AudioClip> sndDropSeed;
        public List<AudioClip> sndPlantSeed;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            characterController.eventLand.AddListener(GetPlanted);

            carrable = GetComponent<scrCarrable>();

            // Sets the drop sound as the normal putdown sound; OnPotHit changes it only around its
            // own StopCarry.
            carrable.sndPutdown = sndDropSeed;
        }

        // Update is called once per frame
        void Update()
        {
        }

        void GetPlanted()
        {
            if (carrable.isBeingCarried)
            {
                newSeedPlanter = Instantiate(SeedPlanter);
                // The planter sits under the seed's grandparent. The world position is read back
                // in that space, and x and z are rounded to whole-unit cells at local height 0.
                newSeedPlanter.transform.parent = transform.parent.parent;
                newSeedPlanter.transform.position = characterController.transform.position;
                newSeedPlanter.transform.parent = transform.parent.transform.parent;
                newSeedPlanter.transform.localEulerAngles = new Vector3(0, 0, 0);
                newSeedPlanter.transform.localPosition = new Vector3(Mathf.Round(newSeedPlanter.transform.localPosition.x), 0, Mathf.Round(newSeedPlanter.transform.localPosition.z));
                
                // The pot uses this link to call OnPotHit.
                newSeedPlanter.GetComponent<scrFlowerPlanter>().mySeed = this;
            }
        }

        public void OnPotHit()
        {
            if (carrable.isBeingCarried)
            {
                carrable.sndPutdown = sndPlantSeed;
                carrable.StopCarry(false, false);
                carrable.sndPutdown = sndDropSeed;
            }
        }

        void KillPlanter()
        {
            Destroy(newSeedPlanter);
        }
    }
}
