/// <summary>
/// Extension methods for property providers: two run a shared static visitor and read its result,
/// and the third passes the name and order to the display-name facade.
/// </summary>
internal static class LabelHelper
{
    private static readonly StateFlagVisitor flagVisitor = new StateFlagVisitor();
    private static readonly DirtyTracker dirtyTracker = new DirtyTracker();

    public static bool HasFlag(this IPropertyProvider linkBase)
    {
        // Each visitor is one static instance shared by all calls, and its result is read right
        // after Accept.
        linkBase.Accept(flagVisitor);
        return flagVisitor.GetEnabled();
    }

    public static bool HasKind(this IPropertyProvider linkBase)
    {
        linkBase.Accept(dirtyTracker);
        return dirtyTracker.IsDirty();
    }

    public static string GetDisplayName(this IPropertyProvider linkBase)
    {
        string basePointName = linkBase.GetName();
        string distructedPointName = DorveTo.Core.Common.Facade.DisplayNameFacade.GetDisplayName(basePointName, linkBase.GetOrder());

        return distructedPointName;
    }
}
