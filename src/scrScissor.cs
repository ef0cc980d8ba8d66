/*
 * Animates a scissor. Each ManagedUpdate advances a snip timer that shows the open model halfway
 * through a cycle and the closed model with a sound at the end of it. When move is set, it also
 * swings the local position back and forth between home and an offset toward moveTarget, shaped by
 * moveCurve. Visibility changes through the two MeshRenderers, and both model GameObjects stay
 * active.
 */
using UnityEngine;

public class scrScissor : MonoBehaviour
{   //grab the models of the Scissor as to change the visual state of itself.
    public GameObject modelOpen, modelClosed;

    //audio stuffs.
    public AudioSource audioSource;
    //object snapping timer, because this thing likes to snap things.
    float snipTimer;
    //shared deltatime.
    float deltaTime;
    //specific options.
    public bool move;

    public float moveDuration = 1f;
    float moveTimer;
    Vector3 homePos;
    Vector3 tarPos;
    bool toTarget = true;
    public AnimationCurve moveCurve;
    public Transform moveTarget;
    /// <summary>
    /// Set to true by scrMiscFlagCountSwitch once the last switch entry is reached.
    /// </summary>
    [HideInInspector]public static bool destroyAll;
    MeshRenderer m_Open;
    MeshRenderer m_Closed;
    /// <summary>
    /// Caches both renderers and activates both objects, so only renderer.enabled decides which
    /// model shows.
    /// </summary>
    void OnEnable()
    {
        m_Open = modelOpen.GetComponent<MeshRenderer>();
        m_Closed = modelClosed.GetComponent<MeshRenderer>();
        modelOpen.SetActive(true);
        modelClosed.SetActive(true);
    }
    void Start()
    { 
        // A random start phase keeps separate scissors from snipping at the same moment.
        snipTimer = Random.Range(0f,1f);
        homePos = transform.localPosition;
        // Adds the world-space offset to moveTarget onto the local home position.
        tarPos = homePos  + (moveTarget.position - transform.position);
    }

    public void UpdateAnimation(bool isOpen)
    {
        if(isOpen)
        {
            m_Open.enabled = true;
            m_Closed.enabled = false;
        }
        else
        {
            m_Open.enabled = false;
            m_Closed.enabled = true;

            // Unlike ManagedUpdate, the sound plays here only when the AudioSource is enabled.
            if(audioSource.enabled)
                audioSource.Play();
        }
    }

    /// <summary>
    /// Sets the position directly from a caller's t, through the same curve used by ManagedUpdate.
    /// </summary>
    public void UpdatePosition(float t)
    {
        transform.localPosition = Vector3.Lerp(homePos, tarPos, moveCurve.Evaluate(t));
    }
    public void ManagedUpdate()
    {   //grab my deltatime during the update.
        deltaTime = Time.deltaTime;
        //snipping timer.
        snipTimer += deltaTime*3f;
        if(snipTimer >= 0.5)
        {
            m_Open.enabled = true;
            m_Closed.enabled = false;
        }

        if(snipTimer >= 1f)
        {
            m_Open.enabled = false;
            m_Closed.enabled = true;
            audioSource.Play();
            snipTimer = 0f;
        }

        //tweens
        if(move)
        {
            // The position is taken before moveTimer moves, so the timer can pass 1 or drop below
            // 0 by one frame's step before the direction flips. Each leg lasts moveDuration
            // seconds.
            transform.localPosition = Vector3.Lerp(homePos, tarPos, moveCurve.Evaluate(moveTimer));
            if(toTarget)
            {
                moveTimer += deltaTime/moveDuration;

                if(moveTimer >=1)
                {
                    toTarget = false;   
                }
            }
            else
            {
                moveTimer -= deltaTime/moveDuration;

                if(moveTimer <=0)
                {
                    toTarget = true;
                }
            }
        }
    }
}
