using UnityEngine;

public class scrCheckForLevelUnlock : MonoBehaviour
{
    public int level = 1;

    private scrGameSaveManager saveManager;

    // Start is called before the first frame update
    void Start()
    {
        saveManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrGameSaveManager>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, since saved data may finish loading after Start.
        if (saveManager.loaded)
        {
            // level indexes unlockedLevels directly, so it must be within bounds.
            if (saveManager.gameData.generalGameData.unlockedLevels[level])
            {
                Destroy(gameObject);
            }
        }
    }
}
