/*
 * Plays the cassette pickup sequence that a collected cassette spawns: it holds the player, shows
 * the cassette image above them and the cassette UI, and plays its audio once. Halfway through
 * waitFor seconds it records the cassette flag, bumps the saved cassette count and saves both the
 * world and the game. At waitFor seconds Die restores control and schedules its own destruction.
 * The spawner sets flag right after Instantiate, before the save step reads it.
 */
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
	public class scrObtainCassette : MonoBehaviour
	{
        public string flag;
        MyCharacterController characterController;
        public GameObject imageAboveCharacter;
        scrWorldSaveDataContainer worldData;
        public Texture txrCassette;
        float timer;
        /// <summary>
        /// Set by Die; after that Update does nothing, so the control released in Die is not taken
        /// back.
        /// </summary>
        bool dead;

        bool gaveCassette;
        scrLetterDisplayer letterDisplayer;
        AudioSource audioSource;
        bool audioPlayed;
        public float waitFor = 5;
        public float waitForDestroy = 1;
        scrCassetteDisplayer cassetteDisplayer;
        string textureType = "_MainTex";
        void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            characterController.state = MyCharacterController.States.Occupied;
            imageAboveCharacter = GameObject.FindGameObjectWithTag("ImageAboveCharacter");
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
            letterDisplayer = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrLetterDisplayer>();
            audioSource = GetComponent<AudioSource>();
            cassetteDisplayer = GameObject.FindGameObjectWithTag("UIcassettes").GetComponent<scrCassetteDisplayer>();
            // Title and artist are blanked here; nothing in this class fills them.
            cassetteDisplayer.title.text = "";
            cassetteDisplayer.artist.text = "";
            cassetteDisplayer.visible = true;
            Invoke("Die", waitFor);
        }

        void Update()
        {
            if (!dead)
            {
                transform.position = characterController.transform.position;
                timer += Time.deltaTime;
                if (!audioPlayed)
                {
                    audioSource.Play();
                    audioPlayed = true;
                }
                // With the default waitFor of 5, the flag is saved once the timer passes 2.5
                // seconds; gaveCassette limits this to a single save.
                if (timer > waitFor/2 && !gaveCassette)
                {
                    worldData.cassetteFlags.Add(flag);
                    worldData.gameSaveManager.gameData.generalGameData.cassetteAmount++;
                    worldData.SaveWorld();
                    worldData.gameSaveManager.SaveGame();
                    gaveCassette = true;
                }
            }
            if (!dead)
            {
                // Skipped while letters are displayed, so the player is only held when no letters
                // show.
                if (!letterDisplayer.showLetters)
                {
                    characterController.state = MyCharacterController.States.Occupied;
                    imageAboveCharacter.GetComponent<Renderer>().enabled = true;
                    imageAboveCharacter.GetComponent<Renderer>().material.SetTexture(textureType, txrCassette);
                    characterController.blockMovementInput = true;
                    // The state goes to Occupied and then to Normal in the same frame, so Normal
                    // is what remains after this block; blockMovementInput and the zero velocity
                    // are what hold the player.
                    characterController.state = MyCharacterController.States.Normal;
                    characterController.requestNewVelocity(new Vector3(0, 0, 0));
                    characterController.playerAnimationManager.isGettingItem = true;
                }
            }
        }

        void Die()
        {
            // The release steps run only once; waitForDestroy (default 1 second) keeps the object
            // alive briefly after control is returned.
            if (!dead)
            {
                cassetteDisplayer.visible = false;
                characterController.blockMovementInput = false;
                characterController.state = MyCharacterController.States.Normal;
                imageAboveCharacter.GetComponent<Renderer>().enabled = false;
                characterController.playerAnimationManager.isGettingItem = false;
                Destroy(gameObject, waitForDestroy);
                dead = true;
            }
        }
    }
}
