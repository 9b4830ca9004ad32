using System.Threading.Tasks;

/// <summary>
/// Each explicit interface member forwards to the inner service unchanged, so any behaviour added
/// around a call comes from the attribute placed on it.
/// </summary>
internal sealed class InterceptedService : IAsyncCommands
{
    private readonly IAsyncCommands2 _baseClassManager;
    public InterceptedService(IAsyncCommands2 baseClassManager)
    {
        _baseClassManager = baseClassManager;
    }
    [GetLasToDxf]
    Task IAsyncCommands.OpenAsync()
    {
        return _baseClassManager.OpenAsync();
    }
    [LasReadPoints]
    Task IAsyncCommands.SaveAsync()
    {
        // The interface name and the inner method name differ here, and the returned task is
        // passed through without awaiting.
        return _baseClassManager.ReadPointsAsync();
    }
    [ThematicPointsToDxf]
    Task IAsyncCommands.ExportAsync()
    {
        return _baseClassManager.ExportAsync();
    }
    [GetIntensitymages]
    Task IAsyncCommands.ImportAsync()
    {
        return _baseClassManager.ImportAsync();
    }
    [GetIntensityRangeImages]
    Task IAsyncCommands.CloseAsync()
    {
        return _baseClassManager.CloseAsync();
    }
}
