/*
 * Two input contexts, GAME and MENU; scrDisplayerSwitch reads its Hud button under GAME.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;

public enum GameInputFilter
{
    GAME,
    MENU
}
