using System.Threading.Tasks;

/// <summary>
/// A job that the view models start and await, such as the TIN terrain modification.
/// </summary>
internal interface IAsyncStarter
{
    Task StartAsync();
}
