using DorveTo.Core.Common.Domain.MeasurementSystem;

internal interface IUnitSettings2
{
	/// <summary>
	/// Nullable: null means no unit set is chosen, and GetDefaultUnitSet always returns one.
	/// </summary>
	UnitSet? GetUnitSet2();

	UnitSet? GetUnitSet();

	UnitSet GetUnitSetOrDefault();

	/// <summary>
	/// Each conversion takes a plain double; ...ToCore converts from the display set to the core set,
	/// ...ToDisplay from the core set to the display set. The Format methods take core values.
	/// </summary>
	double LengthToCore(double value);

	double VelocityToCore(double value);

	double AreaToCore(double value);

	double LengthToDisplay(double value);

	double AreaToDisplay(double value);

	double VolumeToDisplay(double value);

	double DensityToDisplay(double value);

	double DensityToCore(double value);

	string FormatLength(double value);

	string FormatArea(double value);

	string FormatVolume(double value);
}
