/// <summary>
/// Saves a recovery point of the open project.
/// </summary>
internal interface IRecoveryService
{
    bool SaveRecoveryPoint();
}
