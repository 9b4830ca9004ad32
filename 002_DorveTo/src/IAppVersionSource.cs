/// <summary>
/// Emits the application version.
/// </summary>
internal partial interface IAppVersionSource
{
    System.IObservable<DorveTo.Core.Common.Domain.ProductVersion.AppVersion> ObserveAppVersion();
}
