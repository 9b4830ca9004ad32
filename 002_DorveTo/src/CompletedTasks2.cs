/*
 * Hands out already-completed tasks for fixed results: true and -1 come from tasks cached once in
 * static fields, a bare completed task comes from Task.CompletedTask, and default values are
 * delegated to CompletedTasks<T>.
 */
using System.Threading.Tasks;

internal static class CompletedTasks2
{
    private static readonly Task<bool> sTrueTask = Task.FromResult(true);
    private static readonly Task<int> mMinusOneTask = Task.FromResult(-1);
    public static Task<bool> GetTrueTask() => sTrueTask;
    public static Task<bool> GetDefaultBoolTask() => CompletedTasks<bool>.GetCompleted();
    public static Task<int> GetDefaultIntTask() => CompletedTasks<int>.GetCompleted();
    public static Task<int> GetMinusOneTask() => mMinusOneTask;
    public static Task GetCompletedTask() => Task.CompletedTask;
    public static Task GetDefaultObjectTask() => CompletedTasks<object>.GetCompleted();
}
