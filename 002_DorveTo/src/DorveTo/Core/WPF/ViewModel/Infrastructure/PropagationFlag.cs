namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
    /// <summary>
    /// A shared, mutable bool that tells a view model whether a property change must be passed on
    /// to its service. NoPropertyChangedPropagationScope lowers it for the length of a scope; it
    /// reads as a bool wherever the view model tests it.
    /// </summary>
    internal class PropagationFlag : StructBox<bool>
    {
        public PropagationFlag(bool initialValue)
            : base(initialValue)
        {
        }

        public static implicit operator PropagationFlag(bool value)
        {
            return new PropagationFlag(value);
        }
    }
}
