/// <summary>
/// Workflow step contract: check CanProceed, call Execute, and read a result typed only as object.
/// </summary>
interface IWorkflowStep
{
    bool CanProceed();

    object GetResult();

    void Execute();
}
