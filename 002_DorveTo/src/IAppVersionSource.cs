/// <summary>
/// Gives the AppVersion directly, or as an observable stream of AppVersion values.
/// </summary>
internal interface IAppVersionSource
{
    DorveTo.Core.Common.Domain.ProductVersion.AppVersion GetAppVersion();

    System.IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> ObserveAppVersion();
}
