/*
 * A serializable snapshot of a character motor: pose, base velocity, grounding flags and report,
 * and any attached rigidbody with its velocity. Assigning it copies the fields, but
 * AttachedRigidbody still refers to the same Rigidbody.
 */
using System;
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// All data relative to the character controller's state
    /// </summary>
    [Serializable]
    public struct KinematicCharacterMotorState
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 BaseVelocity;

        public bool MustUnground;
        public bool LastMovementIterationFoundAnyGround;
        public CharacterTransientGroundingReport GroundingStatus;

        public Rigidbody AttachedRigidbody;
        public Vector3 AttachedRigidbodyVelocity;
    }
}
