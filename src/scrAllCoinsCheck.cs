/*
 * Sums the wave-2 per-level coin counts once at start. Every frame it then shows the saved coin
 * total against that sum on whichever world-space and UI text fields are assigned. On the first
 * frame the saved total reaches the sum, it swaps the two object lists' active states and reports
 * the achievement, and a flag limits that to once per instance.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class scrAllCoinsCheck : MonoBehaviour {
    private int totalCoinsInGame;
    private bool didTheThing;
    public List<GameObject> objectsToDisable = new List<GameObject>();
    public List<GameObject> objectsToEnable = new List<GameObject>();

    public TextMeshPro counter;
    public TextMeshProUGUI counterUI;

	void Start () {
        totalCoinsInGame = 0;
        for (int i = 0; i < levelData.coinsPerLevelWave2.Count; i++)
        {
            totalCoinsInGame += levelData.coinsPerLevelWave2[i];
        }

        // Puts both lists in their pre-completion state: objects to disable start on and objects
        // to enable start off.
        for(int i = 0; i < objectsToDisable.Count; i++)
        {
            objectsToDisable[i].SetActive(true);
        }

        for (int i = 0; i < objectsToEnable.Count; i++)
        {
            objectsToEnable[i].SetActive(false);
        }

        Debug.Log("Total coins in the game: " + totalCoinsInGame.ToString());
    }

    private void Update()
    {
        int coins = scrGameSaveManager.instance.gameData.generalGameData.coinAmountTotal;
        if(counter != null)
        {
            counter.text = coins.ToString() + " / " + totalCoinsInGame.ToString();
        }
        if(counterUI != null)
        {
            counterUI.text = coins.ToString() + " / " + totalCoinsInGame.ToString();
        }

        // With an empty coin list the sum is 0, so this fires on the first frame.
        if (coins >= totalCoinsInGame && !didTheThing)
        {
            for (int i = 0; i < objectsToDisable.Count; i++)
            {
                objectsToDisable[i].SetActive(false);
            }

            for (int i = 0; i < objectsToEnable.Count; i++)
            {
                objectsToEnable[i].SetActive(true);
            }

            didTheThing = true;

            scrAchievementManager.instance.EmployeeOfTheMonth();
        }
    }
}
