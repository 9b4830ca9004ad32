/// <summary>
/// Saves texts keyed by integer id and deletes one text by id, both asynchronously.
/// </summary>
internal interface ITextStore
{
    System.Threading.Tasks.Task SaveTexts(
        System.Collections.Generic.IDictionary<int, string> texts);
    System.Threading.Tasks.Task DeleteText(
        int id);
}
