namespace KinematicCharacterController.Core
{
    /// <summary>
    /// A kind of furniture that scrBuildManager places in the cave.
    /// </summary>
    public class Furniture
    {
    }
}
