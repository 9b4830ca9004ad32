namespace DorveTo.Core.Common.Toolkit.Enum
{
    /// <summary>
    /// How an enum visitor's method is named after the member it handles: Visit plus the member's
    /// name, as in VisitBoundary for ProjectItemType.Boundary.
    /// </summary>
    internal static class EnumVisitorMethodNaming
    {
        public const string VisitMethodNameFormat = "Visit{0}";
    }
}
