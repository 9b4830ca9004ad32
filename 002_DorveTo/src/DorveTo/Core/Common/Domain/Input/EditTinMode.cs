/*
 * Two EditTinMode members: FlipEdge is 0 and RemoveEdge is 1.
 */
namespace DorveTo.Core.Common.Domain.Input
{
    enum EditTinMode
    {
        FlipEdge,
        RemoveEdge
    }
}
