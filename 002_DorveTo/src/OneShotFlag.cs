/*
 * Wraps a PropagationFlag so that setting Value to true while it is already true throws. Only
 * false-to-true and any write of false go through. A bool converts implicitly into a new flag.
 */
using System;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

internal sealed partial class OneShotFlag : PropagationFlag
{
    public OneShotFlag(bool initialValue)
        : base(initialValue)
    {
    }

    /// <summary>
    /// This hides the base Value, so writes made through a PropagationFlag reference skip the
    /// check.
    /// </summary>
    public new bool Value
    {
        get
        {
            return base.Value;
        }
        set
        {
            if (value && base.Value)
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-1973038166));
            }
            base.Value = value;
        }
    }

    public static implicit operator OneShotFlag(bool value)
    {
        return new OneShotFlag(value);
    }
}
