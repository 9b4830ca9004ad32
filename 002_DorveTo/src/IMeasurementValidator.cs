/// <summary>
/// Validates a survey measurement and converts between text inputs and surveys. CreateInput wraps
/// text and a value-changed callback as a SurveyZone, and ResolveInputs maps a sequence of such
/// zones to PointCloudSurvey objects.
/// </summary>
interface IMeasurementValidator {
    /// <summary>
    /// The value may be null, isValid is a predicate over a double supplied by the caller, and
    /// strict is a flag passed alongside them.
    /// </summary>
    DorveTo.Core.Common.Toolkit.Validation.ValidationMessage Validate(PointCloudSurvey survey, string name, string unit, DorveTo.Core.Common.Domain.CoordinateSystem.HorizontalCoordinateSystem coordinateSystem, System.Nullable<double> value, System.Collections.Generic.ISet<byte> classes, bool strict, System.Func<double, bool> isValid);
    SurveyZone CreateInput(string text, System.Action<double> onValueChanged);
    System.Collections.Generic.IReadOnlyList<PointCloudSurvey> ResolveInputs(System.Collections.Generic.IEnumerable<SurveyZone> inputs);
}
