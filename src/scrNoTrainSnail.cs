/*
 * While enabled, marks itself as present and on every frame forces the train manager's snail flag
 * off and the snail into its off state.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrNoTrainSnail : MonoBehaviour
{
    public static bool exists;

    // Update is called once per frame
    void Update()
    {
        scrTrainManager.snailShouldBeOn = false;

        scrSnail.instance.SwitchState(scrSnail.States.off);
    }

    private void OnEnable()
    {
        exists = true;
    }

    private void OnDisable()
    {
        exists = false;
    }
}
