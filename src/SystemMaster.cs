/*
 * Keeps the first instance alive across scene loads as a shared static reference and destroys any
 * later duplicate at once.
 */
using UnityEngine;

public class SystemMaster : MonoBehaviour
{

    public static GameObject SystemMasterObject;

    public static int mapSceneGoal;

    void Awake()
    {
        if (SystemMasterObject == null)
        {
            SystemMasterObject = this.gameObject;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }
}
