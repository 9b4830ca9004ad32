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
	/// Each conversion takes a plain double; the interface itself does not state the source unit.
	/// </summary>
	double LengthToCore(double value);

	double VelocityToCore(double value);

	double AreaToCore(double value);

	double LengthToDisplay(double value);

	double AreaToDisplay(double value);

	double VolumeToDisplay(double value);

	double DensityToDisplay(double value);

	double DensityToCore(double value);

	string FormatMeters(double value);

	string FormatFeet(double value);

	string FormatInches(double value);
}
