/*
 * Holds a license key next to the values kept by NodeBase and turns them to and from JSON. The
 * constructor sets the kind, and the longitude value is parsed into LicenseDetails only on first
 * use. FromElement reads the license key and then lets ReadNode fill the base values. BuildNode
 * does the reverse, writing the base values first and then adding the license key under the same
 * resolved field name, so its output parses back through FromElement.
 */
using System;
using Newtonsoft.Json.Linq;

internal sealed class ProductLicense : NodeBase
{
    private string licenseKey;
    private readonly Lazy<LicenseDetails> details;

    internal ProductLicense()
    {
        SetKind(StringResolver.ResolveString(-1973313474));
        // Lazy runs LoadDetails once, on the first GetDetails call, and caches the result, so a
        // later SetLongitude does not change the details.
        details = new Lazy<LicenseDetails>(new Func<LicenseDetails>(LoadDetails));
    }

    internal ProductLicense(string value1, string value2, string value3, string value4, string value5, string licenseKey) : this()
    {
        SetKey(value1);
        SetLicenseKey(licenseKey);
        SetLatitude(value2);
        SetLongitude(value3);
        SetAltitude(value4);
        SetRemoteId(value5);
    }

    internal string GetLicenseKey()
    {
        return licenseKey;
    }

    internal void SetLicenseKey(string value)
    {
        licenseKey = value;
    }

    internal LicenseDetails GetDetails()
    {
        return details.Value;
    }

    internal ResourceLocator CreateSummary()
    {
        string first = GetKey();
        string key = GetLicenseKey();
        return new ResourceLocator(first, key, GetRemoteId(), GetLatitude());
    }

    internal static ProductLicense Parse(string text)
    {
        // Blank or whitespace text gives null instead of an exception, but text that is not valid
        // JSON still throws from JObject.Parse.
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        return FromElement(JObject.Parse(text));
    }

    internal static ProductLicense FromElement(JObject element)
    {
        ProductLicense license = new ProductLicense();
        license.SetLicenseKey(DictionaryHelpers.GetString(element, StringResolver.ResolveString(-1973313211)));
        license.ReadNode(element);
        return license;
    }

    internal override JObject BuildNode()
    {
        JObject element = base.BuildNode();
        ApplyFilter(element, StringResolver.ResolveString(-1973313211), (JToken)GetLicenseKey());
        return element;
    }

    internal string ToXmlString()
    {
        // Returns the JSON text of BuildNode, since JObject.ToString writes indented JSON.
        return BuildNode().ToString();
    }

    /// <summary>
    /// Uses the primary name when there is one, and falls back to the alternate name only when the
    /// primary is null. Returns null when the details could not be built.
    /// </summary>
    internal string GetDisplayName()
    {
        LicenseDetails first = GetDetails();
        string name = first != null ? first.GetName() : null;
        if (name == null)
        {
            LicenseDetails second = GetDetails();
            if (second == null)
            {
                return null;
            }
            name = second.GetAlternateName();
        }
        return name;
    }

    private LicenseDetails LoadDetails()
    {
        return LicenseDetails.Parse(GetLongitude());
    }
}
