using System;

/// <summary>
/// A selection state that carries binding information.
/// </summary>
internal sealed class TypedBinding : SelectionState
{
    private ParamsHandler<object> bindingInfo;

    /// <summary>
    /// The binding is marked completed right away, so it never passes through the earlier init
    /// phases.
    /// </summary>
    public TypedBinding(Type type) : base(type)
    {
        Category = InitPhase.Completed;
    }

    public ParamsHandler<object> GetBindingInfo()
    {
        return bindingInfo;
    }

    public void SetBindingInfo(ParamsHandler<object> info)
    {
        bindingInfo = info;
    }
}
