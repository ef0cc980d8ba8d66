using UnityEngine;
using TMPro;

/// <summary>
/// The fish counter of the HUD: the fish caught in this world. It shows and hides through its
/// scrUIhider and rewrites its text when the count changes.
/// </summary>
public class scrFishDisplayer : MonoBehaviour
{
    public scrUIhider hider;
    public TextMeshProUGUI textMesh;

    private int cachedFish = -1;

    public bool visible
    {
        get { return hider.visible; }
        set { hider.visible = value; }
    }

    /// <summary>
    /// Shows the counter for the given seconds.
    /// </summary>
    public void Show(float seconds)
    {
        hider.Show(seconds);
    }

    void Update()
    {
        if (scrWorldSaveDataContainer.instance == null)
        {
            return;
        }
        int fish = scrWorldSaveDataContainer.instance.fishFlags.Count;
        if (cachedFish != fish)
        {
            cachedFish = fish;
            textMesh.text = fish.ToString();
        }
    }
}
