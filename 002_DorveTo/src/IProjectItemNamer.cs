/*
 * Maps a ProjectItemType to a name and to an optional integer order.
 */
using DorveTo.Core.Common.Domain.Project;

internal interface IProjectItemNamer
{
    string GetTypeName(ProjectItemType itemType);
    int? GetTypeOrder(ProjectItemType itemType);
}
