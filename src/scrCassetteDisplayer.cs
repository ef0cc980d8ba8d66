using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The cassette counter of the HUD, with the title and artist of the song playing and an icon per
/// cassette. It shows and hides through its scrUIhider and rewrites its count when the cassette
/// amount changes.
/// </summary>
public class scrCassetteDisplayer : MonoBehaviour
{
    public scrUIhider hider;
    public TextMeshProUGUI textMesh;
    public TextMeshProUGUI title;
    public TextMeshProUGUI artist;
    public List<GameObject> icons = new List<GameObject>();

    private int cachedCassettes = -1;

    public bool visible
    {
        get { return hider.visible; }
        set { hider.visible = value; }
    }

    void Update()
    {
        int cassettes = scrGameSaveManager.instance.gameData.generalGameData.cassetteAmount;
        if (cachedCassettes != cassettes)
        {
            cachedCassettes = cassettes;
            textMesh.text = cassettes.ToString();
        }
    }
}
