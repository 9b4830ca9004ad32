using System.Threading.Tasks;

/// <summary>
/// Gives the user of this machine, asynchronously.
/// </summary>
internal interface IUserProvider
{
    Task<HeldValue> GetAsync();
}
