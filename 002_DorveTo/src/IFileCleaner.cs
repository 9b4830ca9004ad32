/// <summary>
/// Hands out output file names that are free, and takes them back when the file is done with.
/// </summary>
internal interface IFileCleaner
{
    /// <summary>
    /// The path itself when it is free, else the same name numbered until one is free; the name
    /// is reserved until released.
    /// </summary>
    string AllocateFileName(string path);

    /// <summary>
    /// False when the path was not reserved.
    /// </summary>
    bool ReleaseFileName(string path);
}
