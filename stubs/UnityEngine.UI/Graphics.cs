// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic (colour and RectTransform), Image (keeps
// its sprite), RawImage (keeps its uv rect) and the Outline effect (keeps its colour and distance).
// Data holders only: nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color colorValue = Color.white;
        public virtual Color color { get => colorValue; set => colorValue = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class Image : Graphic
    {
        [SerializeField] Sprite spriteValue;
        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public class RawImage : Graphic
    {
        [SerializeField] Rect uvRectValue = new Rect(0f, 0f, 1f, 1f);
        public Rect uvRect { get => uvRectValue; set => uvRectValue = value; }
    }

    public class Outline : UIBehaviour
    {
        [SerializeField] Color effectColorValue = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 effectDistanceValue = new Vector2(1f, -1f);
        public Color effectColor { get => effectColorValue; set => effectColorValue = value; }
        public Vector2 effectDistance { get => effectDistanceValue; set => effectDistanceValue = value; }
    }
}
