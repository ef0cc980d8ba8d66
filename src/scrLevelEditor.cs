/*
 * Holds a bounds box and outlines it as a wire cube while selected.
 */
using UnityEngine;

public class scrLevelEditor : MonoBehaviour
{
    public Bounds EditorBounds;

    public void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(EditorBounds.center, EditorBounds.size);
    }
}
