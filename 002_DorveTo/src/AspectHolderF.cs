using System.Reflection;
using PostSharp.Aspects;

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
    internal static readonly MethodBase MethodAJ = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.SetEnabled));
    internal static readonly MethodBase MethodAK = typeof(ITaskCommandSet).GetMethod(nameof(ITaskCommandSet.SetVisible));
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

    internal static readonly CommandAspect LocationV = new CommandAspect();
    internal static readonly CommandAspect LocationW = new CommandAspect();
    internal static readonly CommandAspect LocationX = new CommandAspect();
    internal static readonly CommandAspect LocationY = new CommandAspect();
    internal static readonly CommandAspect LocationZ = new CommandAspect();
    internal static readonly CommandAspect LocationAA = new CommandAspect();
    internal static readonly CommandAspect LocationAB = new CommandAspect();
    internal static readonly CommandAspect LocationAC = new CommandAspect();
    internal static readonly CommandAspect LocationAD = new CommandAspect();
    internal static readonly CommandAspect LocationAE = new CommandAspect();
    internal static readonly CommandAspect LocationAF = new CommandAspect();
    internal static readonly CommandAspect LocationAG = new CommandAspect();
    internal static readonly CommandAspect LocationAH = new CommandAspect();
    internal static readonly CommandAspect LocationAI = new CommandAspect();
    internal static readonly CommandAspect LocationAJ = new CommandAspect();
    internal static readonly CommandAspect LocationAK = new CommandAspect();
    internal static readonly CommandAspect LocationAL = new CommandAspect();
    internal static readonly CommandAspect LocationAM = new CommandAspect();
    internal static readonly CommandAspect LocationAN = new CommandAspect();
    internal static readonly CommandAspect LocationAO = new CommandAspect();

    internal sealed class CommandAspect : MethodInterceptionAspect
    {
    }
}
