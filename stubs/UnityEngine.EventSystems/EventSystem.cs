// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, the EventSystem that keeps
// the selected object and tells the old and new selection of the change, and ExecuteEvents, which
// hands an event to the enabled handlers on an object. There is no input module: the host or a test
// sends pointer, move and submit events by calling the handlers.
using System.Collections.Generic;
using System.Linq;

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

        GameObject selected;
        internal bool alreadySelecting;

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
