using UnityEngine;

/// <summary>
/// Fires Pepper's move-up cue once when spawned, then destroys itself.
/// </summary>
public class scrMoveUpCuePepper : MonoBehaviour
{
	public static Cue_BoolEvent moveUpCueEvent = new Cue_BoolEvent();

	private void Start()
	{
		moveUpCueEvent.Invoke(true);
		Object.Destroy(base.gameObject);
	}
}
