/*
 * Two graphics-related kinds: UnsupportedGraphicsCard is 0 and UnsupportedGraphicsDriver is 1.
 */
namespace DorveTo.Core.Common.Domain.Exception
{
    enum FriendlyOopsType
    {
        UnsupportedGraphicsCard,
        UnsupportedGraphicsDriver
    }
}
