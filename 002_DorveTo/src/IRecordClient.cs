/// <summary>
/// Client for records and reports, with a connection check, logging and asynchronous calls. The
/// report, write and update calls each take a CacheContext and return an AuthResult2, while
/// querying and saving work on IEntityInfo items.
/// </summary>
interface IRecordClient {
    bool IsConnected();
    System.Threading.Tasks.Task<AuthResult2> SendReportAsync(CacheContext context, DiagnosticReportWriter report);
    System.Threading.Tasks.Task<AuthResult2> WriteRecordAsync(CacheContext context, AccountRecord record);
    System.Threading.Tasks.Task<AuthResult2> UpdateRecordAsync(CacheContext context, AccountRecord record);
    void LogMessage(string message);
    /// <summary>
    /// Besides the query and filter strings, this needs an action context, a repository and a
    /// project service.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<IEntityInfo>> QueryItemsAsync(string query, string filter, ActionContext actionContext, IProjectRepository repository, IProjectService3 projectService);
    System.Threading.Tasks.Task SaveItemAsync(ConnectionSettings settings, IEntityInfo item);
}
