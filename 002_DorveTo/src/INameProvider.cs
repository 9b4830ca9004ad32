/// <summary>
/// Returns names as a mutable List of strings.
/// </summary>
interface INameProvider {
    System.Collections.Generic.List<string> GetNames();
}
