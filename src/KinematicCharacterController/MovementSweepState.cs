/*
 * Four stages of a movement sweep; Initial has the value zero.
 */
namespace KinematicCharacterController
{
    public enum MovementSweepState
    {
        Initial,
        AfterFirstHit,
        FoundBlockingCrease,
        FoundBlockingCorner
    }
}
