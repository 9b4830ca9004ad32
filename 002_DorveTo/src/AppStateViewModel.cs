/*
 * Turns three injected sources into five observable streams and serves them through
 * IGuiModeSource2. The constructor builds every stream once, and each interface method returns its
 * stored stream through a private getter, so all callers share the same observable objects. Four
 * streams pass through unchanged. The profile stream converts each incoming LogCategory2 to a
 * GuiProfile.
 */
using System;
using System.Reactive.Linq;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class AppStateViewModel : IGuiModeSource2
{
    private readonly IObservable<ApplicationGuiMode> guiMode;
    private readonly IObservable<bool> isGuiEnabled;
    private readonly IObservable<ObservableBoolean> firstBoo;
    private readonly IObservable<ObservableBoolean> secondBoo;
    private readonly IObservable<GuiProfile> guiProfile;

    /// <summary>
    /// Nothing is subscribed here; the constructor only asks each source for its stream, so the
    /// sources must be ready to hand out streams when this object is built.
    /// </summary>
    public AppStateViewModel(IStatusMonitor isMapFocused,
        IGuiModeSource applicationVariables,
        ICurrentValueSource currentGuiProfile)
    {

        guiMode =
            applicationVariables.GuiModeChanges();

        firstBoo =
            applicationVariables.BooChanges();

        secondBoo =
            applicationVariables.BooUpdates();

        // ToGuiProfile runs inside Select, so a category it does not recognise throws inside the
        // selector; Rx then sends that exception to subscribers as OnError, which ends this
        // stream.
        guiProfile =
            currentGuiProfile.CurrentChanges()
            .Select(ToGuiProfile);

        isGuiEnabled =
            isMapFocused.ObserveStatus();
    }

    System.IObservable<DorveTo.Core.Common.Domain.ApplicationMode.ApplicationGuiMode> IGuiModeSource2.GuiModeStream()
    {
        return GetGuiMode();
    }

    System.IObservable<bool> IGuiModeSource2.IsGuiEnabledStream()
    {
        return GetIsGuiEnabled();
    }

    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> IGuiModeSource2.FirstBooStream()
    {
        return GetFirstBoo();
    }

    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> IGuiModeSource2.SecondBooStream()
    {
        return GetSecondBoo();
    }

    System.IObservable<DorveTo.Core.Common.Domain.GuiProfile.GuiProfile> IGuiModeSource2.GuiProfileStream()
    {
        return GetGuiProfile();
    }

    /// <summary>
    /// Start gives true and End gives false; any other value throws ArgumentOutOfRangeException
    /// with the value attached.
    /// </summary>
    private static bool IsStart(ObserverState state)
    {
        bool result;
        switch (state)
        {
            case ObserverState.Start:
                result = true;
                break;
            case ObserverState.End:
                result = false;
                break;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973053197), state, StringResolver.ResolveString(-1973053306));
        }

        return result;
    }

    /// <summary>
    /// Each of the four listed categories maps to the profile with the same name. For example,
    /// Ridge gives GuiProfile.Ridge.
    /// </summary>
    private static GuiProfile ToGuiProfile(LogCategory2 category)
    {

        switch (category)
        {
            case LogCategory2.Valley:
                return GuiProfile.Valley;

            case LogCategory2.Ridge:
                return GuiProfile.Ridge;

            case LogCategory2.Mountain:
                return GuiProfile.Mountain;
            case LogCategory2.Peak:
                return GuiProfile.Peak;
        }
        // This point is reached only when no case matched, and the exception reports the unmatched
        // category as the actual value.
        var x = StringResolver.ResolveString(-1973053285);
        var y = category;
        throw new ArgumentOutOfRangeException(x, y, null);
    }

    private IObservable<ApplicationGuiMode> GetGuiMode()
    {
        return guiMode;
    }

    private IObservable<bool> GetIsGuiEnabled()
    {
        return isGuiEnabled;
    }

    private IObservable<ObservableBoolean> GetFirstBoo()
    {
        return firstBoo;
    }

    private IObservable<ObservableBoolean> GetSecondBoo()
    {
        return secondBoo;
    }

    private IObservable<GuiProfile> GetGuiProfile()
    {
        return guiProfile;
    }
}
