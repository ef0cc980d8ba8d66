/*
 * Flips its texture-array animation between the mangle strip and the home strip at random moments,
 * naming each strip by its texture's name.
 */
using UnityEngine;

public class scrMangler : MonoBehaviour
{
	public Texture mangleTexture;
	public Texture homeTexture;
	scrAnimateTextureArray animator;
	bool isMangled;
	float timer;

	void Start()
	{
		animator = GetComponent<scrAnimateTextureArray>();
	}

	void Update()
	{
		// The timer drains 10 per second and is reset to a whole number from 0 to 9, so each phase
		// lasts 0 to 0.9 seconds: 5 gives half a second. It starts at zero, so the first frame
		// switches to the mangle strip.
		timer -= Time.deltaTime * 10;
		if (timer < 0)
		{
			if (isMangled == false)
			{
				animator.SetAnimationStrip(mangleTexture.name, true);
				isMangled = true;
			}
			else if (isMangled == true)
			{
				animator.SetAnimationStrip(homeTexture.name, false);
				isMangled = false;
			}

			timer = Random.Range(0, 10);

		}
	}
}
