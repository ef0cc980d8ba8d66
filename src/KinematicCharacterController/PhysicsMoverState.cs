/*
 * A serializable value holding a mover's position and rotation, plus its linear and angular
 * velocity.
 */
using System;
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// State of a PhysicsMover.
    /// </summary>
    [Serializable]
    public struct PhysicsMoverState
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Velocity;
        public Vector3 AngularVelocity;
    }
}
