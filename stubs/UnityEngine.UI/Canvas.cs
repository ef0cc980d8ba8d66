// Stand-in for Unity's canvas types (UnityEngine): Canvas (target display and camera kept),
// CanvasGroup (alpha kept within 0..1; a group that is not interactable disables the selectables
// under it, up to a group that ignores its parent groups), CanvasRenderer (keeps whether it is
// culled) and RectTransformUtility (screen point to a point in a rectangle, by intersecting the
// rectangle's plane). Nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int targetDisplayValue;
        [SerializeField] Camera worldCameraValue;
        public int targetDisplay { get => targetDisplayValue; set => targetDisplayValue = value; }
        /// <summary>The camera of a screen-space-camera or world-space canvas; null for an overlay canvas.</summary>
        public Camera worldCamera { get => worldCameraValue; set => worldCameraValue = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float alphaValue = 1f;
        [SerializeField] bool interactableValue = true;
        [SerializeField] bool ignoreParentGroupsValue;
        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool interactable { get => interactableValue; set => interactableValue = value; }
        /// <summary>Host-facing: the groups above this one do not count for what is under it.</summary>
        public bool ignoreParentGroups { get => ignoreParentGroupsValue; set => ignoreParentGroupsValue = value; }
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point meets the plane of the rectangle, in the rectangle's local space.
        /// With no camera the canvas is an overlay, whose world units are screen pixels; with a camera the
        /// point is cast as a ray from the camera through the screen. False when it misses the plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = Vector3.forward;
            }
            else
            {
                float h = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
                float sx = Screen.width > 0 ? screenPoint.x / Screen.width * 2f - 1f : 0f;
                float sy = Screen.height > 0 ? screenPoint.y / Screen.height * 2f - 1f : 0f;
                origin = cam.transform.position;
                direction = cam.transform.rotation * new Vector3(sx * h * aspect, sy * h, 1f);
            }
            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Abs(facing) < 1E-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / facing;
            if (cam != null && t < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + direction * t);
            return true;
        }
    }
}
