/*
 * Binds a Unity Slider to either a DecimalOption or an IntOption whose modifier is exactly a
 * MinMaxModifier of the matching type, and takes the slider limits from the modifier's Range.
 * Start first runs the base Start, which loads the option, then tries decimal setup and then int
 * setup; mode records which one succeeded. Moving the slider writes the option value and applies
 * it only when Autoapply allows. Value changes and reverts on the option redraw the text and
 * reposition the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// A two-way slider
public class SliderOptionContainer : OptionContainer, IMoveHandler
{
    public Slider OptionSlider;
    public TextMeshProUGUI SliderText;

    bool isDecimalOption;
    private DecimalOption _decimalOption;
    private IntOption _intOption;
    private SliderOptionMode mode;

    protected override void Start()
    {
        base.Start();
        if (TrySetUpDecimalOption())
            return;

        TrySetUpIntOption();
    }

    private bool TrySetUpDecimalOption()
    {
        if (_option == null)
            return false;

        // Exact type comparison, so subclasses of DecimalOption are not bound here.
        if (_option.GetType() != typeof(DecimalOption))
            return false;

        _decimalOption = (DecimalOption) _option;
        if (_decimalOption.Modifier == null)
            return false;

        if (_decimalOption.Modifier.GetType() != typeof(MinMaxModifier<float>))
            return false;

        mode = SliderOptionMode.DECIMAL;

        MinMaxModifier<float> modifier = (MinMaxModifier<float>) _decimalOption.Modifier;
        OptionSlider.minValue = modifier.Range.Item1;
        OptionSlider.maxValue = modifier.Range.Item2;
        // Set before the listener is added, so this initial placement does not write back to the
        // option.
        OptionSlider.value = _decimalOption.Value;
        
        FormatText();

        OptionSlider.onValueChanged.AddListener((float newValue) => 
        {
            _decimalOption.Value = newValue;
            ApplyChanges();
        });

        _decimalOption.OnValueChanged.AddListener((float newValue) => 
        {
            FormatText();
        });

        // Setting OptionSlider.value fires onValueChanged if the position differs, so the reverted
        // value also passes back through the listener above and ApplyChanges.
        _decimalOption.OnValueReverted.AddListener((value) => 
        {
            OptionSlider.value = _decimalOption.Value;
            FormatText();
        });

        return true;
    }
    

    private bool TrySetUpIntOption()
    {
        if (_option == null)
            return false;

        if (_option.GetType() != typeof(IntOption))
            return false;

        _intOption = (IntOption) _option;
        if (_intOption.Modifier == null)
            return false;

        if (_intOption.Modifier.GetType() != typeof(MinMaxModifier<int>))
            return false;

        mode = SliderOptionMode.INT;

        MinMaxModifier<int> modifier = (MinMaxModifier<int>) _intOption.Modifier;
        OptionSlider.minValue = modifier.Range.Item1;
        OptionSlider.maxValue = modifier.Range.Item2;
        OptionSlider.value = _intOption.Value;

        FormatText();

        OptionSlider.onValueChanged.AddListener((float newValue) => 
        {
            // The cast truncates toward zero; for example, 3.7 becomes 3.
            _intOption.Value = (int)newValue;
            ApplyChanges();
        });

        _intOption.OnValueChanged.AddListener((int newValue) => 
        {
            FormatText();
        });

        _intOption.OnValueReverted.AddListener((value) => 
        {
            OptionSlider.value = _intOption.Value;
            FormatText();
        });

        return true;
    }

    public override void OnMove(AxisEventData eventData)
    {
        if (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right)
        {
            switch(mode) 
            {
                case SliderOptionMode.DECIMAL:
                    // Each move event shifts the value by 0.005, and Slider clamps the result to
                    // its min and max. For example, 0.5 moving right becomes 0.505.
                    OptionSlider.value += Mathf.Sign(eventData.moveVector.x) * 0.005f;
                    break;
                    
                case SliderOptionMode.INT:
                    // Integer options move one whole unit per move event.
                    OptionSlider.value += Mathf.Sign(eventData.moveVector.x);
                    break;
                default:
                    break;
            }
        }
        else
            base.OnMove(eventData);
    }

    private void FormatText()
    {
        switch(mode) {
            case SliderOptionMode.DECIMAL : 
                SliderText.text = _decimalOption.Format();
                // SetValueWithoutNotify keeps the slider in step with the option without firing
                // onValueChanged back into it.
                OptionSlider.SetValueWithoutNotify(_decimalOption.Value);
                break;
                
            case SliderOptionMode.INT : 
                SliderText.text = _intOption.Format();
                OptionSlider.SetValueWithoutNotify(_intOption.Value);
                break;
            default:
                break;
        }
    }

    private void ApplyChanges()
    {
        switch(mode) {
            case SliderOptionMode.DECIMAL:
                // Autoapply is false in the base, so unless a subclass overrides it the value is
                // only set, not applied.
                if (_decimalOption.IsDirty() && Autoapply())
                    _decimalOption.Apply();

                break;
            case SliderOptionMode.INT: 
                if (_intOption.IsDirty() && Autoapply())
                    _intOption.Apply();
                
                break;
        }
    }

    public override void OnOptionNavigationLayout(Selectable previous, Selectable next)
    {
        Navigation n = new()
        {
            mode = Navigation.Mode.Explicit,
            selectOnLeft = this,
            selectOnRight = this,
            selectOnUp = previous,
            selectOnDown = next
        };

        // Navigation is set on the slider itself, with left and right pointing to this container
        // and up and down to the neighbouring rows.
        OptionSlider.navigation = n;
    }
}
