/*
 * Serializable holder of three strings (a label, a value type and a value), exposed as plain
 * get/set properties without checks.
 */
using System;

[Serializable]
internal sealed class LabelledValue
{
    private string _label;
    private string _valueType;
    private string _value;

    public string Label
    {
        get { return _label; }
        set { _label = value; }
    }

    public string ValueType
    {
        get { return _valueType; }
        set { _valueType = value; }
    }

    public string Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
