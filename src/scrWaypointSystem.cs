/*
 * Screen-space marker for a world point. MovePointer places the pointer object, and each Update
 * projects it to the screen, hides the icon when the point is behind the camera, and fades the
 * canvas group out near the player and back in when far away.
 */
using UnityEngine;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine.SceneManagement;

public class scrWaypointSystem : MonoBehaviour
{
    public GameObject iconImage;
    public GameObject pointer;

    public TextMeshProUGUI distanceText;
    public TextMeshProUGUI distanceTextShadow;

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Compared against a squared distance, so the default of 10 means about 3.16 world units.
    /// </summary>
    float closeEnoughDistance = 10;

    Camera cam;

    public static scrWaypointSystem instance;

    bool iconShouldBeOn = false;

    float distance;

    private Transform _cachedCamTransform;
    private Transform _cachedPointerTransform;

    void Start()
    {
        instance = this;
        EnableIcon(false);
        _cachedPointerTransform = pointer.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Until the player camera exists nothing is updated; the frame that finds it also returns
        // early.
        if (cam == null)
        {
            if (PlayerCamera.instance != null)
            {
                if (PlayerCamera.instance.camera != null)
                {
                    cam = PlayerCamera.instance.camera;
                    _cachedCamTransform = cam.transform;
                }
            }
            return;
        }

        Vector3 pointerWorldPos = _cachedPointerTransform.position;

        // Check if pointer is behind the camera
        Vector3 dirToPointer = (pointerWorldPos - _cachedCamTransform.position).normalized;
        // A dot product of zero or less means the point is beside or behind the camera, where
        // WorldToScreenPoint would give a mirrored position.
        if (Vector3.Dot(dirToPointer, cam.transform.forward) <= 0)
        {
            iconImage.SetActive(false);
        }
        else
        {
            iconImage.SetActive(iconShouldBeOn);
        }

        // Update icon position
        Vector3 screenPos = cam.WorldToScreenPoint(pointerWorldPos);
        screenPos.z = 0;
        iconImage.transform.position = screenPos;

        // Update distance (optimized SqrMagnitude)
        if (MyCharacterController.instance != null)
        {
            // If no character exists, the last distance is kept and the fade continues from it.
            distance = Vector3.SqrMagnitude(MyCharacterController.instance.transform.position - pointerWorldPos);
        }

        // Fade logic
        if (distance < closeEnoughDistance)
            canvasGroup.alpha -= Time.deltaTime;
        else
            canvasGroup.alpha += Time.deltaTime;

        // Alpha moves by one per second, so a full fade takes one second.
        canvasGroup.alpha = Mathf.Clamp(canvasGroup.alpha, 0f, 1f);
    }

    public void MovePointer(Vector3 newPosition, float fadeInDistance = 10)
    {
        // Repeated calls with the same position do not restart the fade-in.
        if (newPosition != pointer.transform.position)
        {
            canvasGroup.alpha = 0;
            iconShouldBeOn = true;
            pointer.transform.position = newPosition;

            closeEnoughDistance = fadeInDistance;
        }
    }

    public void EnableIcon(bool on)
    {
        if (iconShouldBeOn != on)
        {
            canvasGroup.alpha = 0;
        }
        iconShouldBeOn = on;
    }

    private void OnSceneLoaded(Scene current)
    {
        EnableIcon(false);
    }
}
