/*
 * Steps a UI Image through a list of sprites, advancing one frame each time a normalised timer
 * passes 1, then wrapping to the first frame when looping or halting on the last frame otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class scrAnimateSpriteList : MonoBehaviour
{
    public List<Sprite> frames = new List<Sprite>();
    public float timer;
    public int currentFrame;
    public float frameDuration = 0.2f;
    public bool loop = true;
    public bool isPlaying = true;
    public Image image;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying)
        {
            // A duration of 0.01 or less freezes the current frame.
            if (frameDuration > 0.01)
            {
                // With 0.2 the timer gains 5 per second, so a frame changes roughly every 0.2
                // seconds, and the overshoot is dropped when the timer is reset.
                timer += Time.deltaTime / frameDuration;

                if (timer > 1)
                {
                    currentFrame += 1;

                    if (currentFrame > frames.Count - 1)
                    {
                        if (loop)
                        {
                            currentFrame = 0;
                        }
                        else
                        {
                            isPlaying = false;
                            // Steps back so the last valid frame stays on screen.
                            currentFrame -= 1;
                        }
                    }

                    timer = 0;
                }
            }
        }

        if (frames.Count > 0)
        {
            image.sprite = frames[currentFrame];
        }
    }

    public void ChangeAnimation(List<Sprite> newAnimation)
    {
        // The timer and isPlaying are left as they are.
        currentFrame = 0;
        frames = newAnimation;
    }

    public void Play()
    {
        isPlaying = true;
    }
}
