using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Facade;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using MeasurementSystem = DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// Builds the drawables of a slope measurement line: its segments, lengths and slopes.
/// </summary>
internal interface ILabelBuilder
{
    IList<IFlagProvider2> BuildSlopeDrawables(ItemList line, Color lineColor, Color fontColor, TextSize textSize, MeasurementKind kind, SlopeMeasurementStyle slopeStyle, MeasurementSystem.UnitSet units, MeasurementSystem.UnitSet? displayUnits);
}
