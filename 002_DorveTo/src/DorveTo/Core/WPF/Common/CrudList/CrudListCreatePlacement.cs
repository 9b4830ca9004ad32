namespace DorveTo.Core.WPF.Common.CrudList
{
    /// <summary>
    /// Where a list that can be added to shows its control for adding an item: in its usual place,
    /// or not at all.
    /// </summary>
    internal enum CrudListCreatePlacement
    {
        Default,
        Hidden,
    }
}
