/*
 * Displays the saved key count in a TextMeshPro label, reading the count from the save manager on
 * the tagged system object.
 */
using UnityEngine;
using TMPro;

public class scrKeyCounter : MonoBehaviour
{
    private scrGameSaveManager gameSaveManager;
    private TextMeshProUGUI textMesh;

    // Start is called before the first frame update
    void Start()
    {
        gameSaveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        textMesh = GetComponent<TextMeshProUGUI>();

        cachedKeys = gameSaveManager.gameData.generalGameData.keyAmount;
        textMesh.text = cachedKeys.ToString();
    }

    private int cachedKeys;

    // Update is called once per frame
    void Update()
    {
        // Comparing with the cached count means the text is rewritten, and a new string made, only
        // on frames where the count changed.
        if(cachedKeys != gameSaveManager.gameData.generalGameData.keyAmount)
        {
            textMesh.text = gameSaveManager.gameData.generalGameData.keyAmount.ToString();
            cachedKeys = gameSaveManager.gameData.generalGameData.keyAmount;
        } 
    }
}
