/*
 * Holds export preferences in private fields, each read and written through a plain get/set pair
 * with no validation or checks between values. The fields are a first text, a flag, a second text,
 * four culture objects and a width/height pair. Each getter returns whatever its setter last
 * stored, or the starting value if it was never set.
 */
using System.Globalization;

internal sealed class ExportSettings
{
    /// <summary>
    /// Starts null, unlike the second text, which starts empty, so GetTextValue can return null
    /// before any set.
    /// </summary>
    private string _environment = null;
    private bool _saveLayout = false;
    private string _layout = "";
    /// <summary>
    /// All four cultures start null, and their getters return null until they are set.
    /// </summary>
    private CultureInfo _timeCulture;
    private CultureInfo _numberCulture;
    private CultureInfo _dateCulture;
    private CultureInfo _temperatureCulture;
    /// <summary>
    /// Defaults to 1024 by 768, and SetSize replaces both parts together.
    /// </summary>
    private (int Width, int Height) _MainWindowSize = (1024, 768);

    public string GetTextValue()
    {
        return _environment;
    }

    public void SetTextValue(string value)
    {
        _environment = value;
    }

    public bool GetFlagValue()
    {
        return _saveLayout;
    }

    public void SetFlagValue(bool value)
    {
        _saveLayout = value;
    }

    public string GetSecondaryText()
    {
        return _layout;
    }

    public void SetSecondaryText(string value)
    {
        _layout = value;
    }

    public CultureInfo GetPrimaryCulture()
    {
        return _timeCulture;
    }

    public void SetPrimaryCulture(CultureInfo value)
    {
        _timeCulture = value;
    }

    public CultureInfo GetSecondaryCulture()
    {
        return _numberCulture;
    }

    public void SetSecondaryCulture(CultureInfo value)
    {
        _numberCulture = value;
    }

    public CultureInfo GetTertiaryCulture()
    {
        return _dateCulture;
    }

    public void SetTertiaryCulture(CultureInfo value)
    {
        _dateCulture = value;
    }

    public CultureInfo GetQuaternaryCulture()
    {
        return _temperatureCulture;
    }

    public void SetQuaternaryCulture(CultureInfo value)
    {
        _temperatureCulture = value;
    }

    public (int, int) GetSize()
    {
        return _MainWindowSize;
    }

    public void SetSize((int, int) value)
    {
        _MainWindowSize = value;
    }
}
