// Stand-in for Unity's UI selectables (UnityEngine.UI): Selectable with its selection state,
// transition setting, colours and navigation, plus Navigation and ColorBlock. It keeps whether the
// pointer is over it and whether it holds the selection, works out its state from that and from the
// CanvasGroups above it, tells DoStateTransition of each change and moves the selection on OnMove.
// Drawing the state (tinting) is left out: nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct Navigation
    {
        public enum Mode { None, Automatic, Explicit }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    [System.Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
        public enum Transition { None, ColorTint }

        static readonly List<Selectable> enabledSelectables = new List<Selectable>();

        [SerializeField] Navigation navigationValue = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] Transition transitionValue = Transition.ColorTint;
        [SerializeField] ColorBlock colorsValue = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
        bool pointerInside, hasSelection;

        public Navigation navigation { get => navigationValue; set => navigationValue = value; }
        public Transition transition { get => transitionValue; set => transitionValue = value; }
        public ColorBlock colors { get => colorsValue; set => colorsValue = value; }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!InteractionAllowed()) return SelectionState.Disabled;
                if (hasSelection) return SelectionState.Selected;
                if (pointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        /// <summary>False when an enabled CanvasGroup on this object or above it, up to one that ignores
        /// its parent groups, is not interactable.</summary>
        internal bool InteractionAllowed()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!enabledSelectables.Contains(this)) enabledSelectables.Add(this);
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject) hasSelection = true;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            enabledSelectables.Remove(this);
            pointerInside = false;
            hasSelection = false;
            base.OnDisable();
        }

        /// <summary>Shows the given state. The stand-in draws nothing, so the base does nothing.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        void UpdateState()
        {
            if (isActiveAndEnabled) DoStateTransition(currentSelectionState, false);
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            UpdateState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            UpdateState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            pointerInside = true;
            UpdateState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            pointerInside = false;
            UpdateState();
        }

        /// <summary>Selects the neighbour in the direction of the move, as the navigation says.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: next = Neighbour(navigationValue.selectOnLeft, Vector3.left); break;
                case MoveDirection.Right: next = Neighbour(navigationValue.selectOnRight, Vector3.right); break;
                case MoveDirection.Up: next = Neighbour(navigationValue.selectOnUp, Vector3.up); break;
                case MoveDirection.Down: next = Neighbour(navigationValue.selectOnDown, Vector3.down); break;
            }
            if (next != null && next.isActiveAndEnabled) next.Select();
        }

        Selectable Neighbour(Selectable explicitTarget, Vector3 direction)
        {
            switch (navigationValue.mode)
            {
                case Navigation.Mode.Explicit: return explicitTarget;
                case Navigation.Mode.Automatic: return Nearest(transform.rotation * direction);
                default: return null;
            }
        }

        /// <summary>The enabled selectable that lies most squarely and closely in the given direction.</summary>
        Selectable Nearest(Vector3 direction)
        {
            Vector3 from = Centre(this);
            Selectable best = null;
            float bestScore = 0f;
            foreach (var s in enabledSelectables)
            {
                if (s == this || !s.isActiveAndEnabled || !s.InteractionAllowed() || s.navigationValue.mode == Navigation.Mode.None) continue;
                Vector3 d = Centre(s) - from;
                float along = Vector3.Dot(direction, d);
                if (along <= 0f) continue;
                float score = along / d.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        static Vector3 Centre(Selectable s)
            => s.transform is RectTransform rt ? rt.TransformPoint(rt.rect.center) : s.transform.position;
    }
}
