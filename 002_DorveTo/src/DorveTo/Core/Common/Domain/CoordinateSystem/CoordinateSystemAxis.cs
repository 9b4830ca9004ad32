/*
 * Two axis direction enums, Y as Southing or Northing and X as Easting or Westing; each default
 * value is its first member.
 */
namespace DorveTo.Core.Common.Domain.CoordinateSystem
{
    enum CoordinateSystemAxisY
    {
        Southing,
        Northing
    }

    enum CoordinateSystemAxisX
    {
        Easting,
        Westing
    }
}
