using UnityEngine;

public class scrTrailerScaleUI : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (scrTrailerTools.trailerModeOn)
        {
            // Zero scale hides this UI while keeping the object active.
            transform.localScale = new Vector3(0, 0, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (scrTrailerTools.trailerModeOn)
        {
            // Applied every frame so that anything restoring the scale is overridden while trailer
            // mode is on.
            transform.localScale = new Vector3(0, 0, 0);
        }
    }
}
