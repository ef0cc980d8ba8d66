/*
 * Fades this object's own material by animating its "_FadeFactor" float in a coroutine over half a
 * second: down to 0.25, or back up to a base level of 1. A FadeOut or FadeIn call made while a
 * fade is running is ignored, so a fade always finishes before the direction can change.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class DitherRegistrar : MonoBehaviour {
    bool fullyVisible = true;

    Material material;

    bool isFading;
    float baseLevelAlpha = 1.0f;

    bool isHidden;

    private void OnEnable() {
        // Reading .material gives this renderer its own material instance, so fading one object
        // does not touch others that share the source material.
        material = GetComponent<MeshRenderer>().material;
    }

    private void OnDisable() {

    }

    public void Update() {
    }

    #region alpha

    public void FadeOut() {
        if (isFading) {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(FadeTo(0.25f, 0.5f));
    }

    public void FadeIn() {
        if (isFading) {
            return;
        }

        StopAllCoroutines();
        isFading = false;
        StartCoroutine(FadeTo(baseLevelAlpha, 0.5f));
    }

    private IEnumerator FadeTo(float aValue, float aTime) {
        fullyVisible = aValue == baseLevelAlpha;
        isFading = true;
        float alpha = material.GetFloat("_FadeFactor");
        // t advances by the frame's share of aTime. With aTime 0.5 at 60 fps, each step adds about
        // 0.033 and the loop ends after roughly 30 frames; the SetFloat after the loop then lands
        // exactly on the target.
        for (float t = 0.0f; t < 1.0; t += Time.deltaTime / aTime) {
            float newAlpha = Mathf.Lerp(alpha, aValue, t);
            material.SetFloat("_FadeFactor", newAlpha);
            yield return null;
        }

        material.SetFloat("_FadeFactor", aValue);
        isFading = false;
    }

    #endregion
}
