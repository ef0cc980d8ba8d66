/*
 * Plays the coin pickup sequence spawned for a collected coin: it holds the player in place, shows
 * the coin image above them and the coin UI, and plays its audio once. After half of waitFor it
 * adds the coin's flag, increments the current and total coin counts and saves the world data. At
 * waitFor Die hands control back and destroys the object after waitForDestroy. Spawners set myFlag
 * right after Instantiate.
 */
using UnityEngine;
using Rewired;
using TMPro;
using Michsky.MUIP;

namespace KinematicCharacterController.Core
{
	public class scrObtainCoin : MonoBehaviour
	{
        /// <summary>
        /// Saved into the coin flags as it stands, so an unset flag stores this default text.
        /// </summary>
        public string myFlag = "miss placed data";
        MyCharacterController characterController;
        public GameObject imageAboveCharacter;
        scrWorldSaveDataContainer worldData;
        public Texture txrCoin;
        float timer;
        bool dead;

        bool gaveCoin;
        scrLetterDisplayer letterDisplayer;
        AudioSource audioSource;
        bool audioPlayed;
        string textureType = "_MainTex";
        public TextMeshProUGUI counter;
        public float waitFor = 5;
        public float waitForDestroy = 1;
        public scrCoinDisplayer coinDisplayer;
        void Start()
        {
            characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<MyCharacterController>();
            characterController.state = MyCharacterController.States.Occupied;
            imageAboveCharacter = GameObject.FindGameObjectWithTag("ImageAboveCharacter");
            worldData = scrWorldSaveDataContainer.instance;
            letterDisplayer = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrLetterDisplayer>();
            audioSource = GetComponent<AudioSource>();
            // Found by object name rather than tag, so the scene needs an object named exactly
            // CoinDisplayer.
            coinDisplayer = GameObject.Find("CoinDisplayer").GetComponent<scrCoinDisplayer>();
            coinDisplayer.visible = true;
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
                // Re-enabled every frame until Die turns it off, so the image stays shown even if
                // other code hides it meanwhile.
                imageAboveCharacter.GetComponent<Renderer>().enabled = true;
                imageAboveCharacter.GetComponent<Renderer>().material.SetTexture(textureType, txrCoin);

                // The defaults give a 2.5 second delay before the coin is recorded; only SaveWorld
                // runs here, with no separate game save.
                if (timer > waitFor/2 && !gaveCoin)
                {
                    worldData.coinFlags.Add(myFlag);
                    worldData.gameSaveManager.gameData.generalGameData.coinAmount++;
                    worldData.gameSaveManager.gameData.generalGameData.coinAmountTotal++;
                    worldData.SaveWorld();
                    gaveCoin = true;
                }
            }
            if (!dead)
            {
                // Skipped while letters are showing; otherwise the player is held in Occupied with
                // zero velocity and blocked input each frame.
                if (!letterDisplayer.showLetters)
                {
                    characterController.blockMovementInput = true;
                    characterController.state = MyCharacterController.States.Occupied;
                    characterController.requestNewVelocity(new Vector3(0, 0, 0));
                    characterController.playerAnimationManager.isGettingItem = true;
                }
            }
        }

        void Die()
        {
            if (!dead)
            {
                characterController.blockMovementInput = false;
                characterController.state = MyCharacterController.States.Normal;
                characterController.playerAnimationManager.isGettingItem = false;
                imageAboveCharacter.GetComponent<Renderer>().enabled = false;
                characterController.playerAnimationManager.isGettingItem = false;
                Destroy(gameObject, waitForDestroy);
                dead = true;
                coinDisplayer.visible = false;
            }
        }
    }
}
