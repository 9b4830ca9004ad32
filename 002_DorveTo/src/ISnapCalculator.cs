/// <summary>
/// Rounds a length in the current display unit to the nearest step that the unit's tick spacing
/// allows; null when there is nothing to snap to.
/// </summary>
internal interface ISnapCalculator
{
	double? Snap(double lengthInCurrentUnit, bool autoDecimal);
}
