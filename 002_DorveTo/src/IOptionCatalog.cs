/// <summary>
/// Editable catalog of options keyed by int id. It publishes the full list and its count as
/// observables and offers asynchronous name validation, renaming, deletion, saving and reset.
/// </summary>
interface IOptionCatalog {
    System.IObservable<System.Collections.Generic.IReadOnlyList<System.Collections.Generic.KeyValuePair<int, string>>> OptionsChanges();
    System.IObservable<int> CountChanges();
    System.Threading.Tasks.Task<bool> ValidateName(string name);
    System.Threading.Tasks.Task SaveChangesAsync();
    System.Threading.Tasks.Task<bool> TryRenameItem(int id, string name);
    System.Threading.Tasks.Task DeleteItemAsync(int id);
    System.Threading.Tasks.Task ResetAsync();
}
