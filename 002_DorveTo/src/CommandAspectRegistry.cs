using System.Reflection;

/// <summary>
/// The aspect instances and intercepted methods that the woven commands of
/// DropboxConnectionService name: each aspect proceeds to the command's body.
/// </summary>
internal static class CommandAspectRegistry
{
    internal static readonly ProceedingAspect CommandAspect01 = new ProceedingAspect();
    internal static readonly ProceedingAspect CommandAspect02 = new ProceedingAspect();
    internal static readonly ProceedingAspect CommandAspect03 = new ProceedingAspect();

    internal static readonly MethodBase CommandMethodHandle01 = typeof(IDropboxService2).GetMethod(nameof(IDropboxService2.ConnectStorageToDorveTo));
    internal static readonly MethodBase CommandMethodHandle02 = typeof(IDropboxService2).GetMethod(nameof(IDropboxService2.ConnectAsync));
    internal static readonly MethodBase CommandMethodHandle03 = typeof(IDropboxService2).GetMethod(nameof(IDropboxService2.ReportErrorAsync));
}
