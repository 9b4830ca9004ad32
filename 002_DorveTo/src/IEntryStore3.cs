/// <summary>
/// Keeps the sign-in authority metadata found on the network under a key, for later look-ups.
/// </summary>
internal interface IEntryStore3
{
    OpenResult FindEntry(string hashKey, ILogger2 log);

    void SaveEntry(string hashKey, OpenResult customer);

    void ClearEntries();
}
