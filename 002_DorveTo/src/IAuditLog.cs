/// <summary>
/// CreateAsync yields a LayerBinding paired with an Exception, while DeleteAsync identifies its
/// target by id, name and path.
/// </summary>
internal interface IAuditLog {
    System.Threading.Tasks.Task<System.Tuple<LayerBinding, System.Exception>> CreateAsync(System.Guid id, string name, string path, string description, System.DateTime timestamp);
    System.Threading.Tasks.Task DeleteAsync(System.Guid id, string name, string path);
}
