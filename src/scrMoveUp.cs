/*
 * Moves the object upward at speed units per second after a move-up cue arrives, either from the
 * event on scrMoveUpCuePepper or scrMoveUpCue (chosen by isPeppers) or from a MoveUp call.
 */
using UnityEngine;

public class scrMoveUp : MonoBehaviour
{
    public float speed = 1;
    [HideInInspector]
    public bool moveUp;
    public bool moving;
    public bool isPeppers;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnEnable()
    {
        // Keep isPeppers unchanged while enabled, since OnDisable unsubscribes from whichever
        // event it names at that time.
        if (isPeppers)
        {
            scrMoveUpCuePepper.moveUpCueEvent.AddListener(ListenToMoveUpCue);
            return;
        }
        scrMoveUpCue.moveUpCueEvent.AddListener(ListenToMoveUpCue);
    }
    private void OnDisable()
    {
        if (isPeppers)
        {
            scrMoveUpCuePepper.moveUpCueEvent.RemoveListener(ListenToMoveUpCue);
            return;
        }
        scrMoveUpCue.moveUpCueEvent.RemoveListener(ListenToMoveUpCue);
    }
    /// <summary>
    /// The bool argument is ignored; any cue starts the move.
    /// </summary>
    void ListenToMoveUpCue(bool a)
    {
        moveUp = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (moveUp)
        {
            moving = true;
            moveUp = false;
        }
        // Nothing here clears moving, so the object keeps rising.
        if (moving)
        {
            transform.position += Vector3.up * Time.deltaTime * speed;

            // Die is called again on every moving frame while the component remains.
            if (GetComponent<scrFXzoom>())
            {
                GetComponent<scrFXzoom>().Die();
            }
        }       

    }

    public void MoveUp()
    {
        moveUp = true;
    }
}
