/*
 * Five serializable symbol sizes, from 0 for VerySmall to 4 for VeryLarge, with Normal at 2.
 */
namespace DorveTo.Core.Common.Domain.Drawing
{
    using System;

    [Serializable]
    public enum PointSymbolSize
    {
        VerySmall,
        Small,
        Normal,
        Large,
        VeryLarge
    }
}
