/*
 * Caps the frame rate by holding the main thread at the end of each frame until a running deadline
 * is reached; the deadline moves forward by one frame period per frame. The waiting is done by a
 * coroutine started in OnEnable. A listener on the max-frame-rate option restarts the deadline
 * from the current time, so a new rate takes effect without catching up on earlier frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zenvoto;
using UnityEngine;

public class scrFrameLimiter : MonoBehaviour
{
    private float currentFrameTime;
    private Coroutine fpsLoop;

    private bool isLimiting = true;

    private void OnEnable()
    {
        currentFrameTime = Time.realtimeSinceStartup;
        fpsLoop = StartCoroutine("WaitForNextFrame");

        GameOptions.OnMaxFrameRateChanged.AddListener(OnMaxFpsChanged);
    }

    private void OnMaxFpsChanged(int value)
    {
        currentFrameTime = Time.realtimeSinceStartup;
    }

    private void OnDisable()
    {
        GameOptions.OnMaxFrameRateChanged.RemoveListener(OnMaxFpsChanged);

        StopAllCoroutines();
    }

    private IEnumerator WaitForNextFrame()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            // At 60 fps each frame pushes the deadline 1/60 ≈ 0.0167 s further.
            currentFrameTime += 1.0f / GameOptions.MaxFrameRate;

            var t = Time.realtimeSinceStartup;
            // After a long frame the deadline starts again from now rather than running behind.
            if (currentFrameTime < t)
                currentFrameTime = t;
            // Thread.Sleep can overshoot, so it stops 10 ms short and the spin loop below covers
            // the rest; 16.7 ms left sleeps 6 ms, then spins.
            var sleepTime = currentFrameTime - t - 0.01f;
            if (sleepTime > 0)
            {
                Thread.Sleep((int)(sleepTime * 1000f));
            }

            while (t < currentFrameTime)
            {
                t = Time.realtimeSinceStartup;
            }
        }
    }
}
