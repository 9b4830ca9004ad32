using System.Threading.Tasks;

/// <summary>
/// Work that runs once, asynchronously, when its owner starts.
/// </summary>
internal interface IAsyncInitializer3
{
    Task InitializeAsync();
}
