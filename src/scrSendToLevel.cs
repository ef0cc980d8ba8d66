using KinematicCharacterController.Core;
using UnityEngine;

public class scrSendToLevel : MonoBehaviour
{
    public int levelIndex;

    // Start is called before the first frame update
    void Start()
    {
        // Sends the player to levelIndex as soon as this object starts.
        scrTrainManager.instance.UseTrain(levelIndex, true);
    }
}
