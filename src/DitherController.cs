/*
 * Publishes camera-based dithering data to shaders as globals: a dither texture, the camera
 * position, and a start/end distance band. The end of the band sits at the player's distance from
 * the camera, and the start lies ditherWidth closer. Awake stores the instance in a static field,
 * caches the camera and pushes every global once; Update is empty, so the range globals change
 * only when UpdateDitherRanges runs. DitherRegistrar components are tracked in a dictionary keyed
 * by their GameObject and moved between the "Obscurable" and "Default" layers as they register and
 * deregister.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class DitherController : MonoBehaviour {
    public Texture2D ditherTexture;
    public float ditherWidth = 0.5f;
    public GameObject playerCharacter;

    float ditherStartRange;
    float ditherEndRange;

    Camera camera;

    #region Singleton

    public static DitherController Instance;

    #endregion

    RaycastHit[] raycastHitBuffer = new RaycastHit[32];

    float raycastTimer = 0;

    private Dictionary<GameObject, DitherRegistrar> ditherRegistrars = new Dictionary<GameObject, DitherRegistrar>();

    public void Awake() {
        Instance = this;
        camera = GetComponent<Camera>();
        Shader.SetGlobalTexture("_NikoDitherTexture", ditherTexture);
        UpdateAll();
    }

    public void Update() {
    }


    private void UpdateAll() {
        UpdateDitherRanges();
    }

    private void OnDrawGizmosSelected() {

        // When the start range is at or beyond the end range, the two sphere colours swap, so an
        // inverted or zero-width band shows plainly in the scene view.
        bool distanceCheck = ditherStartRange >= ditherEndRange;

        Gizmos.color = distanceCheck ? Color.black : Color.white;
        Gizmos.DrawWireSphere(camera.transform.position, ditherStartRange);

        Gizmos.color = distanceCheck ? Color.white : Color.black;
        Gizmos.DrawWireSphere(camera.transform.position, ditherEndRange);
    }

    private void UpdateDitherRanges() {
        Shader.SetGlobalVector("_NikoCameraPosition", camera.transform.position);

        // Without a player or camera, the previous ranges are sent again unchanged. With
        // ditherWidth 0.5 and the player 10 units away, the band runs from 9.5 to 10.
        if (playerCharacter != null && camera != null) {
            ditherEndRange = Vector3.Distance(playerCharacter.transform.position, camera.transform.position);
            ditherStartRange = ditherEndRange - ditherWidth;
        }

        Shader.SetGlobalFloat("_NikoDitherStart", ditherStartRange);
        Shader.SetGlobalFloat("_NikoDitherEnd", ditherEndRange);
    }

    #region Registration

    public void Register(DitherRegistrar registrar) {
        // The layer is set before the duplicate and renderer checks, so an object that is not
        // added to the dictionary still ends up on the "Obscurable" layer.
        registrar.gameObject.layer = LayerMask.NameToLayer("Obscurable");

        if (ditherRegistrars.ContainsKey(registrar.gameObject)) {
            return;
        }

        if (registrar.gameObject.GetComponent<MeshRenderer>() == null) {
            return;
        }

        ditherRegistrars.Add(registrar.gameObject, registrar);
    }

    public void Deregister(DitherRegistrar registrar) {
        // The layer goes back to "Default" whether or not the object was in the dictionary.
        registrar.gameObject.layer = LayerMask.NameToLayer("Default");

        if (ditherRegistrars.ContainsKey(registrar.gameObject)) {
            ditherRegistrars.Remove(registrar.gameObject);
        }
    }

    #endregion
}
