/// <summary>
/// Why a lease could not be taken.
/// </summary>
internal enum LeaseError
{
}
