/*
 * GUI modes with explicit values from 0 to 3, so stored numbers keep their meaning even if the
 * members are reordered.
 */
namespace DorveTo.Core.Common.Domain.ApplicationMode
{
    enum ApplicationGuiMode
    {
        Unlicensed  = 0,
        Idle        = 1,
        NoCanvas    = 2,
        Normal      = 3
    }
}
