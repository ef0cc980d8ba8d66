/*
 * Shows the world's bug count in a TextMeshPro label on the same object. Start looks up the save
 * data on the WorldMaster-tagged object, and Update rewrites the text only when the count differs
 * from the cached value, so unchanged frames build no string.
 */
using UnityEngine;
using TMPro;

public class scrBugDisplayer : MonoBehaviour {

    scrWorldSaveDataContainer worldData;
    /// <summary>
    /// Starts at -1 so the first Update that has world data writes the text, as long as the count
    /// is not -1 then.
    /// </summary>
    int cachedBugAmount = -1;
    TextMeshProUGUI textMesh;

    // Start is called before the first frame update
    void Start() {
        if (GameObject.FindGameObjectWithTag("WorldMaster")) {
            worldData = GameObject.FindGameObjectWithTag("WorldMaster").GetComponent<scrWorldSaveDataContainer>();
        }
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update() {
        // If no WorldMaster object was found in Start, the label is never updated.
        if (worldData != null) {
            if (cachedBugAmount != worldData.bugAmount) {
                textMesh.text = worldData.bugAmount.ToString();
                cachedBugAmount = worldData.bugAmount;
            }
        }
    }
}
