/// <summary>
/// Formats double or float values as strings and reports its default format string.
/// </summary>
internal interface INumberFormatter
{
    string Format(
        double value);
    string Format(
        float value);
    string GetDefaultFormat();
}
