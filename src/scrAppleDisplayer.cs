/*
 * Shows the saved apple count in a UI text and reacts to two static flags set elsewhere: show
 * reveals the panel for 1.5 seconds, and shake rocks it about Z once.
 */
using UnityEngine;
using TMPro;

public class scrAppleDisplayer : MonoBehaviour
{
	public static bool show;
	public scrUIhider hider;
	public TextMeshProUGUI textMesh;

	public AnimationCurve shakeCurve;
	private float animationTimer;
	public static bool shake;

	int _cachedApples = 0;

	// Start is called before the first frame update
	void Start()
	{
		_cachedApples = scrGameSaveManager.instance.gameData.generalGameData.appleAmount;
		textMesh.text = _cachedApples.ToString();
	}

	// Update is called once per frame
	void Update()
	{
		// The text is only rebuilt when the saved count differs from the cached one.
		if(_cachedApples != scrGameSaveManager.instance.gameData.generalGameData.appleAmount)
		{
			_cachedApples = scrGameSaveManager.instance.gameData.generalGameData.appleAmount;
			textMesh.text = _cachedApples.ToString();
		}

		if (show)
		{
			hider.Show(1.5f);
			// Each flag is cleared once handled, so each time it is set gives one reaction.
			show = false;
		}
		if (shake)
		{
			// The timer runs at twice real time, so a shake lasts half a second and the curve
			// value times 20 gives degrees.
			animationTimer += Time.deltaTime * 2;

			transform.eulerAngles = new Vector3(0, 0, shakeCurve.Evaluate(animationTimer) * 20);
			if (animationTimer >= 1)
			{
				transform.eulerAngles = new Vector3(0, 0, 0);
				shake = false;
				animationTimer = 0;
			}
		}
	}
}
