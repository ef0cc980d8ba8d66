using UnityEngine;

namespace KinematicCharacterController.Core
{
    /// <summary>
    /// One frame of player input, handed from MyPlayer to MyCharacterController.SetInputs.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool Jump;
        public bool JumpDown;
        public bool JumpUp;
        public bool DiveDown;
        public bool DiveUp;
    }
}
