using UnityEngine;

/// <summary>
/// Fires the cue that puts Niko back in place once when spawned, then destroys itself.
/// </summary>
public class scrResetNikoCue : MonoBehaviour
{
	public static Cue_BoolEvent resetNikoCueEvent = new Cue_BoolEvent();

	private void Start()
	{
		resetNikoCueEvent.Invoke(true);
		Object.Destroy(base.gameObject);
	}
}
