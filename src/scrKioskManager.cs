/*
 * Runs a kiosk that sells one level. Once the save has loaded, it shows one of three NPC objects
 * (bought, can afford, cannot afford), a coin-versus-price label and the broken or fixed elevator,
 * chosen again every frame from the coin count and unlocked flags. It also posts an almost-enough
 * note and an enough note, each once, and removes the almost note when the price is reached.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class scrKioskManager : MonoBehaviour
{
    public int buyableLevel;
    int levelPrice;

    public GameObject NPCnomoney;
    public GameObject NPCbuy;
    public GameObject NPCbought;

    public TextMeshPro textMesh;

    public GameObject brokenElevator;
    public GameObject fixedElevator;

    public scrGameSaveManager saveManager;

    bool hasBought;

    // Start is called before the first frame update
    void Start()
    {
        // The inspector value is shifted by one before any lookup, so a buyableLevel of 2 reads
        // the price and the unlocked flag at index 3.
        buyableLevel++;

        levelPrice = levelData.levelPrices[buyableLevel];


        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();

        // All three NPCs start hidden until Update picks one after the save has loaded.
        NPCnomoney.SetActive(false);
        NPCbuy.SetActive(false);
        NPCbought.SetActive(false);

        StartCoroutine("RemoveIfObtained");
    }

    private string cachedCoinText = "";
    /// <summary>
    /// Starts at -1 so the first loaded frame builds the label.
    /// </summary>
    private int cachedCoinAmount = -1;

    // Update is called once per frame
    void Update()
    {
        if (saveManager.loaded)
        {
            // Only recalculate string when coin amount changes
            int currentCoins = saveManager.gameData.generalGameData.coinAmount;
            // The price is fixed after Start, so only a coin change can alter the label; for
            // example 7 coins and a price of 10 give "7/10".
            if (cachedCoinAmount != currentCoins)
            {
                cachedCoinAmount = currentCoins;
                cachedCoinText = saveManager.gameData.generalGameData.coinAmount.ToString() + "/" + levelPrice.ToString();
            }

            // Bought takes priority over affordability: once the level is unlocked, the label is
            // hidden whatever the coin count.
            if (saveManager.gameData.generalGameData.unlockedLevels[buyableLevel])
            {
                NPCnomoney.SetActive(false);
                NPCbuy.SetActive(false);
                NPCbought.SetActive(true);

                textMesh.text = "";
                textMesh.gameObject.SetActive(false);

                if (brokenElevator != null)
                {
                    brokenElevator.SetActive(false);
                }
                
                if (fixedElevator != null)
                {
                    fixedElevator.SetActive(true);
                }
            }
            else
            {
                // The affordable and unaffordable branches differ only in which NPC is shown; both
                // show the label and the broken elevator.
                if (saveManager.gameData.generalGameData.coinAmount >= levelPrice)
                {
                    NPCnomoney.SetActive(false);
                    NPCbuy.SetActive(true);
                    NPCbought.SetActive(false);

                    textMesh.text = cachedCoinText;
                    textMesh.gameObject.SetActive(true);

                    if (brokenElevator != null)
                    {
                        brokenElevator.SetActive(true);
                    }

                    if (fixedElevator != null)
                    {
                        fixedElevator.SetActive(false);
                    }
                }
                else
                {
                    NPCnomoney.SetActive(true);
                    NPCbuy.SetActive(false);
                    NPCbought.SetActive(false);


                    textMesh.text = cachedCoinText;
                    textMesh.gameObject.SetActive(true);

                    if (brokenElevator != null)
                    {
                        brokenElevator.SetActive(true);
                    }

                    if (fixedElevator != null)
                    {
                        fixedElevator.SetActive(false);
                    }
                }
            }
        }

        // Cache values for comparisons
        int coins = saveManager.gameData.generalGameData.coinAmount;
        // Read after the branch above, so it reflects this frame's NPC choice.
        bool boughtActive = NPCbought.activeSelf;

        // Check conditions only when needed
        if (coins >= levelPrice && !boughtActive && !sentNoteEnough && noteEnough != null)
        {
            // Sent once per kiosk lifetime, when coins reach the price and the bought NPC is not
            // showing.
            sentNoteEnough = true;
            scrNotificationDisplayer.instance.AddNotification(noteEnough);
        }

        // Because the enough check runs first, reaching the full price in one step sets
        // sentNoteEnough and this note is never sent; with a price of 10, having 9 coins sends it.
        if (coins >= (levelPrice - 1) && !boughtActive && !sentNoteAlmost && noteAlmost != null && !sentNoteEnough)
        {
            sentNoteAlmost = true;
            scrNotificationDisplayer.instance.AddNotification(noteAlmost);
        }

        // Removal happens once, after the almost note was sent and the price is reached; the
        // enough note stays.
        if (sentNoteAlmost && coins >= levelPrice && !removedNoteAlmost)
        {
            scrNotificationDisplayer.instance.RemoveNotification(noteAlmost);
            removedNoteAlmost = true;
        }
    }

    /// <summary>
    /// Loops over the list but checks the same index every time. hasBought is set but never read.
    /// </summary>
    IEnumerator RemoveIfObtained()
    {
        while (!saveManager.loaded)
        {
            yield return null;
        }

        //remove level if obtained
        for (int i = 0; i < saveManager.gameData.generalGameData.unlockedLevels.Count; i++)
        {
            if (saveManager.gameData.generalGameData.unlockedLevels[buyableLevel])
            {
                hasBought = true;
            }
        }
    }



    public Notification noteEnough;
    bool sentNoteEnough;

    public Notification noteAlmost;
    bool sentNoteAlmost;
    bool removedNoteAlmost;
}
