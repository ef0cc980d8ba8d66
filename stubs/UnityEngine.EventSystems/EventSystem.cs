// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, the EventSystem that keeps
// the selected object and tells the old and new selection of the change, and ExecuteEvents, which
// hands an event to the enabled handlers on an object. The event system also plays the keys-and-pad
// part of the Input System's UI input module: each frame it reads the move and submit actions the
// host hands it and sends move and submit events to the selected object. There is no pointer part:
// the host or a test sends pointer events by calling the handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; the engine calls these lifecycle methods by name.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        /// <summary>The module's wait before a held move repeats, and between the repeats, in unscaled seconds.</summary>
        const float moveRepeatDelay = 0.5f, moveRepeatRate = 0.1f;

        GameObject selected;
        internal bool alreadySelecting;
        MoveDirection lastMoveDir = MoveDirection.None;
        float nextMoveTime;

        /// <summary>Host-facing: the UI actions the input module is handed, a Vector2 action that moves
        /// the selection and a button action that submits it.</summary>
        public InputAction move, submit;

        /// <summary>The event system enabled last, or null when none is enabled.</summary>
        public static EventSystem current => enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;

        public GameObject currentSelectedGameObject => selected;

        /// <summary>Moves the selection: the old object hears OnDeselect, then the new one OnSelect.</summary>
        public void SetSelectedGameObject(GameObject selection)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selection + " while already selecting an object.");
                return;
            }
            if (selection == selected) return;
            alreadySelecting = true;
            try
            {
                var data = new BaseEventData(this);
                ExecuteEvents.Execute<IDeselectHandler>(selected, data, (h, d) => h.OnDeselect(d));
                selected = selection;
                ExecuteEvents.Execute<ISelectHandler>(selected, data, (h, d) => h.OnSelect(d));
            }
            finally { alreadySelecting = false; }
        }

        /// <summary>The input module's turn: a move as the stick or keys point (past a dead zone of 0.6),
        /// at once, then again while held after the repeat delay and at the repeat rate; a submit when
        /// the submit action is pressed.</summary>
        void Update()
        {
            if (current != this) return;
            Vector2 v = move != null ? move.ReadValue<Vector2>() : Vector2.zero;
            var dir = v.magnitude < 0.6f ? MoveDirection.None
                : Mathf.Abs(v.x) > Mathf.Abs(v.y) ? (v.x > 0 ? MoveDirection.Right : MoveDirection.Left)
                : (v.y > 0 ? MoveDirection.Up : MoveDirection.Down);
            if (dir != MoveDirection.None && (dir != lastMoveDir || Time.unscaledTime >= nextMoveTime))
            {
                nextMoveTime = Time.unscaledTime + (dir != lastMoveDir ? moveRepeatDelay : moveRepeatRate);
                ExecuteEvents.Execute<IMoveHandler>(selected, new AxisEventData(this) { moveDir = dir, moveVector = v }, (h, d) => h.OnMove((AxisEventData)d));
            }
            lastMoveDir = dir;
            if (submit != null && submit.triggered)
                ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.submitHandler);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<ISubmitHandler> submit = (h, d) => h.OnSubmit(d);
        public static EventFunction<ISubmitHandler> submitHandler => submit;

        /// <summary>Calls the function on every active and enabled component of the target that handles
        /// T; false when there was none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>()
                .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled)
                .ToList();
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }
}
