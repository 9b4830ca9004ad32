/// <summary>
/// Runs a named step on a SurveyProject. Progress is reported through an async callback taking two
/// longs, a bool and two ints, and success is returned as a bool.
/// </summary>
interface IWorkflowRunner {
    SurveyProject GetSession();
    System.Threading.Tasks.Task<bool> TryRunStepAsync(SurveyProject project, string stepName, System.Func<long, long, bool, int, int, System.Threading.Tasks.Task> onProgress);
}
