/// <summary>
/// Resolves a path, a version, a folder and an extension to a string asynchronously.
/// ResolveWithNameAsync takes the same inputs but returns a pair of strings.
/// </summary>
internal interface IFileResolver
{
    System.Threading.Tasks.Task<string> ResolveAsync(
        string path,
        int version,
        string folder,
        string extension);
    System.Threading.Tasks.Task<System.Tuple<string, string>> ResolveWithNameAsync(
        string path,
        int version,
        string folder,
        string extension);
}
