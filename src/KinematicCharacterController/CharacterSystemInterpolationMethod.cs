/*
 * Three interpolation choices: none, Unity's own or custom; None is zero.
 */
namespace KinematicCharacterController
{
    public enum CharacterSystemInterpolationMethod
    {
        None,
        Unity,
        Custom
    }
}
