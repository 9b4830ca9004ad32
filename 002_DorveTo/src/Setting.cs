using System;

/// <summary>
/// Holds a typed value under a name. Value exposes it boxed for untyped callers, and ValueType
/// reports T.
/// </summary>
internal class Setting<T> : SettingBase
{
    private T _value;

    public Type ValueType => typeof(T);

    public string Name { get; set; }

    /// <summary>
    /// Boxes value types on each read.
    /// </summary>
    public object Value => GetValue();

    public T GetValue()
    {
        return _value;
    }

    public void SetValue(T value)
    {
        _value = value;
    }
}
