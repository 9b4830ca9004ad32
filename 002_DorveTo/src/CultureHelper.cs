/*
 * Holds one process-wide ICultureProvider set through SetContext and exposes its cultures through
 * static getters, each returning null while no provider is set. ApplyCulture copies the
 * application culture and UI culture onto the current thread and onto the defaults for new
 * threads. ApplyCultureOnDispatcher is an Rx operator that does the same on the dispatcher for
 * each value. SetContext should run before either of them.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading;

public static class CultureHelper
{
    /// <summary>
    /// Shared by all callers. Each getter reads it once into a local, so the null check and the
    /// read see the same provider.
    /// </summary>
    private static ICultureProvider _cultureProvider;

    private static ICultureProvider GetContext()
    {
        return _cultureProvider;
    }

    public static void SetContext(ICultureProvider cultureProvider)
    {
        _cultureProvider = cultureProvider;
    }

    public static CultureInfo GetOperatingSystemUICulture()
    {
        var provider = GetContext();

        if (provider == null)
        {
            return null;
        }

        return provider.OperatingSystemUICulture;
    }

    public static CultureInfo GetOperatingSystemCulture()
    {
        var provider = GetContext();

        if (provider == null)
        {
            return null;
        }

        return provider.OperatingSystemCulture;
    }

    public static CultureInfo GetNumberFormatUICulture()
    {
        var provider = GetContext();

        if (provider == null)
        {
            return null;
        }

        return provider.NumberFormatUiCulture;
    }

    public static CultureInfo GetApplicationUICulture()
    {
        var provider = GetContext();

        if (provider == null)
        {
            return null;
        }

        return provider.ApplicationUICulture;
    }

    public static CultureInfo GetApplicationCulture()
    {
        var provider = GetContext();

        if (provider == null)
        {
            return null;
        }

        return provider.ApplicationCulture;
    }

    public static void ApplyCulture()
    {
        // With no provider every getter yields null, and Thread.CurrentCulture does not accept
        // null, so SetContext must have been called first.
        Thread.CurrentThread.CurrentCulture = GetApplicationCulture();
        Thread.CurrentThread.CurrentUICulture = GetApplicationUICulture();
        // The Default* properties cover threads started later, while the two lines above only
        // change the calling thread.
        CultureInfo.DefaultThreadCurrentCulture = GetApplicationCulture();
        CultureInfo.DefaultThreadCurrentUICulture = GetApplicationUICulture();
    }

    public static IObservable<TSource> ApplyCultureOnDispatcher<TSource>(this IObservable<TSource> source)
    {
        // Notifications are moved onto the dispatcher first, and Do then reapplies the cultures
        // there before each value reaches downstream observers.
        return source.ObserveOnDispatcher().Do(_ => ApplyCulture());
    }
}
