/*
 * Keeps this object's mesh collider off at first and calls Hurt on the character each frame the
 * player is inside the trigger while the collider is off. Once the scrUIhider timer is exactly 1
 * and the player is outside the trigger, the collider is turned on, which also ends the hurting.
 */
using UnityEngine;
using KinematicCharacterController.Core;

public class scrBumpPlayerIfUIHider : MonoBehaviour
{
    public MeshCollider collider;
    private TriggerChecker trigger;
    private scrUIhider UIHider;
    private KinematicCharacterController.Core.MyCharacterController characterController;
    void Start()
    {
        collider.enabled = false;
        trigger = GetComponent<TriggerChecker>();
        UIHider = GetComponent<scrUIhider>();
        characterController = GameObject.FindGameObjectWithTag("CharacterController").GetComponent<KinematicCharacterController.Core.MyCharacterController>();
    }
    
    void Update()
    {
        if (!collider.enabled && trigger.foundPlayer()) {
            characterController.Hurt();
        }
        // Uses exact equality, so the collider turns on only on a frame where the timer equals 1.
        if (UIHider.timer == 1 && !trigger.foundPlayer()) {
            collider.enabled = true;
        }
    }
}
