/*
 * Turns a stored language setting into a supported culture and exposes it as an observable. The
 * constructor builds the stream once: the cached string goes through WithLanguageId and then
 * RecordTo, which writes the culture name to the override file. SetCultureAsync stores a culture
 * name under the same setting key the stream reads, and GetLanguagesAsync lists eight fixed
 * choices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources;

internal sealed class LanguageService : ILocalization, ICultureSource
{
    private readonly ICultureProvider _cultureCatalog;
    private readonly EventBus _eventBus;
    private IObservable<CultureInfo> _languageChanged;

    /// <summary>
    /// The stored language code becomes a supported culture, and each one is written to the
    /// language override file as it comes.
    /// </summary>
    public LanguageService(ICultureProvider cultureCatalog, EventBus eventBus)
    {
        _cultureCatalog = cultureCatalog;
        _eventBus = eventBus;
        // Select and Do run separately for each subscription, so every subscriber triggers its own
        // file write for each value.
        _languageChanged = eventBus.Cache(SecondarySetting.Language, (string)null).Select(WithLanguageId).Do(RecordTo);
    }

    IObservable<CultureInfo> ICultureSource.ObserveCulture()
    {
        return _languageChanged;
    }

    Task ILocalization.SetCultureAsync(CultureInfo cultureInfo)
    {
        var languageCode = cultureInfo.Name;
        // Only the culture name is stored, and the task is already complete when returned.
        _eventBus.SetCache(SecondarySetting.Language, languageCode);
        return Task.CompletedTask;
    }

    private CultureInfo WithLanguageId(string value)
    {
        try
        {
            // A null value, the cache default, makes this constructor throw, which lands in the
            // catch.
            var cultureInfo = new CultureInfo(value);
            if (_cultureCatalog.AvailableAppCultures.Contains(cultureInfo))
            {
                return cultureInfo;
            }
        }
        catch (Exception)
        {
            // fall-back to default if there is any problem
        }

        // Names that fail to parse and cultures missing from AvailableAppCultures both end here as
        // en-US.
        return new CultureInfo("en-US");
    }

    private void RecordTo(CultureInfo cultureInfo)
    {
        var languageCode = cultureInfo.Name;
        var path = LanguageOverrideHelper.GetLanguageOverrideFileFullName();
        try
        {
            // Failures are swallowed so that an exception inside Do cannot end the culture stream
            // with an error.
            File.WriteAllText(path, languageCode);
        }
        catch (Exception)
        {
        }
    }

    Task<IReadOnlyList<Tuple<string, string>>> ILocalization.GetLanguagesAsync()
    {
        // Each pair holds a culture name and a resource key name; nameof gives the identifier
        // text, not the translated label.
        return Task.FromResult<IReadOnlyList<Tuple<string, string>>>(new List<Tuple<string, string>>()
        {
                new Tuple<string, string>("ko-KR", nameof(Resources.UILanguageKorean)),
                new Tuple<string, string>("en-US", nameof(Resources.UILanguageEnglishUs)),
                new Tuple<string, string>("ja-JP", nameof(Resources.UILanguageJapanese)),
                new Tuple<string, string>("zh-CN", nameof(Resources.UILanguageChineseSimple)),
                new Tuple<string, string>("fr-FR", nameof(Resources.UILanguageFrench)),
                new Tuple<string, string>("de-DE", nameof(Resources.UILanguageGermany)),
                new Tuple<string, string>("ru-RU", nameof(Resources.UILanguageRussian)),
                new Tuple<string, string>("es-ES", nameof(Resources.UILanguageSpanish))
        });
    }
}
