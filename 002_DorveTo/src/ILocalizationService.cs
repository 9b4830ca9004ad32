/*
 * Sets the current, default and available cultures, reloads resources asynchronously, and reports
 * whether changes are pending. Cultures come in pairs: a UI culture for resource lookup and a
 * culture for formatting.
 */
using System.Globalization;
using System.Threading.Tasks;

internal interface ILocalizationService
{
    Task<bool> HasPendingChanges();
    void SetCultures(CultureInfo uiCulture, CultureInfo culture, CultureInfo defaultUiCulture, CultureInfo defaultCulture, CultureInfo[] availableCultures);
    Task ReloadResources();
}
