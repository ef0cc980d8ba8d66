using UnityEngine;
using KinematicCharacterController.Core;

/// <summary>
/// Sends the player back to the checkpoint whenever they are swimming, while isOn is set.
/// </summary>
public class scrWaterIsDeath : MonoBehaviour
{
    MyCharacterController _characterController;
    public static bool isOn = true;
    // Start is called before the first frame update
    void Start()
    {   
        // The static flag is reset on each scene start because the level end switches it off.
        isOn = true;
        _characterController = MyCharacterController.instance;
    }

    // Update is called once per frame
    void Update()
    {
        if(_characterController.state == MyCharacterController.States.Swimming && isOn)
        {
            _characterController.BackToDaisy();
        }
    }
}
