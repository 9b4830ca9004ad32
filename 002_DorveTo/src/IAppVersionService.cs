using System;
using DorveTo.Core.Common.Domain.ProductVersion;

/// <summary>
/// The running application's version, as a stream.
/// </summary>
internal interface IAppVersionService
{
    IObservable<AppVersion> ObserveAppVersion();
}
