using SimpleJSON;

/// <summary>
/// A settings entry that is saved as JSON and can be applied, reverted or reset.
/// </summary>
public interface IOption
{
    string GetName();
    void SetName(string name);
    string Format();

    JSONNode Serialize();
    void Deserialize(JSONNode value);

    void ForceUpdate();

    void Apply();
    bool IsDirty();
    void Revert();

    void ResetToDefault();

    IOptionModifier GetModifier();
}

public interface IAllowedValuesModifier
{
    int GetIndex(IOption option);
    void Decrement(IOption option);
    void Increment(IOption option);
}

/// <summary>
/// The rule that limits an option's values; Modifier&lt;T&gt; is the typed one.
/// </summary>
public interface IOptionModifier
{
}
