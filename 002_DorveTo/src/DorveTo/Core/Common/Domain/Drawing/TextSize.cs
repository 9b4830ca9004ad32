/*
 * Five serializable text sizes that match PointSymbolSize member for member, valued 0 to 4.
 */
namespace DorveTo.Core.Common.Domain.Drawing
{
    using System;

    [Serializable]
    public enum TextSize
    {
        VerySmall,
        Small,
        Normal,
        Large,
        VeryLarge
    }
}
