/*
 * Cycles the volume's vignette colour through colors, blending from lastIndex to index over
 * duration seconds, then advancing both by one with wrap-around.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrVingetteColorRotation : MonoBehaviour
{
	private ZenvotoPostProcessingVolume volume;
	public List<Color> colors = new List<Color>();
	public float duration;
	private int index = 1;
	private int lastIndex;
	private float timer;

	private void Start()
	{
		this.volume = base.GetComponent<ZenvotoPostProcessingVolume>();
		// index starts one ahead of lastIndex, and with a single colour it wraps to 0.
		index %= colors.Count;
	}

	private void Update()
	{
		timer += Time.deltaTime / duration;
		if (timer > 1f)
		{
			timer = 0f;
			lastIndex++;
			index++;
			if (index > colors.Count - 1)
			{
				index = 0;
			}
			if (lastIndex > colors.Count - 1)
			{
				lastIndex = 0;
			}
		}
		if (volume != null)
		{
			volume.Profile.Vignette.Color = Color.Lerp(colors[lastIndex], colors[index], timer);
		}
	}
}
