/*
 * The static constructor binds a PostSharp NotifyPropertyChanged aspect to
 * ViewportTooltipViewModel. It takes the aspect from AspectData.Aspects and calls
 * RuntimeInitialize with that view model type.
 */
using System;
using PostSharp.Patterns.Model;

[PostSharp.Aspects.Internals.DebuggerAspectGeneratedCode]
internal sealed class ViewportTooltipAspects
{
    internal static System.Type ViewModelType;
    internal static readonly PostSharp.Patterns.Model.NotifyPropertyChangedAttribute NotifyPropertyChangedAspect;
    [PostSharp.Aspects.Internals.DebuggerAspectGeneratedCode]
    static ViewportTooltipAspects()
    {
        ViewModelType = typeof(global::DorveTo.Core.WPF.ViewModel.ViewportTooltipViewModel);
        NotifyPropertyChangedAspect = (global::PostSharp.Patterns.Model.NotifyPropertyChangedAttribute) global::AspectData.Aspects[14];
        NotifyPropertyChangedAspect.RuntimeInitialize(ViewModelType);
    }
    /// <summary>
    /// Empty body: calling it only makes the static constructor run before first use.
    /// </summary>
    public static void Warmup()
    {
    }
}
