/*
 * Rotates the object's z angle back and forth as a sine of time, up to wobbleAngle degrees either
 * way at wobbleSpeed radians per second, while keeping its x and y angles.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrUIwobble : MonoBehaviour
{
    public float wobbleAngle;
    public float wobbleSpeed;

    private Transform _cachedTransform;
    private CanvasRenderer _canvasRenderer;
    private CanvasGroup _canvasGroup;
    
    bool _shouldDoVisibilityCheck;
    bool _shouldDoCanvasGroupCheck;

    private void OnEnable()
    {
        _cachedTransform = transform;
        _canvasRenderer = GetComponent<CanvasRenderer>();
        _canvasGroup = GetComponentInParent<CanvasGroup>();
        _shouldDoVisibilityCheck = _canvasRenderer != null;
        _shouldDoCanvasGroupCheck = _canvasGroup != null;
    }
    
    void Update()
    {
        // Skips the rotation when an enclosing canvas group is fully transparent or the renderer
        // is culled.
        if (_shouldDoCanvasGroupCheck && _canvasGroup.alpha <= 0)
            return;
        if (_shouldDoVisibilityCheck && _canvasRenderer.cull)
            return;
        
        var eulerAngles = _cachedTransform.eulerAngles;
        transform.eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, Mathf.Sin(Time.time * wobbleSpeed) * wobbleAngle);
    }
}
