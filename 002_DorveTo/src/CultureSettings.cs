using System.Collections.Generic;
using System.Globalization;
using System.Threading;

/// <summary>
/// Holds the supported, current and default cultures.
/// </summary>
internal sealed class CultureSettings : ICultureProvider, ICultureSetter
{
    private IReadOnlyList<CultureInfo> cultures;
    private CultureInfo currentUiCulture;
    private CultureInfo currentCulture;
    private CultureInfo defaultUiCulture;
    private CultureInfo defaultCulture;

    /// <summary>
    /// Constructs an object.
    /// </summary>
    public CultureSettings()
    {
        // Captures the calling thread's cultures at construction; defaults and the supported list
        // stay null until ApplyCultures runs.
        var uiCulture = Thread.CurrentThread.CurrentUICulture;
        var cultureInfo = Thread.CurrentThread.CurrentCulture;

        SetCurrentUiCulture(uiCulture);
        SetCurrentCulture(cultureInfo);

        // The static culture access point reads this instance.
        CultureService.SetProvider(this);
    }

    /// <summary>
    /// The supported cultures.
    /// </summary>
    public IReadOnlyList<CultureInfo> GetSupportedCultures()
    {
        return cultures;
    }

    private void SetSupportedCultures(IReadOnlyList<CultureInfo> value)
    {
        cultures = value;
    }

    /// <summary>
    /// The current UI culture.
    /// </summary>
    public CultureInfo GetCurrentUiCulture()
    {
        return currentUiCulture;
    }

    private void SetCurrentUiCulture(CultureInfo value)
    {
        currentUiCulture = value;
    }

    /// <summary>
    /// The current culture.
    /// </summary>
    public CultureInfo GetCurrentCulture()
    {
        return currentCulture;
    }

    private void SetCurrentCulture(CultureInfo value)
    {
        currentCulture = value;
    }

    /// <summary>
    /// The default UI culture.
    /// </summary>
    public CultureInfo GetDefaultUiCulture()
    {
        return defaultUiCulture;
    }

    private void SetDefaultUiCulture(CultureInfo value)
    {
        defaultUiCulture = value;
    }

    /// <summary>
    /// The default culture.
    /// </summary>
    public CultureInfo GetDefaultCulture()
    {
        return defaultCulture;
    }

    private void SetDefaultCulture(CultureInfo value)
    {
        defaultCulture = value;
    }

    // Read as a culture provider: the cultures the thread had are the operating system's, the
    // defaults that ApplyCultures sets are the application's, and numbers follow the current culture.
    CultureInfo ICultureProvider.OperatingSystemUICulture => GetCurrentUiCulture();

    CultureInfo ICultureProvider.OperatingSystemCulture => GetCurrentCulture();

    CultureInfo ICultureProvider.ApplicationUICulture => GetDefaultUiCulture();

    CultureInfo ICultureProvider.ApplicationCulture => GetDefaultCulture();

    CultureInfo ICultureProvider.NumberFormatUiCulture => GetCurrentCulture();

    IReadOnlyList<CultureInfo> ICultureProvider.AvailableAppCultures => GetSupportedCultures();

    void ICultureSetter.ApplyCultures(CultureInfo newUICulture, CultureInfo newCulture,
        CultureInfo uiCulture, CultureInfo culture, CultureInfo[] cultures)
    {
        // Sets the app-domain defaults used by threads without their own culture. newUICulture and
        // newCulture are only recorded here, never applied to a thread.
        CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        CultureInfo.DefaultThreadCurrentCulture = culture;

        // The supported cultures are kept as the caller's array, not a copy.
        SetSupportedCultures(cultures);
        SetDefaultUiCulture(uiCulture);
        SetDefaultCulture(culture);
        SetCurrentUiCulture(newUICulture);
        SetCurrentCulture(newCulture);
    }
}
