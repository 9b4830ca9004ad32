/// <summary>
/// Builds a file name from three parts: the platform label for the settings, the caller's suffix
/// and a value read from the reader. All three are upper-cased and placed into a resolved format
/// string under the invariant culture.
/// </summary>
internal static class FileNameBuilder
{
	public static string BuildFileName(ISettingsReader reader, AppSettings settings, string suffix)
	{
		string label = PlatformLabels.GetBmoLabel(settings);
		string value = reader.__n28f678acec231a6b5c106c12();
		// ToUpperInvariant throws if the label, suffix or reader value is null.
		return FormatName(label.ToUpperInvariant(), suffix.ToUpperInvariant(), value.ToUpperInvariant());
	}

	private static string FormatName(string label, string suffix, string value)
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
		string format = StringResolver.ResolveString(-1973418957);
		return string.Format(culture, format, label, suffix, value);
	}
}
