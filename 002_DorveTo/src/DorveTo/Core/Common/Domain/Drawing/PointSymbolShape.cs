/*
 * Serializable point symbol shapes: Crosshair is 0 and CrossRotated is 1.
 */
namespace DorveTo.Core.Common.Domain.Drawing
{
    using System;

    [Serializable]
    public enum PointSymbolShape
    {
        Crosshair,
        CrossRotated,
    }
}
