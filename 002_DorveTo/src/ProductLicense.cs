using System;

/// <summary>
/// Licence record stored as a property bag; the key is kept here, while the other values go through
/// base-class setters.
/// </summary>
internal sealed class ProductLicense : NodeBase
{
    private string licenseKey;
    private readonly Lazy<LicenseDetails> details;

    internal ProductLicense()
    {
        ajwq(StringResolver.ResolveString(-1973313474));
        // Details are built on first use by LoadDetails and cached, so later GetDetails calls
        // return the same instance.
        details = new Lazy<LicenseDetails>(new Func<LicenseDetails>(LoadDetails));
    }

    internal ProductLicense(string value1, string value2, string value3, string value4, string value5, string licenseKey) : this()
    {
        ahrf(value1);
        SetLicenseKey(licenseKey);
        ajws(value2);
        ajwu(value3);
        ahrh(value4);
        ahrd(value5);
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
        string first = ahre();
        string key = GetLicenseKey();
        return new ResourceLocator(first, key, ahrc(), ajwr());
    }

    internal static ProductLicense Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        return FromElement(PropertyBag.agkg(text));
    }

    internal static ProductLicense FromElement(PropertyBag element)
    {
        ProductLicense license = new ProductLicense();
        // The key is read under the same element name that ToElement writes, which keeps Parse and
        // ToXmlString round-trippable.
        license.SetLicenseKey(DictionaryHelpers.adak(element, StringResolver.ResolveString(-1973313211)));
        license.__ne3fa0249aa415a83f921cff6(element);
        return license;
    }

    internal override PropertyBag ToElement()
    {
        PropertyBag element = base.ToElement();
        axwi(element, StringResolver.ResolveString(-1973313211), (Item)GetLicenseKey());
        return element;
    }

    internal string ToXmlString()
    {
        return ToElement().ToString();
    }

    internal string GetDisplayName()
    {
        LicenseDetails first = GetDetails();
        string name = first != null ? first.bcyk() : null;
        if (name == null)
        {
            LicenseDetails second = GetDetails();
            if (second == null)
            {
                return null;
            }
            name = second.bcym();
        }
        return name;
    }

    private LicenseDetails LoadDetails()
    {
        return LicenseDetails.bcyv(ajwt());
    }
}
