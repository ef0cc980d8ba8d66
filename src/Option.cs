/*
 * The non-generic Option gives every IOption member a neutral default, so options of different
 * types can share one collection. Option<T> keeps a current, previous and default value. Every
 * assignment goes through a Modifier that decides what is stored, then marks the option dirty and
 * notifies listeners. Apply clears the dirty flag, and Revert returns to the value held before the
 * first unapplied change. The modifiers clamp a value to a range or limit it to a list, and the
 * list modifier can step through its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using JetBrains.Annotations;

using SimpleJSON;

using UnityEngine;
using UnityEngine.Events;

public class OptionEvent<T> : UnityEvent<T>
{
    
}

public class Option : IOption
{
    /// <summary>
    /// Raised only from ForceUpdate.
    /// </summary>
    public UnityEvent<IOption> OnOptionChanged = new UnityEvent<IOption>();
    
    virtual public void Revert()
    {
        
    }

    public virtual void ResetToDefault()
    {
        
    }

    public virtual void Apply()
    {
        
    }

    public virtual void ForceUpdate()
    {
        
    }

    public virtual bool IsDirty()
    {
        return false;
    }

    public virtual string Format()
    {
        return string.Empty;
    }

    public virtual string GetName()
    {
        return string.Empty;
    }

    public virtual void SetName(string name)
    {
        
    }

    public virtual JSONNode Serialize()
    {
        return null;
    }

    public virtual void Deserialize(JSONNode value)
    {
        
    }

    public virtual IOptionModifier GetModifier()
    {
        return null;
    }
}

public class Option<T> : Option
{
    public OptionEvent<T> OnValueChanged;

    public OptionEvent<bool> OnValueReverted;
	
    public Modifier<T> Modifier = new Modifier<T>();

    /// <summary>
    /// Captured only by the first assignment after a clean state. Example: from 60, setting 70 and
    /// then 80 leaves this at 60, so Revert goes back to 60.
    /// </summary>
    private T _previousValue;

    private T _value;

    private T _default;

    private Func<T, string> _formatFn;
	
	private string _name = "";
	
    private bool _isDirty = false;

    public T Default
    {
        get { return _default; }
        set { _default = value; }
    }

    public T Value
    {
        get => _value;
        set
        {
            if (!_isDirty)
            {
                _previousValue = _value;
            }

            // Verify decides what is stored. When AllowedValuesModifier rejects a value, the old
            // one stays, yet the option is still marked dirty and the event fires with the
            // unchanged value.
            Modifier?.Verify(ref _value, value);
            MarkAsDirty();
            
            OnValueChanged?.Invoke(_value);
        }
    }

    public T PreviousValue => _previousValue;

    /// <summary>
    /// The callback is attached before the first assignment, so it runs once during construction. A
    /// modifier set after construction does not check that first value.
    /// </summary>
    public Option(T value, UnityAction<T> callback = null, Func<T, string> formatFn = null)
    {
        OnValueChanged = new OptionEvent<T>();
        OnValueReverted = new OptionEvent<bool>();

        if (callback != null)
        {
            OnValueChanged.AddListener(callback);
        }
        

        // Set through Value so the modifier applies, then previous and default are overwritten to
        // the stored result, and the option starts with no unapplied change.
        Value = value;
        _isDirty = false;
        _previousValue = value;
        _default = value;
        _formatFn = formatFn;
    }

    public override void Revert()
    {
        Debug.Log("Reverting value from " + _value + " to " + _previousValue);
        // Revert writes the field directly, skipping the modifier; ForceUpdate hands the old value
        // back to the option's callback and listeners.
        _value = _previousValue;
        // Apply clears the dirty flag before the revert event and the listeners run.
        Apply();
        OnValueReverted?.Invoke(true);
        ForceUpdate();
    }

    /// <summary>
    /// Assigning through Value applies the modifier and notifies listeners once; ForceUpdate
    /// notifies them again, and Apply makes the default the committed value.
    /// </summary>
    public override void ResetToDefault()
    {
        Value = _default;
        ForceUpdate();
        Apply();
    }

    public void MarkAsDirty()
    {
        _isDirty = true;
    }

    public override bool IsDirty()
    {
        return _isDirty;
    }

    public override void Apply()
    {
        _isDirty = false;
    }

    /// <summary>
    /// Raises both events with the current value without changing it.
    /// </summary>
    public override void ForceUpdate()
    {
        OnValueChanged.Invoke(_value);
        OnOptionChanged.Invoke(this);
    }

    /// <summary>
    /// Skips the modifier, the dirty flag, the previous value and all events.
    /// </summary>
    public void SetValueWithoutNotify(T value)
    {
        _value = value;
    }

    public override string Format()
    {
        if (_formatFn != null)
        {
            return _formatFn(_value);
        }

        return _value.ToString();
    }

    public override string GetName()
    {
        return _name;
    }

    public override void SetName(string name)
    {
        _name = name;
    }

    /// <summary>
    /// The base form writes the value's ToString as a JSON string, and its Deserialize reads
    /// nothing back; the subclasses override both.
    /// </summary>
    public override JSONNode Serialize()
    {
        return new JSONString(_value.ToString());
    }
    public override void Deserialize(JSONNode value)
    {
        
    }

    public Option<T> SetModifier(Modifier<T> _modifier)
    {
        Modifier = _modifier;
        return this;
    }

    public override IOptionModifier GetModifier()
    {
        return Modifier;
    }
}


/// <summary>
/// The base modifier stores any new value as given, and GetValues returns null, meaning there is no
/// value list.
/// </summary>
public class Modifier<T> : IOptionModifier
{
    public virtual T[] GetValues()
    {
        return null;
    }

    public virtual void Verify(ref T oldValue, T newValue)
    {
        oldValue = newValue;
    }
}

public class MinMaxModifier<T> : Modifier<T> where T : IComparable<T>
{
	public (T Min, T Max) Range;

	public MinMaxModifier((T Min, T Max) _constraints)
	{
		Range = _constraints;
	}
	
	public override T[] GetValues()
	{
		return new T[] { Range.Min, Range.Max };
	}
	
    /// <summary>
    /// Clamps the value to the range. Example: with (60, 200), 250 is stored as 200 and 30 as 60.
    /// </summary>
    public override void Verify(ref T oldValue, T newValue)
    {
	    if (newValue.CompareTo(Range.Min) == -1)
	    {
		    oldValue = Range.Min;
		    return;
	    }

	    if (newValue.CompareTo(Range.Max) == 1)
	    {
		    oldValue = Range.Max;
		    return;
	    }
	    
        oldValue = newValue;
    }
}

public class AllowedValuesModifier<T> : Modifier<T>, IAllowedValuesModifier
{
    public List<T> AllowedValues;

    public AllowedValuesModifier(List<T> _allowedValues)
    {
        AllowedValues = _allowedValues;
    }

    public override T[] GetValues()
    {
        return AllowedValues.ToArray();
    }

    /// <summary>
    /// A value not in the list leaves the old value in place. Contains uses default equality, so
    /// tuples are compared by their elements.
    /// </summary>
    public override void Verify(ref T oldValue, T newValue)
    {
        if (AllowedValues.Contains(newValue))
        {
            oldValue = newValue;
        }
    }

    public int GetIndex(IOption option)
    {
        Option<T> basic = option as Option<T>;
        if (basic == null)
        {
            return -1;
        }

        return AllowedValues.IndexOf(basic.Value);
    }

    public int Count()
    {
        return AllowedValues.Count;
    }

    public bool TryGetValue(int index, ref T value)
    {
        if (index < 0 || index >= AllowedValues.Count)
        {
            return false;
        }

        value = AllowedValues.ElementAt(index);
        return true;
    }

    /// <summary>
    /// Moves one step toward the start of the list, staying on the first entry. A current value
    /// missing from the list gives index -1, which is clamped to 0.
    /// </summary>
    void IAllowedValuesModifier.Decrement(IOption option)
    {
        Option<T> basic = option as Option<T>;
        if (basic == null)
        {
            return;
        }

        int index = Mathf.Min(Mathf.Max(GetIndex(option) - 1, 0), Count() - 1);
        basic.Value = AllowedValues[index];
    }

    void IAllowedValuesModifier.Increment(IOption option)
    {
        Option<T> basic = option as Option<T>;
        if (basic == null)
        {
            return;
        }

        // Example: with the list {0, 1} and value 1, the index min(2, 1) = 1 keeps 1. A value
        // missing from the list moves to the first entry.
        int index = Mathf.Min(Mathf.Max(GetIndex(option) + 1, 0), Count() - 1);
        basic.Value = AllowedValues[index];
    }
}

/// <summary>
/// Stored as a JSON boolean.
/// </summary>
public class ToggleOption : Option<bool>
{
    public ToggleOption(bool value, UnityAction<bool> callback = null, Func<bool, string> formatFn = null) : base(value, callback, formatFn)
    {
        
    }

    public override JSONNode Serialize()
    {
        return Value;
    }

    public override void Deserialize(JSONNode value)
    {
        Value = value;
    }
}

/// <summary>
/// Stored as a JSON number. Deserialize assigns through Value, so a MinMaxModifier clamps what was
/// loaded.
/// </summary>
public class DecimalOption : Option<float>
{
    public DecimalOption(float value, UnityAction<float> callback = null, Func<float, string> formatFn = null) : base(value, callback, formatFn)
    {
        
    }

    public override JSONNode Serialize()
    {
        return Value;
    }

    public override void Deserialize(JSONNode value)
    {
        Value = value;
    }
}
