using System.Reflection;

/// <summary>
/// The intercepted command methods and the aspect instances that ProjectInputController's woven
/// ITaskCommandSet methods name, as AspectHolder holds them for InterceptedSurveyService: each
/// command's aspect proceeds to the command's body.
/// </summary>
internal static class AspectHolderF
{
    internal static readonly MethodBase MethodAE = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.OpenProject));
    internal static readonly MethodBase MethodAF = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.CloseProject));
    internal static readonly MethodBase MethodAG = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Pause));
    internal static readonly MethodBase MethodAH = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Resume));
    internal static readonly MethodBase MethodAI = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.ExportProject));
    internal static readonly MethodBase MethodAJ = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.CtrlHeldChanged));
    internal static readonly MethodBase MethodAK = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.ShiftHeldChanged));
    internal static readonly MethodBase MethodAL = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Close));
    internal static readonly MethodBase MethodAM = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.EndSurvey));
    internal static readonly MethodBase MethodAN = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.RefreshProject));
    internal static readonly MethodBase MethodAO = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Save));
    internal static readonly MethodBase MethodAP = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Reset));
    internal static readonly MethodBase MethodAQ = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Initialize));
    internal static readonly MethodBase MethodAR = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Shutdown));
    internal static readonly MethodBase MethodAS = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Validate));
    internal static readonly MethodBase MethodAT = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Refresh));
    internal static readonly MethodBase MethodAU = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Sync));
    internal static readonly MethodBase MethodAV = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.Update));
    internal static readonly MethodBase MethodAW = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.ArchiveProject));
    internal static readonly MethodBase MethodAX = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.DiscardChanges));

    internal static readonly ProceedingAspect LocationV = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationW = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationX = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationY = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationZ = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAA = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAB = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAC = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAD = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAE = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAF = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAG = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAH = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAI = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAJ = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAK = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAL = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAM = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAN = new ProceedingAspect();
    internal static readonly ProceedingAspect LocationAO = new ProceedingAspect();
}
