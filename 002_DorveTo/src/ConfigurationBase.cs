using System;

internal abstract partial class ConfigurationBase
{
    private string text = StringResolver.ResolveString(-1973312912);

    protected ConfigurationBase()
    {
    }

    internal string GetText()
    {
        return this.text;
    }

    internal void SetText(string value)
    {
        text = value;
    }

    internal virtual void SetTextFrom(PropertyBag bag)
    {
        SetText(bag.ToString());
    }

    internal virtual PropertyBag ToValue()
    {
        if (string.IsNullOrWhiteSpace(GetText()))
        {
            return new PropertyBag();
        }

        return PropertyBag.Parse(GetText());
    }

    internal void ApplyFilter(PropertyBag bag, string name, Item item)
    {
        ApplyFilterCore(bag, name, item, value => !string.IsNullOrEmpty(value));
    }

    internal void ApplyNamedFilter(PropertyBag bag, string name, Item item, string expectedName)
    {
        ApplyFilterCore(bag, name, item, value => !string.IsNullOrEmpty(value) && !value.Equals(expectedName, StringComparison.OrdinalIgnoreCase));
    }
}
