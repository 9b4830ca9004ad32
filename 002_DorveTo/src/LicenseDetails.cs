using Newtonsoft.Json.Linq;

/// <summary>
/// The details that a licence record's stored text carries, read as a JSON bag like the record
/// itself: the name shown for it, and the other name shown when that one is missing.
/// </summary>
internal sealed class LicenseDetails
{
    private readonly string name;
    private readonly string alternateName;

    private LicenseDetails(string name, string alternateName)
    {
        this.name = name;
        this.alternateName = alternateName;
    }

    /// <summary>
    /// Null when there is no text.
    /// </summary>
    internal static LicenseDetails Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        JObject bag = JObject.Parse(text);
        return new LicenseDetails(DictionaryHelpers.GetString(bag, nameof(name)), DictionaryHelpers.GetString(bag, nameof(alternateName)));
    }

    internal string GetName() => name;

    internal string GetAlternateName() => alternateName;
}
