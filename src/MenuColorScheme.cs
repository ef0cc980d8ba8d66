/*
 * An asset that holds the menu palette: light, dark and highlighted font colours, plus button
 * state and background colours.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Menu Color Scheme", menuName = "Scriptable Objects/HCN Menu Color Scheme", order = 1)]
public class MenuColorScheme : ScriptableObject
{
    public Color LightFontColor;
    public Color DarkFontColor;
    public Color HighlightedFontColor;

    public Color ButtonColor;
    public Color PressedButtonColor;
    public Color DisabledButtonColor;
    public Color BackgroundColor;
    public Color DarkBackgroundColor;
}
