using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keyboard shortcuts: Escape and 7 quit, and 9 loads nextLevel if enough coins are held.
/// </summary>
public class TestingControls : MonoBehaviour
{
    scrWorldSaveDataContainer worldData;

    public AudioSource audioError;
    public AudioSource audioSucces;

    [Header("Progression testing")]
    public bool useProgressionControls;
    public string nextLevel;
    public int coinsNeeded;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an object tagged WorldMaster in the scene; without one this throws at start.
        worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey("escape"))
        {
            Application.Quit();
        }

        // Once per press: holding the key does not repeat the sound or the load.
        if (Input.GetKeyDown("9") && useProgressionControls)
        {
            if(worldData.gameSaveManager.gameData.generalGameData.coinAmount >= coinsNeeded)
            {
                audioSucces.Play();
                SceneManager.LoadScene(nextLevel);
            }
            else
            {
                audioError.Play();
            }
        }

        if (Input.GetKey("7"))
        {
            Application.Quit();
        }
    }
}
