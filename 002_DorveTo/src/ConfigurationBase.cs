using System;
using Newtonsoft.Json.Linq;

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

    internal virtual void SetTextFrom(JObject bag)
    {
        SetText(bag.ToString());
    }

    internal virtual JObject ToValue()
    {
        if (string.IsNullOrWhiteSpace(GetText()))
        {
            return new JObject();
        }

        return JObject.Parse(GetText());
    }

    internal void ApplyFilter(JObject bag, string name, JToken item)
    {
        ApplyFilterCore(bag, name, item, value => !string.IsNullOrEmpty(value));
    }

    internal void ApplyNamedFilter(JObject bag, string name, JToken item, string expectedName)
    {
        ApplyFilterCore(bag, name, item, value => !string.IsNullOrEmpty(value) && !value.Equals(expectedName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Writes the item under the name only when its text passes the check; otherwise the bag keeps
    /// what it had.
    /// </summary>
    private static void ApplyFilterCore(JObject bag, string name, JToken item, Func<string, bool> accepts)
    {
        if (accepts(item == null ? null : (string)item))
        {
            bag[name] = item;
        }
    }
}
