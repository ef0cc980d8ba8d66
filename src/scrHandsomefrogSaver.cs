using UnityEngine;

public class scrHandsomefrogSaver : MonoBehaviour
{
    public KinematicCharacterController.Core.scrTextboxTrigger textboxTrigger;
    bool triggered;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Writes once, when the conversation is no longer new, into the entry for the current
        // world.
        if (!textboxTrigger.isNewConversation && !triggered) {
            triggered = true;
            scrGameSaveManager.instance.gameData.generalGameData.handsomeFrogs[scrWorldSaveDataContainer.instance.worldIndex] = true;
        }
    }
}
