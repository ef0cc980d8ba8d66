using UnityEngine;

/// <summary>
/// This script mutes the music while the cutscene is active
/// </summary>
public class scrStopMusic : MonoBehaviour
{
    private scrAudioMixerMaster mixerMaster;

    // Start is called before the first frame update
    void Start()
    {
        mixerMaster = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrAudioMixerMaster>();

        // Music stays interrupted for as long as this object lives; destroying it returns the
        // mixer to normal.
        mixerMaster.ChangeState(scrAudioMixerMaster.States.interruptingMusic);
    }

    private void OnDestroy()
    {
        mixerMaster.ChangeState(scrAudioMixerMaster.States.normal);
    }  
}
