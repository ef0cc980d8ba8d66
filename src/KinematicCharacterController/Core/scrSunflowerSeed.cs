/*
 * Animates a sunflower seed and collects it when the hamsterball touches it. A pickup saves the
 * seed's object name in the misc flags, which the hamsterball master uses to destroy the seed on
 * the next load. It then updates the master's count and icons and plays a sound, using a separate
 * set of clips for the last seed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KinematicCharacterController.Core 
{
    public class scrSunflowerSeed : MonoBehaviour 
    {
        public GameObject particleEffect;
        public GameObject quads;
        private scrWorldSaveDataContainer worldData;
        public scrHamsterballMaster ballMaster;
        public GameObject audioOneShot;
        public List<AudioClip> audioClipsObtain;
        public List<AudioClip> audioClipsFinish;
        public bool isPickedUp;

        private void Start()
        {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
        }

        void Update()
        {
            // The quads rock by up to 10 degrees while the whole seed spins at 90 degrees per
            // second.
            quads.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(Time.time * 5f) * 10f);
            transform.eulerAngles += new Vector3(0, Time.deltaTime * 90, 0);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only a collider whose object is named hamsterball collects the seed.
            if (other.name == "hamsterball")
            {
                worldData.miscFlags.Add(this.name);
                worldData.SaveWorld();

                GameObject particles = Instantiate(particleEffect);
                particles.transform.position = this.transform.position;
                // Destroy takes effect after the current frame, so the lines below still run.
                Destroy(this.gameObject);
                ballMaster.seedCount--;
                // Set so UpdateRecord stops counting this seed while it is still a child.
                this.isPickedUp = true;
                ballMaster.UpdateRecord();

                GameObject soundInstancer = Instantiate(audioOneShot);
                soundInstancer.transform.position = this.transform.position;
                // While seeds remain, an obtain clip plays at a random pitch; the last seed plays
                // a finish clip at normal pitch.
                if (ballMaster.seedCount > 0)
                {
                    soundInstancer.GetComponent<scrAudioOneShot>().setup(audioClipsObtain, 0.6f, UnityEngine.Random.Range(0.7f, 1.2f));
                }
                else
                {
                    soundInstancer.GetComponent<scrAudioOneShot>().setup(audioClipsFinish, 0.6f, 1f);
                }
            }
        }
    }
}
