/*
 * Stores post-processing settings as a ScriptableObject asset: a color grading LUT with post
 * exposure, then vignette, chromatic aberration and bloom settings, each paired with its own
 * on/off flag.
 */
using UnityEngine;

namespace Zenvoto
{
	/// <summary>
	/// Adds a menu entry for creating this profile as an asset.
	/// </summary>
	[CreateAssetMenu(fileName = "Profile", menuName = "[Here Comes Niko Post-Processing]/Profile", order = 1)]
	public class ZenvotoPostProcessingProfile : ScriptableObject
	{
		public bool UseColorGrading;
		public Texture3D ColorGradingLUT;
		public float PostExposure;

		public bool UseVignette;
		public VignetteSettings Vignette;

		public bool UseChromaticAberration;
		public ChromaticAberrationSettings ChromaticAberration;

		public bool UseBloom;
		public BloomSettings Bloom;
	}
}
