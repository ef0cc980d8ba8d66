/*
 * Holds the result of checking one hit: whether it is stable, its inner and outer normals, any
 * valid step with its collider, and ledge details.
 */
using UnityEngine;

namespace KinematicCharacterController
{
    public struct HitStabilityReport
    {
        public bool IsStable;
        public Vector3 InnerNormal;
        public Vector3 OuterNormal;

        public bool ValidStepDetected;
        public Collider SteppedCollider;

        public bool LedgeDetected;
        public bool IsOnEmptySideOfLedge;
        public float DistanceFromLedge;
        public Vector3 LedgeGroundNormal;
        public Vector3 LedgeRightDirection;
        public Vector3 LedgeFacingDirection;
    }
}
