using System.Collections.Generic;

/// <summary>
/// The list that XML node wrappers give for no children or no attributes; nobody adds to it.
/// </summary>
internal static class EmptyNodeLists
{
    public static readonly List<IXmlNode> Empty = new List<IXmlNode>();
}
