/*
 * Three internal values for the left, right and middle mouse buttons, in that order from zero.
 */
using UnityEngine;

namespace CameraController
{
    internal enum MouseButtonDown
    {
        MBD_LEFT,
        MBD_RIGHT,
        MBD_MIDDLE
    }
}
