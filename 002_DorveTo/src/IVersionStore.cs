/// <summary>
/// Reads and writes two AppVersion values, current and latest, through separate getter and setter
/// pairs. Nothing in the contract links the two values.
/// </summary>
internal interface IVersionStore
{
    DorveTo.Core.Common.Domain.ProductVersion.AppVersion GetCurrentVersion();
    void SetCurrentVersion(
        DorveTo.Core.Common.Domain.ProductVersion.AppVersion version);
    DorveTo.Core.Common.Domain.ProductVersion.AppVersion GetLatestVersion();
    void SetLatestVersion(
        DorveTo.Core.Common.Domain.ProductVersion.AppVersion version);
}
