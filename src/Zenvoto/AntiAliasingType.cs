/*
 * Four anti-aliasing choices: none, or SMAA at low, medium or high.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Zenvoto
{
    public enum AntiAliasingType { None, SMAALow, SMAAMedium, SMAAHigh };
}
