/*
 * Gives the object squash-and-stretch feedback by deforming its local scale on demand and easing
 * it back to a rest scale. Squish, Stretch, MinorSquish and SuperSquish set the deformed target
 * and raise isAnimating, and FixedUpdate then eases back in one of three ways, with super squish
 * taking priority over the custom curve and the custom curve over the plain ease. The rest scale
 * comes from the starting scale and multiplier, with y multiplied and x and z divided, and it is
 * recomputed on every animating step. Each trigger also repeats itself on squishCopier.
 */
using TMPro;
using UnityEngine;

public class Squisher : MonoBehaviour
{
    public float duration = 1000;
    private Vector3 scaleHome;
    private Vector3 OGScaleHome;
    public float multiplier = 1;
    public AnimationCurve superSquishAnimation;
    private Vector3 superSquishScale;
    private Vector3 squishScale;
    private bool superSquishing;
    private float superSquishTimer;
    public bool useCustomAnimation;
    public AnimationCurve customAnimation;
    private float customTimer = 1;
    private bool isStretching;
    public Squisher squishCopier; // the object will follow the squisher if it has one

    private void Start()
    {
        multiplier = 1;
        OGScaleHome = transform.localScale;

        // With multiplier 1 this equals the starting scale, while multiplier 2 would halve x and z
        // and double y.
        scaleHome = new Vector3(OGScaleHome.x / multiplier, OGScaleHome.y * multiplier, OGScaleHome.z / multiplier);
    }

    private bool isAnimating;

    void FixedUpdate()
    {
        if (isAnimating)
        {
            // Recomputed on every step so that a multiplier changed mid-animation moves the rest
            // target too.
            scaleHome = new Vector3(OGScaleHome.x / multiplier, OGScaleHome.y * multiplier, OGScaleHome.z / multiplier);
            
            // Snapping only happens in the plain ease mode, so in the curve modes isAnimating
            // stays true and the scale is rewritten on every physics step.
            if (Vector3.Distance(scaleHome, transform.localScale) < 0.01f && !superSquishing && !useCustomAnimation)
            {
                transform.localScale = scaleHome;

                isAnimating = false;
            }
            else
            {
                if (superSquishing)
                {
                    // Halving the step makes the super squish take two seconds to run from 0 to 1.
                    superSquishTimer += Time.deltaTime / 2;
                    superSquishTimer = Mathf.Clamp(superSquishTimer, 0, 1);

                    // A curve value of 0 gives the flattened superSquishScale and a value of 1
                    // gives the rest scale.
                    transform.localScale = superSquishScale + superSquishAnimation.Evaluate(superSquishTimer) * (scaleHome - superSquishScale);

                    if (superSquishTimer >= 1)
                    {
                        superSquishing = false;
                        transform.localScale = scaleHome;
                    }
                }
                else
                {
                    if (useCustomAnimation)
                    {
                        if (isStretching)
                        {
                            // Stretch recovery lasts one second, and squish recovery lasts about
                            // 0.6 seconds.
                            customTimer += Time.deltaTime / 1;

                        }
                        else
                        {
                            customTimer += Time.deltaTime / 0.6f;
                        }
                        
                        customTimer = Mathf.Clamp(customTimer, 0, 1);

                        transform.localScale = squishScale + customAnimation.Evaluate(customTimer) * (scaleHome - squishScale);

                        // The clamped timer stays at 1, so from here on every step holds the scale
                        // at rest.
                        if (customTimer >= 1)
                        {
                            transform.localScale = scaleHome;
                        }
                    }
                    else
                    {
                        // Each step closes 1/(1 + duration*0.01) of the remaining gap, and the
                        // default 1000 gives 1/11, or about 9%.
                        transform.localScale += (scaleHome - transform.localScale) / (1 + duration * 0.01f);
                    }
                }
            }
        }
    }

    public void Squish()
    {
        isAnimating = true;

        // In custom mode the next physics step replaces this immediate scale with the curve's
        // value at time 0.
        transform.localScale = new Vector3(scaleHome.x * 1.3f, scaleHome.y * 0.7f, scaleHome.z);

        if (useCustomAnimation)
        {
            squishScale = new Vector3(scaleHome.x * 1.4f, scaleHome.y * 0.6f, scaleHome.z);
            customTimer = 0;
            isStretching = false;
        }

        if (squishCopier != null)
        {
            squishCopier.Squish();
        }
    }

    public void Stretch()
    {
        isAnimating = true;

        transform.localScale = new Vector3(scaleHome.x * 0.6f, scaleHome.y * 1.5f, scaleHome.z);

        if (useCustomAnimation)
        {
            squishScale = new Vector3(scaleHome.x * 0.8f, scaleHome.y * 1.4f, scaleHome.z);
            customTimer = 0;
            isStretching = true;
        }

        if (squishCopier != null)
        {
            squishCopier.Stretch();
        }
    }

    public void MinorSquish()
    {
        isAnimating = true;

        transform.localScale = new Vector3(scaleHome.x * 1.2f, scaleHome.y * 0.8f, scaleHome.z);

        if (useCustomAnimation)
        {
            squishScale = new Vector3(scaleHome.x * 1.2f, scaleHome.y * 0.8f, scaleHome.z);
            customTimer = 0;
            isStretching = false;
        }

        if (squishCopier != null)
        {
            squishCopier.MinorSquish();
        }
    }

    public void SuperSquish()
    {
        isAnimating = true;

        // The scale is not set here, so the first step decides the starting shape from the curve
        // at time 0.
        superSquishScale = new Vector3(scaleHome.x * 2, scaleHome.y * 0.2f, scaleHome.z);
        superSquishing = true;
        superSquishTimer = 0;

        if (squishCopier != null)
        {
            squishCopier.SuperSquish();
        }
    }
}
