/// <summary>
/// The streams that the view models watch: the GUI mode, whether the GUI is enabled, entering and
/// closing a licensed project run, and the GUI profile.
/// </summary>
internal interface IGuiModeSource2
{
    System.IObservable<DorveTo.Core.Common.Domain.ApplicationMode.ApplicationGuiMode> GuiModeStream();
    System.IObservable<bool> IsGuiEnabledStream();
    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> FirstBooStream();
    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> SecondBooStream();
    System.IObservable<DorveTo.Core.Common.Domain.GuiProfile.GuiProfile> GuiProfileStream();
}
