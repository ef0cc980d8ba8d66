/*
 * Copies the Inspector-assigned scheme into a static field in Awake so other scripts can read it.
 */
using UnityEngine;

public class MenuColorSchemePicker : MonoBehaviour
{
    [SerializeField] MenuColorScheme colorScheme;

    public static MenuColorScheme ColorScheme;

    void Awake()
    {
        ColorScheme = colorScheme;
    }
}
