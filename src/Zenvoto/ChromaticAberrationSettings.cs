using UnityEngine;

namespace Zenvoto
{
    /// <summary>
    /// Serializable copy of Chromatic Aberration settings. The stack blends it between volumes and
    /// turns the effect on only when the blended Intensity is above 0. Its default is set in Reset,
    /// which the constructor calls.
    /// </summary>
    [System.Serializable]
    public class ChromaticAberrationSettings
    {
        /// <summary>
        /// 0 leaves the effect off. The stack sends 0.05 times this to the shader, so 1 gives 0.05.
        /// </summary>
        public float Intensity;

        public ChromaticAberrationSettings()
        {
            Reset();
        }

        public void Reset()
        {
            Intensity = 0f;
        }

        /// <summary>
        /// Follows the same rules as VignetteSettings.Lerp. An exact 0 copies a, 1 or more copies
        /// b, and anything else is a clamped linear blend, so this may be a or b itself. For
        /// example, Intensity going from 0 to 0.8 at t 0.25 gives 0.2.
        /// </summary>
        public void Lerp(ChromaticAberrationSettings a, ChromaticAberrationSettings b, float t)
        {
            if (t == 0f)
            {
                Intensity = a.Intensity;
            }
            else if (t >= 1f)
            {
                Intensity = b.Intensity;
            }
            else
            {
                Intensity = Mathf.Lerp(a.Intensity, b.Intensity, t);
            }
        }
    }
}
