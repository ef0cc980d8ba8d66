// Stand-in for Unity's UI controls (UnityEngine.UI): Button (onClick raised by a click or a submit),
// Slider (a value kept inside its range, onValueChanged raised when it changes), Toggle (isOn kept)
// and Scrollbar. Nothing is drawn.
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        /// <summary>How long a submit shows the pressed state before the button returns to its own state.</summary>
        const float SubmitPressSeconds = 0.1f;

        [SerializeField] ButtonClickedEvent onClickEvent = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => onClickEvent;

        bool CanPress() => isActiveAndEnabled && InteractionAllowed();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanPress()) onClickEvent.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!CanPress()) return;
            onClickEvent.Invoke();
            // a listener may have switched the button off
            if (!CanPress()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(EndSubmitPress());
        }

        IEnumerator EndSubmitPress()
        {
            yield return new WaitForSecondsRealtime(SubmitPressSeconds);
            DoStateTransition(currentSelectionState, false);
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float minimum = 0f;
        [SerializeField] float maximum = 1f;
        [SerializeField] float current;
        [SerializeField] SliderEvent onValueChangedEvent = new SliderEvent();

        public float minValue { get => minimum; set { minimum = value; Set(current, true); } }
        public float maxValue { get => maximum; set { maximum = value; Set(current, true); } }
        public float value { get => current; set => Set(value, true); }
        public SliderEvent onValueChanged => onValueChangedEvent;

        public void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, minimum, maximum);
            if (v == current) return;
            current = v;
            if (notify) onValueChangedEvent.Invoke(v);
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool on;
        public bool isOn { get => on; set => on = value; }
    }

    public class Scrollbar : Selectable { }
}
