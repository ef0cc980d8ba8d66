using UnityEngine;
using TMPro;

/// <summary>
/// The coin counter of the HUD. It shows and hides through its scrUIhider and rewrites its text
/// when the coin amount changes.
/// </summary>
public class scrCoinDisplayer : MonoBehaviour
{
    public scrUIhider hider;
    public TextMeshProUGUI textMesh;

    private int cachedCoins = -1;

    public bool visible
    {
        get { return hider.visible; }
        set { hider.visible = value; }
    }

    void Update()
    {
        int coins = scrGameSaveManager.instance.gameData.generalGameData.coinAmount;
        if (cachedCoins != coins)
        {
            cachedCoins = coins;
            textMesh.text = coins.ToString();
        }
    }
}
