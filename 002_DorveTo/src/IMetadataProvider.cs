/// <summary>
/// Read-only descriptive data: author, version and description strings plus an int priority.
/// </summary>
internal interface IMetadataProvider
{
    string GetAuthor();

    string GetVersion();

    string GetDescription();

    int GetPriority();
}
